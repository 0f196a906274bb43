-- First data, run after TorlaVel.sql on a new database: a role with every privilege in the
-- language cfg.ini ships (en), its user (admin, password admin; change it from the main window)
-- and an entrance, so that a new database can be logged into.
INSERT INTO Role (RoleName, hostEnabled, entranceEnabled, visitReasonEnabled, documentEnabled, artEnabled, customFieldEnabled, reportEnabled, zkUserEnabled, databaseEnabled, userRoleEnabled, userEnabled, roleEnabled, configurationEnabled, thirdPartySyncEnabled, Language) VALUES ('Administrador', 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 'en');
INSERT INTO ZKUser (UserName, FirstName, LastName, EncryptedPassword, RoleId, checksum) VALUES ('admin', 'Admin', 'TorlaVel', 'ee5gHHtroZFZCpgsz55VkA==', 1, 'uNplTjD0Rqk60sMY+k9CXfEnmLGYQ0CvoFnrUJ3JRFo=');
INSERT INTO Entrance (EntranceName, IsRemoved) VALUES ('Entrance', 0);
-- The card statuses, in each language of cfg.ini, with the names the language texts give them.
INSERT INTO CardStatus (Status, Language) VALUES ('Available', 'en'), ('In use', 'en'), ('Unavailable', 'en'), ('Drop box', 'en'),
  ('Disponible', 'spa'), ('En uso', 'spa'), ('No disponible', 'spa'), ('Buzón', 'spa'),
  ('可用', 'ch'), ('使用中', 'ch'), ('不可用', 'ch'), ('回收箱', 'ch');
-- The five custom fields, not shown and with no label, and the attendance-system switch, off;
-- the screens that read them edit these rows.
INSERT INTO SystemParameter (ParameterName, ParameterValue, IsDisplayed, ParameterGroup) VALUES ('Host_1', '', 0, 'CF'), ('Host_2', '', 0, 'CF'),
  ('Visitor_1', '', 0, 'CF'), ('Visitor_2', '', 0, 'CF'), ('Visitor_3', '', 0, 'CF'), ('SOFTWARE', '', 0, 'THIRDPARTY');
