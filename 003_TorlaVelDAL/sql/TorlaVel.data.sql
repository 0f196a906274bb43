-- First data, run after TorlaVel.sql on a new database: a role with every privilege, its user
-- (admin, password admin; change it from the main window) and an entrance, so that a new
-- database can be logged into.
INSERT INTO Role (RoleName, hostEnabled, entranceEnabled, visitReasonEnabled, documentEnabled, artEnabled, customFieldEnabled, reportEnabled, zkUserEnabled, databaseEnabled, userRoleEnabled, userEnabled, roleEnabled, configurationEnabled, thirdPartySyncEnabled) VALUES ('Administrador', 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1);
INSERT INTO ZKUser (UserName, FirstName, LastName, EncryptedPassword, RoleId, checksum) VALUES ('admin', 'Admin', 'TorlaVel', 'ee5gHHtroZFZCpgsz55VkA==', 1, 'uNplTjD0Rqk60sMY+k9CXfEnmLGYQ0CvoFnrUJ3JRFo=');
INSERT INTO Entrance (EntranceName, IsRemoved) VALUES ('Entrance', 0);
-- The card statuses, in each language of cfg.ini, with the names the language texts give them.
INSERT INTO CardStatus (Status, Language) VALUES ('Available', 'en'), ('In use', 'en'), ('Unavailable', 'en'), ('Drop box', 'en'),
  ('Disponible', 'spa'), ('En uso', 'spa'), ('No disponible', 'spa'), ('Buzón', 'spa'),
  ('可用', 'ch'), ('使用中', 'ch'), ('不可用', 'ch'), ('回收箱', 'ch');
