-- Commons and log parts (012, 044, 047, 048): tables, views and the procedure they use, as their code
-- reads and writes them. GUID keys are varchar(36) because the log sink writes uuid() strings into them.

-- 048 CommonLog (ezWeb's audit log sink) and the log browser / filter / maintenance actions
CREATE TABLE IF NOT EXISTS BAP_OP_LOG (
  LOG_ID varchar(36) NOT NULL PRIMARY KEY,
  LOG_DATE datetime NULL,
  LOG_TYPE varchar(50) NULL,
  OP_NAME varchar(200) NULL,
  OP_TYPE varchar(500) NULL,
  OP_TABLE varchar(100) NULL,
  OP_PK_VALUE varchar(200) NULL,
  OP_USER_ID varchar(36) NULL,
  OP_USER_NAME varchar(100) NULL,
  OP_OLD longtext NULL,
  OP_NEW longtext NULL,
  OP_DIFF longtext NULL,
  OP_CLASS varchar(500) NULL,
  SYSTEMID varchar(50) NULL,
  USERIP varchar(50) NULL,
  NODEID varchar(50) NULL,
  KEY IX_BAP_OP_LOG_DATE (LOG_DATE)
);

CREATE TABLE IF NOT EXISTS BAP_USERACCESS_LOG (
  LOG_ID varchar(36) NOT NULL PRIMARY KEY,
  LOG_DATE datetime NULL,
  OP_TYPE varchar(50) NULL,
  SYSTEMID varchar(50) NULL,
  OP_CLASS varchar(500) NULL,
  ACCESSVALUE varchar(2000) NULL,
  OP_USER_ID varchar(36) NULL,
  ACCESSFUNCTIONID varchar(50) NULL,
  USERIP varchar(50) NULL,
  NODEID varchar(50) NULL,
  OP_Parameters longtext NULL,
  KEY IX_BAP_USERACCESS_LOG_DATE (LOG_DATE)
);

CREATE TABLE IF NOT EXISTS BAP_QUERY_LOG (
  LOG_ID varchar(36) NOT NULL PRIMARY KEY,
  LOG_DATE datetime NULL,
  OP_TYPE varchar(50) NULL,
  OP_USER_ID varchar(36) NULL,
  OP_USER_NAME varchar(100) NULL,
  OP_SQL longtext NULL,
  SYSTEMID varchar(50) NULL,
  USERIP varchar(50) NULL,
  NODEID varchar(50) NULL,
  OP_CONDITION longtext NULL
);

-- Description of a logged record's key (FilterLog joins it and filters on description)
CREATE TABLE IF NOT EXISTS OP_PK_VALUE_Description (
  OP_PK_VALUE varchar(200) NOT NULL PRIMARY KEY,
  description varchar(1000) NULL
);

-- 047 GetPage_Data pages the data-operation log through this name
CREATE OR REPLACE VIEW s_UnionUnitAndPersonOpLog AS SELECT * FROM BAP_OP_LOG;

-- 047 Get_BAP_FUNCTION names the logged URLs (op_type) through this table
CREATE TABLE IF NOT EXISTS oa_navigation_link (
  url varchar(500) NOT NULL,
  name varchar(200) NULL
);

-- 044 FileSave: attachment catalogs and the files s_filesave records (shared with the gbxxgl parts,
-- so each column is added only if missing)
CREATE TABLE IF NOT EXISTS s_attachment_catalog (CID varchar(36) NOT NULL PRIMARY KEY);
ALTER TABLE s_attachment_catalog ADD COLUMN IF NOT EXISTS CATALOGNAME varchar(200), ADD COLUMN IF NOT EXISTS ctype varchar(50);
CREATE TABLE IF NOT EXISTS S_Attachment_CatalogType (CtypeID varchar(50) NOT NULL PRIMARY KEY);
ALTER TABLE S_Attachment_CatalogType ADD COLUMN IF NOT EXISTS CtypeName varchar(200);
CREATE TABLE IF NOT EXISTS s_attachment_file (FID varchar(36) NOT NULL PRIMARY KEY);
ALTER TABLE s_attachment_file ADD COLUMN IF NOT EXISTS CID varchar(36), ADD COLUMN IF NOT EXISTS FileName varchar(500),
  ADD COLUMN IF NOT EXISTS FilePath varchar(1000), ADD COLUMN IF NOT EXISTS RelativePath varchar(1000),
  ADD COLUMN IF NOT EXISTS ContentLength bigint, ADD COLUMN IF NOT EXISTS ContentType varchar(100),
  ADD COLUMN IF NOT EXISTS FType varchar(50), ADD COLUMN IF NOT EXISTS NodeID varchar(50),
  ADD COLUMN IF NOT EXISTS Comment varchar(1000), ADD COLUMN IF NOT EXISTS beizhu varchar(1000),
  ADD COLUMN IF NOT EXISTS Porder int, ADD COLUMN IF NOT EXISTS CreateDate datetime, ADD COLUMN IF NOT EXISTS UpdateDate datetime;
CREATE TABLE IF NOT EXISTS S_Attachment_File_XID (RID varchar(36) NOT NULL PRIMARY KEY);
ALTER TABLE S_Attachment_File_XID ADD COLUMN IF NOT EXISTS FID varchar(36), ADD COLUMN IF NOT EXISTS XID varchar(50);

-- exec s_filesave @a00, @filename, @filepath, @savepath, @type, @userid, @CatalogName, @nodeid (044 FileSave):
-- records one saved upload and ties it to the record a00.
DELIMITER //
CREATE OR REPLACE PROCEDURE s_filesave(IN a00 varchar(50), IN filename varchar(500), IN filepath varchar(1000),
  IN savepath varchar(1000), IN type varchar(50), IN userid varchar(50), IN CatalogName varchar(200), IN nodeid varchar(50))
BEGIN
  DECLARE newfid varchar(36) DEFAULT UUID();
  INSERT INTO s_attachment_file (FID, CID, FileName, FilePath, RelativePath, FType, NodeID, Comment, Porder, CreateDate, UpdateDate)
  VALUES (newfid, (SELECT c.CID FROM s_attachment_catalog c WHERE c.ctype = type LIMIT 1), filename, filepath, savepath,
          type, nodeid, CatalogName, 1, NOW(), NOW());
  INSERT INTO S_Attachment_File_XID (RID, FID, XID) VALUES (UUID(), newfid, a00);
END //
DELIMITER ;

-- 044 QueryTemplate / QueryExt: query and display templates (shared with the query parts; columns as
-- 044 reads them, added only if missing)
CREATE TABLE IF NOT EXISTS BAP_QUERY_TEMPLATE (TemplateID CHAR(36) NOT NULL PRIMARY KEY);
ALTER TABLE BAP_QUERY_TEMPLATE ADD COLUMN IF NOT EXISTS TemplateName VARCHAR(200), ADD COLUMN IF NOT EXISTS MainTable VARCHAR(100),
  ADD COLUMN IF NOT EXISTS MainField VARCHAR(100), ADD COLUMN IF NOT EXISTS WhereSQL LONGTEXT, ADD COLUMN IF NOT EXISTS JoinSQL LONGTEXT;
CREATE TABLE IF NOT EXISTS BAP_QUERY_DISPLAY_TEMPLATE (DisplayTemplateID CHAR(36) NOT NULL PRIMARY KEY);
ALTER TABLE BAP_QUERY_DISPLAY_TEMPLATE ADD COLUMN IF NOT EXISTS DisplayTemplateName VARCHAR(200), ADD COLUMN IF NOT EXISTS SqlSelect LONGTEXT,
  ADD COLUMN IF NOT EXISTS SqlJoin LONGTEXT, ADD COLUMN IF NOT EXISTS SqlWhere LONGTEXT, ADD COLUMN IF NOT EXISTS SqlOrderBy LONGTEXT,
  ADD COLUMN IF NOT EXISTS KeyCount INT;
CREATE TABLE IF NOT EXISTS BAP_QUERY_TEMPLATE_RELATION (RelationID CHAR(36) NOT NULL PRIMARY KEY);
ALTER TABLE BAP_QUERY_TEMPLATE_RELATION ADD COLUMN IF NOT EXISTS TemplateID CHAR(36), ADD COLUMN IF NOT EXISTS DisplayTemplateID CHAR(36),
  ADD COLUMN IF NOT EXISTS IsDefault TINYINT(1);
