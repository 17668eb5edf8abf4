-- Schema of the ValiFrame result database, derived from the SQL that DataBaseAccessor sends
-- (MySQL/MariaDB). Table names are lower case; the server code names them so.
-- RegisterProduct(ref, settings) inserts six values without column names, the sixth its product settings ID,
-- while SELECT * must still return ProductID: ProductID stands sixth and the trigger moves a value given
-- for it to the (invisible) ProductSettingID, leaving ProductID to AUTO_INCREMENT. The ALTER brings a table
-- of an earlier version of this script (ProductID first) to this form.
CREATE TABLE IF NOT EXISTS products (
  ProductNumber VARCHAR(255),
  SerialNumber VARCHAR(255),
  Options TEXT,
  CreationDate VARCHAR(64),
  Comment TEXT,
  ProductID INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  ProductSettingID INT INVISIBLE
);
ALTER TABLE products MODIFY ProductID INT NOT NULL AUTO_INCREMENT AFTER Comment, ADD COLUMN IF NOT EXISTS ProductSettingID INT INVISIBLE;
CREATE OR REPLACE TRIGGER products_settings BEFORE INSERT ON products FOR EACH ROW
  SET NEW.ProductSettingID = NULLIF(NEW.ProductID, 0), NEW.ProductID = 0;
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
