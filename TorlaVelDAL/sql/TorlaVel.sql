-- TorlaVel database: one table per entity of TorlaVelDAL.Entities, named after the class, with a
-- <Class>Id identity and one column per property; CreationDateTime is filled in by the database.

CREATE TABLE ART (
  ARTId INT AUTO_INCREMENT PRIMARY KEY,
  ArtName VARCHAR(255),
  ArtDescription VARCHAR(255),
  Language VARCHAR(255),
  CreationDateTime DATETIME DEFAULT CURRENT_TIMESTAMP
);

CREATE TABLE Attendance (
  AttendanceId INT AUTO_INCREMENT PRIMARY KEY,
  VisitorId INT,
  HostId INT,
  VisitReasonId INT,
  CheckInDateKey BIGINT,
  CheckOutDateKey BIGINT,
  AttendanceDataId INT,
  CardCodeId INT,
  EntranceId INT,
  LicensePlate VARCHAR(255),
  InsuranceCoverageId INT,
  CheckInDateTime DATETIME,
  CheckOutDateTime DATETIME,
  LeavingEntranceId INT,
  CreationDateTime DATETIME DEFAULT CURRENT_TIMESTAMP
);

CREATE TABLE AttendanceData (
  AttendanceDataId INT AUTO_INCREMENT PRIMARY KEY,
  VisitorId INT,
  CustomFieldId1 INT,
  CustomFieldValue1 VARCHAR(255),
  CustomFieldId2 INT,
  CustomFieldValue2 VARCHAR(255),
  CustomFieldId3 INT,
  CustomFieldValue3 VARCHAR(255),
  PhoneNumber VARCHAR(255),
  DeviceInfo1 VARCHAR(255),
  DeviceInfo2 VARCHAR(255),
  Comments TEXT,
  CreationDateTime DATETIME DEFAULT CURRENT_TIMESTAMP
);

CREATE TABLE Card (
  CardId INT AUTO_INCREMENT PRIMARY KEY,
  CardCodeId INT,
  IsEnabled BOOLEAN,
  DisabledDateTime DATETIME,
  CardNumber INT,
  CardStatusId INT,
  CreationDateTime DATETIME DEFAULT CURRENT_TIMESTAMP
);

CREATE TABLE CardCode (
  CardCodeId INT AUTO_INCREMENT PRIMARY KEY,
  CardCodeValue VARCHAR(255),
  FirstName VARCHAR(255),
  LastName VARCHAR(255),
  extUserId VARCHAR(255),
  CardStatusId INT,
  CreationDateTime DATETIME DEFAULT CURRENT_TIMESTAMP
);

CREATE TABLE CardCodePerDevice (
  CardCodePerDeviceId INT AUTO_INCREMENT PRIMARY KEY,
  CardCodeId INT,
  DeviceId INT,
  IsDeviceEnabled BOOLEAN,
  CreationDateTime DATETIME DEFAULT CURRENT_TIMESTAMP
);

CREATE TABLE CardHistory (
  CardHistoryId INT AUTO_INCREMENT PRIMARY KEY,
  CardId INT,
  CardCodeId INT,
  IsEnabled BOOLEAN,
  DisabledDateTime DATETIME,
  CardNumber INT,
  CardStatusId INT,
  CreationDateTime DATETIME DEFAULT CURRENT_TIMESTAMP
);

CREATE TABLE CardStatus (
  CardStatusId INT AUTO_INCREMENT PRIMARY KEY,
  Status VARCHAR(255),
  Language VARCHAR(255),
  CreationDateTime DATETIME DEFAULT CURRENT_TIMESTAMP
);

CREATE TABLE DocType (
  DocTypeId INT AUTO_INCREMENT PRIMARY KEY,
  DocName VARCHAR(255),
  DocDescription VARCHAR(255),
  Language VARCHAR(255),
  CreationDateTime DATETIME DEFAULT CURRENT_TIMESTAMP
);

CREATE TABLE Document (
  DocumentId INT AUTO_INCREMENT PRIMARY KEY,
  DocImage1 LONGBLOB,
  DocImage2 LONGBLOB,
  DocImage3 LONGBLOB,
  DocImage4 LONGBLOB,
  DocImage5 LONGBLOB,
  DocName1 VARCHAR(255),
  DocName2 VARCHAR(255),
  DocName3 VARCHAR(255),
  DocName4 VARCHAR(255),
  DocName5 VARCHAR(255),
  CreationDateTime DATETIME DEFAULT CURRENT_TIMESTAMP
);

CREATE TABLE Entrance (
  EntranceId INT AUTO_INCREMENT PRIMARY KEY,
  EntranceName VARCHAR(255),
  Language VARCHAR(255),
  CreationDateTime DATETIME DEFAULT CURRENT_TIMESTAMP,
  IsRemoved BOOLEAN
);

CREATE TABLE EntranceMachineDoor (
  EntranceMachineDoorId INT AUTO_INCREMENT PRIMARY KEY,
  EntranceId INT,
  MachineAlias VARCHAR(255),
  door_name VARCHAR(255),
  IsEntrance BOOLEAN,
  IsDropBox BOOLEAN
);

