-- Schema of the ValiFrame result database, derived from the SQL that DataBaseAccessor sends
-- (MySQL/MariaDB). Table names are lower case; the server code names them so.
CREATE TABLE IF NOT EXISTS products (
  ProductID INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  ProductNumber VARCHAR(255),
  SerialNumber VARCHAR(255),
  Options TEXT,
  CreationDate VARCHAR(64),
  Comment TEXT
);
CREATE TABLE IF NOT EXISTS productinfo (
  ProductNumber VARCHAR(255) NOT NULL PRIMARY KEY,
  Description TEXT
);
CREATE TABLE IF NOT EXISTS productsettings (
  ProductSettingID INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  SerialNumber VARCHAR(255),
  SettingValue TEXT
);
CREATE TABLE IF NOT EXISTS productproperties (
  ProductPropertyID INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  ProductID INT,
  NAME VARCHAR(255),
  VALUE TEXT
);
CREATE TABLE IF NOT EXISTS mastersequence (
  ProcedureID INT,
  ProcedureName VARCHAR(255),
  ProcedureSubSetName VARCHAR(255),
  ProcedureSetName VARCHAR(255),
  ProductNumber VARCHAR(255)
);
CREATE TABLE IF NOT EXISTS stations (
  StationID INT NOT NULL PRIMARY KEY,
  StationName VARCHAR(255)
);
CREATE TABLE IF NOT EXISTS instruments (
  SerialNumber VARCHAR(255) NOT NULL PRIMARY KEY,
  ProductNumber VARCHAR(255),
  Description TEXT,
  NextCalibrationDueDate DATETIME,
  StationID INT
);
CREATE TABLE IF NOT EXISTS stationinstruments (
  SerialNumber VARCHAR(255),
  StationID INT
);
CREATE TABLE IF NOT EXISTS runtimes (
  RuntimeID INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  UserName VARCHAR(255),
  StationID INT,
  TestSW_Version VARCHAR(255)
);
CREATE TABLE IF NOT EXISTS sequences (
  SequencesID INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  UserLabel TEXT,
  Temperature DOUBLE,
  Humidity DOUBLE,
  RuntimeID INT
);
CREATE TABLE IF NOT EXISTS procedureresults (
  ProcedureResultID INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  SerialNumber VARCHAR(255),
  ProductNumber VARCHAR(255),
  SequencesID INT,
  ProcedureID INT,
  ProcedureResultName VARCHAR(255),
  Result VARCHAR(32),
  Start DATETIME,
  Duration VARCHAR(64),
  LogData LONGTEXT,
  Comment TEXT
);
CREATE TABLE IF NOT EXISTS tabledatas (
  TableDataID INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  ProcedureResultID INT,
  TableDataName VARCHAR(255),
  TableData LONGBLOB
);
CREATE TABLE IF NOT EXISTS tableimages (
  TableDataID INT,
  image LONGBLOB
);
