-- Core tables that login and settings need, and the SQL Server catalogue the code queries
-- (sysobjects, syscolumns, sysdatabases, sys.objects, sys.databases, object_id, OBJECTPROPERTY),
-- as MariaDB views and functions. The stand-in rewrites sys.x to sys_x and drops master./dbo.
-- uniqueidentifier columns are UUID, bit columns TINYINT(1), tinyint columns TINYINT UNSIGNED.

CREATE TABLE IF NOT EXISTS s_Constant (
  CName  VARCHAR(100) NOT NULL PRIMARY KEY,
  CValue VARCHAR(2000),
  CDscp  VARCHAR(500)
);

CREATE TABLE IF NOT EXISTS Z_NodeTree (
  NodeID         UUID NOT NULL PRIMARY KEY,
  ParentID       UUID,
  FullName       VARCHAR(200),
  Name           VARCHAR(100),
  Password       VARCHAR(100),
  IsRegisted     TINYINT(1) NOT NULL DEFAULT 0,
  AdminName      VARCHAR(50),
  ContactPhone   VARCHAR(50),
  Description    VARCHAR(500),
  PhysicalNodeID UUID,
  ComputerID     VARCHAR(100),
  NodeType       TINYINT UNSIGNED NOT NULL DEFAULT 0,
  IsGBNode       TINYINT(1) NOT NULL DEFAULT 0,
  IsDYNode       TINYINT(1) NOT NULL DEFAULT 0,
  User_ID        UUID,
  islocal        INT NOT NULL DEFAULT 1,
  KEY (ParentID)
);

CREATE TABLE IF NOT EXISTS BAP_USER (
  User_ID            UUID NOT NULL PRIMARY KEY,
  NodeID             UUID,
  GroupID            UUID,
  NAME               VARCHAR(50),
  Url                VARCHAR(200),
  PASSWORD           VARCHAR(100),
  LOGON_NAME         VARCHAR(50),
  UserKey            VARCHAR(200),
  TelePhone          VARCHAR(50),
  RelationPerson     VARCHAR(50),
  Sex                VARCHAR(10),
  Sequence           INT NOT NULL DEFAULT 0,
  RTXNumber          INT NOT NULL DEFAULT 0,
  IsCanDel           INT NOT NULL DEFAULT 1,
  isMustUseKey       INT NOT NULL DEFAULT 0,
  LocationID         UUID,
  PasswordUpdateTime DATETIME(3),
  department         VARCHAR(100),
  KEY (LOGON_NAME), KEY (NodeID)
);

CREATE TABLE IF NOT EXISTS BAP_ROLE (
  ROLE_ID    UUID NOT NULL PRIMARY KEY,
  NodeID     UUID,
  NAME       VARCHAR(50),
  ROLE_DESC  VARCHAR(200),
  IsCanDel   INT NOT NULL DEFAULT 1,
  LocationID UUID
);

CREATE TABLE IF NOT EXISTS BAP_USER_ROLE (
  USER_ROLE_ID UUID NOT NULL PRIMARY KEY,
  User_ID      UUID,
  Role_ID      UUID,
  KEY (User_ID), KEY (Role_ID)
);

-- ---- catalogue ----

CREATE OR REPLACE VIEW sysobjects AS
  SELECT CAST(CRC32(LOWER(TABLE_NAME)) & 0x7FFFFFFF AS SIGNED) AS id, TABLE_NAME AS name,
         IF(TABLE_TYPE = 'VIEW', 'V', 'U') AS xtype, IF(TABLE_TYPE = 'VIEW', 'V', 'U') AS type,
         1 AS uid, 0 AS parent_obj, CREATE_TIME AS crdate
  FROM information_schema.TABLES WHERE TABLE_SCHEMA = DATABASE()
  UNION ALL
  SELECT CAST(CRC32(LOWER(ROUTINE_NAME)) & 0x7FFFFFFF AS SIGNED), ROUTINE_NAME,
         IF(ROUTINE_TYPE = 'PROCEDURE', 'P', 'FN'), IF(ROUTINE_TYPE = 'PROCEDURE', 'P', 'FN'), 1, 0, CREATED
  FROM information_schema.ROUTINES WHERE ROUTINE_SCHEMA = DATABASE();

CREATE OR REPLACE VIEW sys_objects AS
  SELECT id AS object_id, name, xtype AS type,
         CASE xtype WHEN 'U' THEN 'USER_TABLE' WHEN 'V' THEN 'VIEW' WHEN 'P' THEN 'SQL_STORED_PROCEDURE' ELSE 'SQL_SCALAR_FUNCTION' END AS type_desc,
         crdate AS create_date
  FROM sysobjects;