CREATE TABLE Host (
  HostId INT AUTO_INCREMENT PRIMARY KEY,
  FirstName VARCHAR(255),
  LastName VARCHAR(255),
  Area VARCHAR(255),
  Company VARCHAR(255),
  Floor VARCHAR(255),
  PhoneNumber VARCHAR(255),
  PhotoImage LONGBLOB,
  CustomFieldId1 INT,
  CustomFieldValue1 VARCHAR(255),
  CustomFieldId2 INT,
  CustomFieldValue2 VARCHAR(255),
  CreationDateTime DATETIME DEFAULT CURRENT_TIMESTAMP
);

CREATE TABLE InsuranceCoverage (
  InsuranceCoverageId INT AUTO_INCREMENT PRIMARY KEY,
  ArtId INT,
  CertificateNumber INT,
  FromDate DATETIME,
  ToDate DATETIME,
  CreationDateTime DATETIME DEFAULT CURRENT_TIMESTAMP
);

CREATE TABLE PreRegistration (
  PreRegistrationId INT AUTO_INCREMENT PRIMARY KEY,
  VisitorName VARCHAR(255),
  VisitorDocumentNumber INT,
  HostId INT,
  ScheduledAppointment DATETIME,
  Status VARCHAR(255),
  CreationDateTime DATETIME DEFAULT CURRENT_TIMESTAMP
);

CREATE TABLE Role (
  RoleId INT AUTO_INCREMENT PRIMARY KEY,
  RoleName VARCHAR(255),
  hostEnabled BOOLEAN,
  entranceEnabled BOOLEAN,
  visitReasonEnabled BOOLEAN,
  documentEnabled BOOLEAN,
  artEnabled BOOLEAN,
  customFieldEnabled BOOLEAN,
  reportEnabled BOOLEAN,
  zkUserEnabled BOOLEAN,
  databaseEnabled BOOLEAN,
  userRoleEnabled BOOLEAN,
  userEnabled BOOLEAN,
  roleEnabled BOOLEAN,
  configurationEnabled BOOLEAN,
  thirdPartySyncEnabled BOOLEAN,
  checksum VARCHAR(255),
  Language VARCHAR(255),
  CreationDateTime DATETIME DEFAULT CURRENT_TIMESTAMP
);

CREATE TABLE SystemParameter (
  SystemParameterId INT AUTO_INCREMENT PRIMARY KEY,
  ParameterName VARCHAR(255),
  ParameterValue TEXT,
  IsDisplayed BOOLEAN,
  ParameterGroup VARCHAR(255),
  CreationDateTime DATETIME DEFAULT CURRENT_TIMESTAMP
);

CREATE TABLE Template (
  TemplateId INT AUTO_INCREMENT PRIMARY KEY,
  FPVersion VARCHAR(255),
  FPTemplate1 LONGBLOB,
  FPTemplate2 LONGBLOB,
  FPTemplate3 LONGBLOB,
  FPTemplate4 LONGBLOB,
  FPTemplate5 LONGBLOB,
  FPTemplate6 LONGBLOB,
  FPTemplate7 LONGBLOB,
  FPTemplate8 LONGBLOB,
  FPTemplate9 LONGBLOB,
  FPTemplate10 LONGBLOB,
  CreationDateTime DATETIME DEFAULT CURRENT_TIMESTAMP
);

CREATE TABLE Visitor (
  VisitorId INT AUTO_INCREMENT PRIMARY KEY,
  FirstName VARCHAR(255),
  LastName VARCHAR(255),
  DocTypeId INT,
  DocNumber VARCHAR(255),
  Company VARCHAR(255),
  PhoneNumber VARCHAR(255),
  Gender VARCHAR(255),
  PhotoImage LONGBLOB,
  DocumentId INT,
  IsBlackListed BOOLEAN,
  Comments TEXT,
  CreationDateTime DATETIME DEFAULT CURRENT_TIMESTAMP
);

CREATE TABLE VisitReason (
  VisitReasonId INT AUTO_INCREMENT PRIMARY KEY,
  Reason VARCHAR(255),
  Language VARCHAR(255),
  CreationDateTime DATETIME DEFAULT CURRENT_TIMESTAMP
);

CREATE TABLE ZKUser (
  ZKUserId INT AUTO_INCREMENT PRIMARY KEY,
  UserName VARCHAR(255),
  FirstName VARCHAR(255),
  LastName VARCHAR(255),
  EncryptedPassword VARCHAR(255),
  RoleId INT,
  checksum VARCHAR(255),
  CreationDateTime DATETIME DEFAULT CURRENT_TIMESTAMP
);

CREATE TABLE ZKUserLogin (
  ZKUserLoginId INT AUTO_INCREMENT PRIMARY KEY,
  ZKUserId INT,
  RoleId INT,
  EntranceId INT,
  EventTypeId INT,
  CreationDateTime DATETIME DEFAULT CURRENT_TIMESTAMP
);

-- The start's version check compares this row with the program's assembly version.
INSERT INTO SystemParameter (ParameterName, ParameterValue, IsDisplayed, ParameterGroup) VALUES ('VERSION', '1.0.0.0', 0, 'APPLICATION');
