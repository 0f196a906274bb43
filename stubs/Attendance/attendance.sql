-- Stand-in for the attendance system's database, the outside database that the program imports
-- users, departments, doors and door events from. Only the tables and columns that TorlaVel reads
-- (Helper.5.cs, Helper.7.cs and the entities UserInfo, Departments, CheckinOutDoor, MachineDoor,
-- MachinesDoor) are here. The server must compare table names without case (lower_case_table_names=1),
-- as the program reads USERINFO as [UserInfo] and DEPARTMENTS as [Departments].

CREATE TABLE USERINFO (
  USERID INT AUTO_INCREMENT PRIMARY KEY,
  BadgeNumber VARCHAR(24),
  Name VARCHAR(40),
  LastName VARCHAR(40),
  CardNo VARCHAR(20),
  DEFAULTDEPTID INT,
  OPHONE VARCHAR(20)
);

CREATE TABLE DEPARTMENTS (
  DEPTID INT AUTO_INCREMENT PRIMARY KEY,
  DEPTNAME VARCHAR(100),
  SUPDEPTID INT,
  code VARCHAR(100)
);

CREATE TABLE Machines (
  ID INT AUTO_INCREMENT PRIMARY KEY,
  MachineNumber INT,
  MachineAlias VARCHAR(20)
);

CREATE TABLE acc_door (
  id INT AUTO_INCREMENT PRIMARY KEY,
  device_id INT,
  door_no SMALLINT,
  door_name VARCHAR(30)
);

CREATE TABLE acc_monitor_log (
  id INT AUTO_INCREMENT PRIMARY KEY,
  device_id INT,
  device_name VARCHAR(20),
  event_point_name VARCHAR(30)
);

CREATE TABLE CHECKINOUT (
  LOGID INT AUTO_INCREMENT PRIMARY KEY,
  USERID INT,
  CHECKTIME DATETIME,
  CHECKTYPE VARCHAR(1)
);