CREATE OR REPLACE VIEW syscolumns AS
  SELECT CAST(CRC32(LOWER(TABLE_NAME)) & 0x7FFFFFFF AS SIGNED) AS id, COLUMN_NAME AS name,
         ORDINAL_POSITION AS colid, DATA_TYPE AS xtype, CHARACTER_MAXIMUM_LENGTH AS length,
         IF(IS_NULLABLE = 'YES', 1, 0) AS isnullable, NUMERIC_PRECISION AS prec, NUMERIC_SCALE AS scale
  FROM information_schema.COLUMNS WHERE TABLE_SCHEMA = DATABASE();

-- filename = the primary file sp_attach_db recorded (the database's comment); dbid as sysprocesses gives it
CREATE OR REPLACE VIEW sysdatabases AS
  SELECT SCHEMA_NAME AS name, CAST(CRC32(LOWER(SCHEMA_NAME)) & 0x7FFFFFFF AS SIGNED) AS dbid, SCHEMA_COMMENT AS filename
  FROM information_schema.SCHEMATA;

-- the sessions of the project's user (the SQL Server stand-in's), but the one asking: the code asks from master, which
-- the stand-in's home database stands for, and SQL Server lists that session under master
CREATE OR REPLACE VIEW sysprocesses AS
  SELECT ID AS spid, CAST(CRC32(LOWER(DB)) & 0x7FFFFFFF AS SIGNED) AS dbid, USER AS loginame
  FROM information_schema.PROCESSLIST WHERE DB IS NOT NULL AND ID <> CONNECTION_ID() AND USER = SUBSTRING_INDEX(USER(), '@', 1);

CREATE OR REPLACE VIEW sys_databases AS
  SELECT SCHEMA_NAME AS name, 0 AS database_id FROM information_schema.SCHEMATA;

DELIMITER //
CREATE OR REPLACE FUNCTION object_id(n VARCHAR(300)) RETURNS INT READS SQL DATA
BEGIN
  DECLARE s VARCHAR(300) DEFAULT REPLACE(REPLACE(n, '[', ''), ']', '');
  RETURN (SELECT id FROM sysobjects WHERE name = SUBSTRING_INDEX(s, '.', -1) LIMIT 1);
END//

-- db_id(name): the dbid sysdatabases and sysprocesses give the database
CREATE OR REPLACE FUNCTION db_id(n VARCHAR(128)) RETURNS INT DETERMINISTIC
  RETURN CAST(CRC32(LOWER(n)) & 0x7FFFFFFF AS SIGNED)//

CREATE OR REPLACE FUNCTION OBJECTPROPERTY(oid INT, p VARCHAR(60)) RETURNS INT READS SQL DATA
BEGIN
  RETURN (SELECT CASE LOWER(p) WHEN 'isusertable' THEN xtype = 'U' WHEN 'isview' THEN xtype = 'V'
                 WHEN 'isprocedure' THEN xtype = 'P' WHEN 'isscalarfunction' THEN xtype = 'FN' ELSE NULL END
          FROM sysobjects WHERE id = oid LIMIT 1);
END//

-- sp_attach_db / sp_detach_db (017 AttachDb): the .mdf format can't be had, so attaching creates the
-- database (empty, usable by the project's user) and records filename1 as its primary file;
-- detaching drops a database attached so. They run as their definer (root, from db/load).
CREATE OR REPLACE PROCEDURE sp_attach_db(dbname VARCHAR(128), filename1 VARCHAR(1024), filename2 VARCHAR(1024))
BEGIN
  EXECUTE IMMEDIATE CONCAT('CREATE DATABASE `', REPLACE(dbname, '`', '``'), '` COMMENT ', QUOTE(filename1));
  EXECUTE IMMEDIATE CONCAT('GRANT ALL ON `', REPLACE(dbname, '`', '``'), '`.* TO enterprise@localhost, enterprise@`127.0.0.1`');
END//

CREATE OR REPLACE PROCEDURE sp_detach_db(dbname VARCHAR(128))
BEGIN
  IF (SELECT SCHEMA_COMMENT FROM information_schema.SCHEMATA WHERE SCHEMA_NAME = dbname) = '' THEN
    SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'Only a database attached by sp_attach_db can be detached.';
  END IF;
  EXECUTE IMMEDIATE CONCAT('DROP DATABASE `', REPLACE(dbname, '`', '``'), '`');
END//
DELIMITER ;
