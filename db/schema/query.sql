-- Query module (065 SolraDex.Query.Data, 066 SolraDex.Query.Web.Controller, 009 SolraDex.DQuery):
-- tables and columns as the code and the 065 mappings use them. Guid columns are CHAR(36), bit
-- columns TINYINT(1). Tables other modules also create (BAP_QUERY_TEMPLATE, A01, B01, ...) are
-- created only if missing and then get the columns this module reads, so the file runs in any order.

-- ---- query templates ----
CREATE TABLE IF NOT EXISTS BAP_QUERY_TEMPLATE (TemplateID CHAR(36) NOT NULL PRIMARY KEY);
ALTER TABLE BAP_QUERY_TEMPLATE ADD COLUMN IF NOT EXISTS TemplateName VARCHAR(200),
  ADD COLUMN IF NOT EXISTS Template_Desc VARCHAR(1000), ADD COLUMN IF NOT EXISTS TemplateSQL LONGTEXT,
  ADD COLUMN IF NOT EXISTS MainTable VARCHAR(100), ADD COLUMN IF NOT EXISTS MainField VARCHAR(100),
  ADD COLUMN IF NOT EXISTS WhereSQL LONGTEXT, ADD COLUMN IF NOT EXISTS JoinSQL LONGTEXT,
  ADD COLUMN IF NOT EXISTS TypeID CHAR(36), ADD COLUMN IF NOT EXISTS ParamHtml LONGTEXT,
  ADD COLUMN IF NOT EXISTS GroupId VARCHAR(50), ADD COLUMN IF NOT EXISTS IsAdvanced TINYINT(1) DEFAULT 0,
  ADD COLUMN IF NOT EXISTS PIndex INT DEFAULT 0, ADD COLUMN IF NOT EXISTS NodeID CHAR(36),
  ADD COLUMN IF NOT EXISTS Sql_Desc LONGTEXT;
CREATE TABLE IF NOT EXISTS BAP_QUERY_TEMPLATEDESC (
  QuerySubID CHAR(36) NOT NULL PRIMARY KEY, TemplateID CHAR(36), ItemID INT DEFAULT 0, TblCod VARCHAR(50),
  FldCod VARCHAR(50), FldCpt VARCHAR(200), DmGrp VARCHAR(50), DataType VARCHAR(20), IsNot VARCHAR(10),
  LeftTerm_Name VARCHAR(200), LeftTerm_Value VARCHAR(500), LeftTerm_DataType VARCHAR(20),
  Operator_Id VARCHAR(20), Operator_Name VARCHAR(50), Operator_Value VARCHAR(50), Operator_Element VARCHAR(20),
  Value1_IsParameter VARCHAR(10), Value2_IsParameter VARCHAR(10), Value1_Name VARCHAR(200), Value2_Name VARCHAR(200),
  Value1_Value VARCHAR(500), Value2_Value VARCHAR(500), Value1_DataType VARCHAR(20), Value2_DataType VARCHAR(20),
  And_Or VARCHAR(10), Bracket_Left VARCHAR(20), Bracket_Right VARCHAR(20), KEY (TemplateID));
ALTER TABLE BAP_QUERY_TEMPLATEDESC ADD COLUMN IF NOT EXISTS SubCondition LONGTEXT, ADD COLUMN IF NOT EXISTS SubConDesc LONGTEXT,
  ADD COLUMN IF NOT EXISTS Bracket VARCHAR(20);
CREATE TABLE IF NOT EXISTS BAP_QUERY_TEMPLATE_XML (TemplateID CHAR(36) NOT NULL PRIMARY KEY, FieldXml LONGTEXT, ParaXml LONGTEXT);
CREATE TABLE IF NOT EXISTS BAP_QUERY_PARAMETER (
  ParaID CHAR(36) NOT NULL PRIMARY KEY, PIndex INT DEFAULT 0, CName VARCHAR(100), ParaName VARCHAR(100),
  ParaDesc VARCHAR(500), ParaType VARCHAR(50), DefaultValue VARCHAR(500), CodeTableName VARCHAR(100),
  CodeType VARCHAR(50), CodeEnumXML LONGTEXT, TemplateID CHAR(36), KEY (TemplateID));
CREATE TABLE IF NOT EXISTS BAP_QUERY_TEMPLATE_RELATION (RelationID CHAR(36) NOT NULL PRIMARY KEY);
ALTER TABLE BAP_QUERY_TEMPLATE_RELATION ADD COLUMN IF NOT EXISTS TemplateID CHAR(36),
  ADD COLUMN IF NOT EXISTS DisplayTemplateID CHAR(36), ADD COLUMN IF NOT EXISTS IsDefault TINYINT(1) DEFAULT 0,
  ADD COLUMN IF NOT EXISTS PIndex INT DEFAULT 0;
CREATE TABLE IF NOT EXISTS BAP_QUERY_QUERYTEMPLATE (
  QueryID CHAR(36) NOT NULL PRIMARY KEY, QueryName VARCHAR(200), QueryDesc VARCHAR(1000), TemplateID VARCHAR(500),
  DisplayTemplateID CHAR(36), URL VARCHAR(1000), TypeID VARCHAR(50), PIndex INT DEFAULT 0, Param LONGTEXT,
  UserID CHAR(36), CDate DATETIME);
CREATE TABLE IF NOT EXISTS BAP_CT_QUERY_TEMPLATE_TYPE (CodeID CHAR(36) NOT NULL PRIMARY KEY);
ALTER TABLE BAP_CT_QUERY_TEMPLATE_TYPE ADD COLUMN IF NOT EXISTS CodeName VARCHAR(200),
  ADD COLUMN IF NOT EXISTS Description VARCHAR(1000), ADD COLUMN IF NOT EXISTS CodeValue VARCHAR(200),
  ADD COLUMN IF NOT EXISTS PIndex INT DEFAULT 0, ADD COLUMN IF NOT EXISTS ParentID CHAR(36),
  ADD COLUMN IF NOT EXISTS PUB_STATUS INT DEFAULT 0, ADD COLUMN IF NOT EXISTS SystemID INT;
CREATE TABLE IF NOT EXISTS BAP_Query_Template_Group_R (QueryTemplateID CHAR(36), GroupID VARCHAR(50));
-- its own key first: 066 SaveTemplateDesignQueryAction inserts (newid(), template, group) by position
ALTER TABLE BAP_Query_Template_Group_R ADD COLUMN IF NOT EXISTS RID CHAR(36) FIRST;

-- ---- display templates ----
CREATE TABLE IF NOT EXISTS BAP_QUERY_DISPLAY_TEMPLATE (DisplayTemplateID CHAR(36) NOT NULL PRIMARY KEY);
ALTER TABLE BAP_QUERY_DISPLAY_TEMPLATE ADD COLUMN IF NOT EXISTS DisplayTemplateName VARCHAR(200),
  ADD COLUMN IF NOT EXISTS DisplayTemplateDesc VARCHAR(1000), ADD COLUMN IF NOT EXISTS SqlSelect LONGTEXT,
  ADD COLUMN IF NOT EXISTS SqlWhere LONGTEXT, ADD COLUMN IF NOT EXISTS SqlOrderBy LONGTEXT,
  ADD COLUMN IF NOT EXISTS SqlJoin LONGTEXT, ADD COLUMN IF NOT EXISTS TemplateHtml LONGTEXT,
  ADD COLUMN IF NOT EXISTS TemplateXML LONGTEXT, ADD COLUMN IF NOT EXISTS GroupId VARCHAR(50),
  ADD COLUMN IF NOT EXISTS KeyCount INT DEFAULT 0, ADD COLUMN IF NOT EXISTS PIndex INT DEFAULT 0,
  ADD COLUMN IF NOT EXISTS Sql_Desc LONGTEXT, ADD COLUMN IF NOT EXISTS MainTable VARCHAR(100),
  ADD COLUMN IF NOT EXISTS IsAdvanced TINYINT(1) DEFAULT 0, ADD COLUMN IF NOT EXISTS NodeID CHAR(36),
  ADD COLUMN IF NOT EXISTS Porder INT DEFAULT 0;
CREATE TABLE IF NOT EXISTS BAP_QUERY_DISPLAY_COLUMNS (ColumnId CHAR(36) NOT NULL PRIMARY KEY);
ALTER TABLE BAP_QUERY_DISPLAY_COLUMNS ADD COLUMN IF NOT EXISTS DisplayTemplateId CHAR(36),
  ADD COLUMN IF NOT EXISTS ColumnName VARCHAR(200), ADD COLUMN IF NOT EXISTS DataType VARCHAR(20),
  ADD COLUMN IF NOT EXISTS TblCod VARCHAR(50), ADD COLUMN IF NOT EXISTS FldCod VARCHAR(50),
  ADD COLUMN IF NOT EXISTS DmGrp VARCHAR(50), ADD COLUMN IF NOT EXISTS ColumnSource VARCHAR(500),
  ADD COLUMN IF NOT EXISTS PIndex INT DEFAULT 0, ADD COLUMN IF NOT EXISTS Link_Url VARCHAR(500),
  ADD COLUMN IF NOT EXISTS Link_Style VARCHAR(500), ADD COLUMN IF NOT EXISTS Link_Event VARCHAR(500),
  ADD COLUMN IF NOT EXISTS IsVisible TINYINT(1) DEFAULT 1, ADD COLUMN IF NOT EXISTS IsFilter TINYINT(1) DEFAULT 0;
-- order direction and place of a column (066 SaveTemplateDesignViewAction copies them with the columns)
ALTER TABLE BAP_QUERY_DISPLAY_COLUMNS ADD COLUMN IF NOT EXISTS OrderR VARCHAR(10), ADD COLUMN IF NOT EXISTS OrderNum INT DEFAULT 0;
CREATE TABLE IF NOT EXISTS BAP_Query_Display_Template_Group_R (DisplayTemplateID CHAR(36), GroupID VARCHAR(50));
-- its own key first: 066 SaveTemplateDesignViewAction inserts (newid(), display template, group) by position
ALTER TABLE BAP_Query_Display_Template_Group_R ADD COLUMN IF NOT EXISTS RID CHAR(36) FIRST;
CREATE TABLE IF NOT EXISTS BAP_QUERY_TBLLINKINF_TEMP (SrcTblCod VARCHAR(50), SrcTblDsc VARCHAR(200), DesTblCod VARCHAR(50), DesTblDsc VARCHAR(200));

-- ---- metadata: info sets, fields, links, operators ----
CREATE TABLE IF NOT EXISTS s_TableLinkInf (
  LinkId INT NOT NULL AUTO_INCREMENT PRIMARY KEY, SrcTbl VARCHAR(100), DesTbl VARCHAR(100), CmpExpr VARCHAR(500),
  DesAggr VARCHAR(100), YesSgl INT DEFAULT 0, LinkDsc VARCHAR(200), IsDefault INT DEFAULT 0, UNIQUE KEY (SrcTbl, DesTbl));
ALTER TABLE s_TableLinkInf ADD COLUMN IF NOT EXISTS SrcTbl VARCHAR(100), ADD COLUMN IF NOT EXISTS DesAggr VARCHAR(100),
  ADD COLUMN IF NOT EXISTS YesSgl INT DEFAULT 0, ADD COLUMN IF NOT EXISTS LinkDsc VARCHAR(200),
  ADD COLUMN IF NOT EXISTS IsDefault INT DEFAULT 0;
CREATE TABLE IF NOT EXISTS QueryOperator (
  Id INT NOT NULL PRIMARY KEY, UseTyp VARCHAR(20), Operator VARCHAR(50), Name VARCHAR(50), Element INT DEFAULT 1,
  Type VARCHAR(50), ForType VARCHAR(50));
CREATE TABLE IF NOT EXISTS BAP_S_FieldsDefine (
  ID CHAR(36) NOT NULL PRIMARY KEY, TblCod VARCHAR(50), FldCod VARCHAR(50), FldTyp VARCHAR(10), DmGrp VARCHAR(50),
  FldCpt VARCHAR(200), DefaultValue VARCHAR(200), DefaultCode VARCHAR(50), TypeId CHAR(36), POrder INT DEFAULT 0);
ALTER TABLE BAP_QUERY_PARAMETER ADD COLUMN IF NOT EXISTS CodeTableDealType VARCHAR(10);

-- ---- reserve cadres: BJJA23 rows (unit BJJA2301B, grade BJJA2303, state BJJA2314 in ZB43,
-- batch BJJA2387 in JB004, current row BJJA2399) ----
CREATE TABLE IF NOT EXISTS BJJA23 (RecordID CHAR(36) NOT NULL DEFAULT (UUID()) PRIMARY KEY, A00 CHAR(36), KEY (A00));
ALTER TABLE BJJA23 ADD COLUMN IF NOT EXISTS BJJA2301B CHAR(36), ADD COLUMN IF NOT EXISTS BJJA2303 VARCHAR(50),
  ADD COLUMN IF NOT EXISTS BJJA2314 VARCHAR(50), ADD COLUMN IF NOT EXISTS BJJA2387 VARCHAR(50),
  ADD COLUMN IF NOT EXISTS BJJA2399 TINYINT(1) DEFAULT 1;
CREATE TABLE IF NOT EXISTS ZB43 (Dmcod VARCHAR(50) NOT NULL PRIMARY KEY, DmCpt VARCHAR(200), DmGrp VARCHAR(50), InpFrq INT DEFAULT 0);
CREATE TABLE IF NOT EXISTS A01 (A00 CHAR(36) NOT NULL PRIMARY KEY);
ALTER TABLE A01 ADD COLUMN IF NOT EXISTS A0101 VARCHAR(100), ADD COLUMN IF NOT EXISTS A0104 VARCHAR(10),
  ADD COLUMN IF NOT EXISTS A0107 DATETIME, ADD COLUMN IF NOT EXISTS BJXA0109 VARCHAR(10),
  ADD COLUMN IF NOT EXISTS BJXA0106 VARCHAR(500);

DELIMITER //
-- The reserve-cadre list of one unit (all units when b00 is empty): each current BJJA23 row with
-- the person's name, sex, birth date, the proposed grade and the reserve state. type 'all' lists
-- every state, any other type only the states in reserve ('2', '3', '5'). hasRight ('1' when the
-- user may edit the unit's reserves) comes back as the column 可修改. dataliststyle 'photo' gives
-- the columns of the PAD/photo list (type, typename, 姓名, BJXA0106 photo, PersonBaseInf, zwmc
-- post, pyfx/pycs training, 调整情况, MarkInfo and the sort columns 排序0..5).
CREATE OR REPLACE PROCEDURE GetHouBeiSql(IN b00 VARCHAR(36), IN dataliststyle VARCHAR(20), IN type VARCHAR(20), IN hasRight VARCHAR(10))
BEGIN
  IF dataliststyle = 'photo' THEN
    SELECT A01.A00 AS A00, 'HBGB' AS type, '后备干部' AS typename, A01.A0101 AS `姓名`, A01.BJXA0106 AS BJXA0106,
           A01.A0101 AS PersonBaseInf, BJJA23.BJJA2303 AS zwmc, '' AS pyfx, '' AS pycs, ZB43.DmCpt AS `调整情况`,
           hasRight AS MarkInfo, BJJA23.BJJA2314 AS `排序0`, BJJA23.BJJA2303 AS `排序1`, 0 AS `排序2`,
           A01.A0101 AS `排序3`, '' AS `排序4`, '' AS `排序5`
    FROM BJJA23 INNER JOIN A01 ON A01.A00 = BJJA23.A00
    LEFT JOIN ZB43 ON ZB43.Dmcod = BJJA23.BJJA2314
    WHERE BJJA23.BJJA2399 = 1 AND (IFNULL(b00, '') = '' OR BJJA23.BJJA2301B = b00)
      AND (type = 'all' OR BJJA23.BJJA2314 IN ('2', '3', '5'))
    ORDER BY A01.A0101;
  ELSE
    SELECT A01.A00 AS A00, A01.A0101 AS `姓名`, A01.A0104 AS `性别`, A01.A0107 AS `出生日期`,
           BJJA23.BJJA2303 AS `拟任级别`, ZB43.DmCpt AS `后备状态`, hasRight AS `可修改`
    FROM BJJA23 INNER JOIN A01 ON A01.A00 = BJJA23.A00
    LEFT JOIN ZB43 ON ZB43.Dmcod = BJJA23.BJJA2314
    WHERE BJJA23.BJJA2399 = 1 AND (IFNULL(b00, '') = '' OR BJJA23.BJJA2301B = b00)
      AND (type = 'all' OR BJJA23.BJJA2314 IN ('2', '3', '5'))
    ORDER BY A01.A0101;
  END IF;
END //
DELIMITER ;

-- ---- why a person matches a template (getIncludeReasonAction, InitWhere, QueryInclude) ----
CREATE TABLE IF NOT EXISTS BAP_QUERY_TEMPLATE_WHERE (WhereID CHAR(36) NOT NULL PRIMARY KEY, WhereSql LONGTEXT, WhereDsc VARCHAR(500));
CREATE TABLE IF NOT EXISTS BAP_QUERY_TEMPLATE_WHERE_R (rid CHAR(36) NOT NULL PRIMARY KEY, templateid CHAR(36), whereid CHAR(36), KEY (templateid));

-- ---- fields and functions the condition builder offers ----
CREATE TABLE IF NOT EXISTS s_FieldsDefine (ID CHAR(36) NOT NULL PRIMARY KEY, TblCod VARCHAR(50), FldCod VARCHAR(50), FldCpt VARCHAR(100));
ALTER TABLE s_FieldsDefine ADD COLUMN IF NOT EXISTS fdid INT DEFAULT 0, ADD COLUMN IF NOT EXISTS DmGrp VARCHAR(50),
  ADD COLUMN IF NOT EXISTS FldTyp VARCHAR(5), ADD COLUMN IF NOT EXISTS FieldDsc VARCHAR(500);
CREATE TABLE IF NOT EXISTS s_Qry_Function (
  FntID UUID NOT NULL PRIMARY KEY, FntName VARCHAR(100), FntDesc VARCHAR(500), TblCod VARCHAR(50), FntPmt VARCHAR(500),
  FntMode VARCHAR(50), TypeValue VARCHAR(50), FldTyp VARCHAR(10), DmGrp VARCHAR(50), NodeID UUID, LimitCdt VARCHAR(500),
  Fnt99 TINYINT UNSIGNED DEFAULT 0, QryEnable TINYINT UNSIGNED DEFAULT 1, DisplayEnable TINYINT UNSIGNED DEFAULT 1,
  RCTJEnable TINYINT UNSIGNED DEFAULT 0);
ALTER TABLE s_Qry_Function ADD COLUMN IF NOT EXISTS TblName VARCHAR(100), ADD COLUMN IF NOT EXISTS FldName VARCHAR(100),
  ADD COLUMN IF NOT EXISTS FntMode VARCHAR(50), ADD COLUMN IF NOT EXISTS RCTJEnable TINYINT UNSIGNED DEFAULT 0,
  ADD COLUMN IF NOT EXISTS pindex INT DEFAULT 0, ADD COLUMN IF NOT EXISTS FldTyp VARCHAR(10), ADD COLUMN IF NOT EXISTS DmGrp VARCHAR(50),
  ADD COLUMN IF NOT EXISTS QryEnable TINYINT UNSIGNED DEFAULT 1, ADD COLUMN IF NOT EXISTS DisplayEnable TINYINT UNSIGNED DEFAULT 1;
CREATE TABLE IF NOT EXISTS S_FieldDefine_SysID (S_FieldDefineID CHAR(36) NOT NULL, SystemID INT NOT NULL, ID CHAR(36), PRIMARY KEY (S_FieldDefineID, SystemID));
ALTER TABLE S_FieldDefine_SysID ADD COLUMN IF NOT EXISTS IsRCTJ INT DEFAULT 0, ADD COLUMN IF NOT EXISTS IsQryField INT DEFAULT 0,
  ADD COLUMN IF NOT EXISTS IsDisplayField INT DEFAULT 0;
-- code-table catalogue, data types and field groups the design drop-downs list (DropDownListAction)
CREATE TABLE IF NOT EXISTS S_CodeTableDefine (
  DMGRP VARCHAR(50) NOT NULL PRIMARY KEY, BZCODGRP VARCHAR(50), CODTBLDSC VARCHAR(200), LEVELNUM INT DEFAULT 0,
  HIBERARCHY VARCHAR(100), ATTRIBUTE INT DEFAULT 0, DMCODELENGTH INT DEFAULT 0, DMGS INT DEFAULT 0);
CREATE TABLE IF NOT EXISTS s_DataTypes (dbcode VARCHAR(20) NOT NULL PRIMARY KEY, typedesc VARCHAR(100));
CREATE TABLE IF NOT EXISTS BAP_FieldGroup (ItemID INT NOT NULL, FieldID CHAR(36), FieldDesc VARCHAR(200), Tblcod VARCHAR(50), Fldcod VARCHAR(50), PRIMARY KEY (ItemID, FieldID));
-- node types a scheme resource (a saved query) is offered to (EditQueryInfo, SQueryTemplateBusinessAction)
CREATE TABLE IF NOT EXISTS S_SCHEME_RESOURCE_NODETYPE_R (rid CHAR(36) NOT NULL PRIMARY KEY, nodetypeid INT, resourceid CHAR(36), porder INT DEFAULT 0);

-- ---- reserve-cadre groups (NewOrgTreeActionHBGB, NewHBGroupTreeDAO): group units per node,
-- BTYPE '0' a root group, '1' a child group (ParentID), granted to roles through HBGBUNIT_role ----
CREATE TABLE IF NOT EXISTS HBGBUNIT (B00 CHAR(36) NOT NULL PRIMARY KEY, BName VARCHAR(200), BType VARCHAR(10), POrder INT DEFAULT 0,
  NodeID CHAR(36), ParentID CHAR(36));
CREATE TABLE IF NOT EXISTS HBGBUNIT_role (uid CHAR(36) NOT NULL, role_id CHAR(36) NOT NULL, PRIMARY KEY (uid, role_id));

DELIMITER //
-- 1 when the reserve-cadre group b00 has child groups, else 0 (the tree's haschild column).
CREATE OR REPLACE FUNCTION IsExistChildOfHBGBUNIT(b00 VARCHAR(36)) RETURNS INT
  RETURN IF(EXISTS (SELECT 1 FROM HBGBUNIT h WHERE h.ParentID = b00 AND h.B00 <> b00), 1, 0) //
-- The code value of the catalogue group a query template sits in (the "my templates" list shows it as typecod).
CREATE OR REPLACE FUNCTION GetBAP_QUERY_TEMPLATE_Type_Dygl(templateid VARCHAR(36)) RETURNS VARCHAR(200)
  RETURN (SELECT t.CodeValue FROM BAP_Query_Template_Group_R r INNER JOIN BAP_CT_QUERY_TEMPLATE_TYPE t ON t.CodeID = r.GroupID
          WHERE r.QueryTemplateID = templateid ORDER BY t.PIndex LIMIT 1) //
-- Age in whole years on today's date of a birth date (empty when unknown), as the statistics group ages.
CREATE OR REPLACE FUNCTION A01_A0107_Age(a0107 DATETIME) RETURNS VARCHAR(10)
  RETURN IFNULL(CAST(TIMESTAMPDIFF(YEAR, a0107, CURDATE()) AS CHAR), '') //
-- One line about a person for the photo lists: name, sex, birth date.
CREATE OR REPLACE FUNCTION GetPersonBaseInf(a00 VARCHAR(36)) RETURNS VARCHAR(1000)
  RETURN (SELECT CONCAT_WS(' ', A01.A0101, IF(A01.A0104 = '2', '女', IF(A01.A0104 = '1', '男', NULL)), DATE_FORMAT(A01.A0107, '%Y.%m'))
          FROM A01 WHERE A01.A00 = a00) //
DELIMITER ;

-- ---- units and their tree ----
CREATE TABLE IF NOT EXISTS B01 (B00 CHAR(36) NOT NULL PRIMARY KEY);
ALTER TABLE B01 ADD COLUMN IF NOT EXISTS B0101 VARCHAR(200), ADD COLUMN IF NOT EXISTS B0104 VARCHAR(200),
  ADD COLUMN IF NOT EXISTS B0144B VARCHAR(200), ADD COLUMN IF NOT EXISTS BJXB0199 VARCHAR(10), ADD COLUMN IF NOT EXISTS B01_Order INT DEFAULT 0;
CREATE TABLE IF NOT EXISTS B01_Node_R (B00 CHAR(36) NOT NULL, NodeID CHAR(36) NOT NULL, PK VARCHAR(10), PRIMARY KEY (B00, NodeID));
CREATE TABLE IF NOT EXISTS s_Constant (CName VARCHAR(100) NOT NULL PRIMARY KEY, CValue VARCHAR(1000));
-- unit details (DWInfoAction, DWPeiZhiAction): B04 address rows, B09 post quotas, BJJB60 guikou, code tables
ALTER TABLE B01 ADD COLUMN IF NOT EXISTS B0127 VARCHAR(50), ADD COLUMN IF NOT EXISTS B0131 VARCHAR(50),
  ADD COLUMN IF NOT EXISTS B0137 VARCHAR(1000), ADD COLUMN IF NOT EXISTS BJXB0114 VARCHAR(100), ADD COLUMN IF NOT EXISTS BJXB0115 VARCHAR(100);
CREATE TABLE IF NOT EXISTS B04 (RecordID CHAR(36) NOT NULL DEFAULT (UUID()) PRIMARY KEY, B00 CHAR(36), KEY (B00));
ALTER TABLE B04 ADD COLUMN IF NOT EXISTS B0401 VARCHAR(20), ADD COLUMN IF NOT EXISTS B0404 VARCHAR(200),
  ADD COLUMN IF NOT EXISTS B0407 VARCHAR(50), ADD COLUMN IF NOT EXISTS B0499 TINYINT(1) DEFAULT 1;
CREATE TABLE IF NOT EXISTS B09 (RecordID CHAR(36) NOT NULL DEFAULT (UUID()) PRIMARY KEY, B00 CHAR(36), B0901B VARCHAR(50),
  B0904 VARCHAR(50), B0907 VARCHAR(50), BJXB0904 VARCHAR(50), B0911 INT DEFAULT 0, B0914 INT DEFAULT 0, KEY (B00));
CREATE TABLE IF NOT EXISTS BJJB60 (RecordID CHAR(36) NOT NULL DEFAULT (UUID()) PRIMARY KEY, B00 CHAR(36), BJJB6001 VARCHAR(200),
  BJJB6004 VARCHAR(200), BJJB6007 VARCHAR(200), KEY (B00));
CREATE TABLE IF NOT EXISTS ZB03 (Dmcod VARCHAR(50) NOT NULL PRIMARY KEY, DmCpt VARCHAR(200));
CREATE TABLE IF NOT EXISTS ZB04 (DmCod VARCHAR(50) NOT NULL PRIMARY KEY, DmCpt VARCHAR(200));
CREATE TABLE IF NOT EXISTS ZB08 (DmCod VARCHAR(50) NOT NULL PRIMARY KEY, DmCpt VARCHAR(200));
CREATE TABLE IF NOT EXISTS ZB09 (DmCod VARCHAR(50) NOT NULL PRIMARY KEY, DmCpt VARCHAR(200));
CREATE TABLE IF NOT EXISTS ZB42 (Dmcod VARCHAR(50) NOT NULL PRIMARY KEY, DmCpt VARCHAR(200));
CREATE TABLE IF NOT EXISTS BJ001 (Dmcod VARCHAR(50) NOT NULL PRIMARY KEY, DmCpt VARCHAR(200));
-- posts held (A02: unit A0201B, post A0215B, in office A0255, A0219 duty text)
CREATE TABLE IF NOT EXISTS A02 (RecordID CHAR(36) NOT NULL DEFAULT (UUID()) PRIMARY KEY, A00 CHAR(36), KEY (A00));
ALTER TABLE A02 ADD COLUMN IF NOT EXISTS A0201B CHAR(36), ADD COLUMN IF NOT EXISTS A0215B VARCHAR(50),
  ADD COLUMN IF NOT EXISTS A0219 VARCHAR(200), ADD COLUMN IF NOT EXISTS A0255 VARCHAR(10), ADD COLUMN IF NOT EXISTS BJXA0201C VARCHAR(50);

DELIMITER //
-- The person's posts in office (A0255 not '0') as "unit post" text, separated by '；'; unit b00 limits
-- them to that unit when not empty.
CREATE OR REPLACE FUNCTION a02_a0201b_a0219(a00 VARCHAR(36), b00 VARCHAR(36)) RETURNS VARCHAR(2000)
  RETURN (SELECT GROUP_CONCAT(CONCAT_WS(' ', B01.B0101, IFNULL(A02.A0219, ZB08.DmCpt)) ORDER BY A02.RecordID SEPARATOR '；')
          FROM A02 LEFT JOIN B01 ON B01.B00 = A02.A0201B LEFT JOIN ZB08 ON ZB08.DmCod = A02.A0215B
          WHERE A02.A00 = a00 AND IFNULL(A02.A0255, '0') <> '0' AND (IFNULL(b00, '') = '' OR A02.A0201B = b00)) //
DELIMITER ;

-- ---- business-data review: a review (s_review) names a person-range template and its check
-- templates (s_Review_Template_R); each check template lists the persons whose data break a rule ----
CREATE TABLE IF NOT EXISTS s_review (Reviewid CHAR(36) NOT NULL PRIMARY KEY, NodeID CHAR(36), Name VARCHAR(200),
  TemplateId CHAR(36), Pindex INT DEFAULT 0, personCheck TINYINT DEFAULT 0);
CREATE TABLE IF NOT EXISTS s_Review_Template_R (RID CHAR(36) NOT NULL PRIMARY KEY, Reviewid CHAR(36), TemplateId CHAR(36),
  IsRemind TINYINT(1) DEFAULT 0, Porder INT DEFAULT 0, KEY (Reviewid));
CREATE TABLE IF NOT EXISTS s_Review_Result_Detail (rid CHAR(36) NOT NULL PRIMARY KEY, reviewid CHAR(36), nodeid CHAR(36),
  pkey CHAR(36), keyname VARCHAR(100), key_order VARCHAR(100), templateid CHAR(36), inputtemplateid CHAR(36),
  A02_A0215_All_MingCe VARCHAR(500), IsRemind INT DEFAULT 0, errdsc VARCHAR(1000), KEY (reviewid));
CREATE TABLE IF NOT EXISTS BAP_DATACHECK_REMIND (rid CHAR(36) NOT NULL DEFAULT (UUID()) PRIMARY KEY, a00 CHAR(36), templateid CHAR(36),
  ispass TINYINT(1) DEFAULT 0, suggestion VARCHAR(1000));
CREATE TABLE IF NOT EXISTS bap_datacheck_YWStat_R (ID CHAR(36) NOT NULL PRIMARY KEY, ReviewID CHAR(36), SaveTime VARCHAR(50));
CREATE TABLE IF NOT EXISTS bap_datacheck_YWStat (ID CHAR(36) NOT NULL PRIMARY KEY, R_reviewID CHAR(36), PersonNo INT, ErrNo INT,
  Dmcod VARCHAR(50), A00s LONGTEXT);
-- the input template that mends a check template's errors (codeid: the check template's group)
CREATE TABLE IF NOT EXISTS s_Input_Template_xh_R (RID CHAR(36) NOT NULL DEFAULT (UUID()) PRIMARY KEY, codeid CHAR(36),
  xhtemplateid CHAR(36), inputTemplateID CHAR(36), isremind TINYINT(1) DEFAULT 0);
CREATE TABLE IF NOT EXISTS s_Input_Template (
  InputTemplateID UUID NOT NULL PRIMARY KEY, TemplateName VARCHAR(200), TblCod VARCHAR(50), URL VARCHAR(300), TemplateGroup UUID,
  NodeID UUID, Porder INT NOT NULL DEFAULT 0, Description VARCHAR(500), ICON_PATH VARCHAR(300), PubStatus INT NOT NULL DEFAULT 1);
CREATE TABLE IF NOT EXISTS A02_Function (RecordID CHAR(36) NOT NULL DEFAULT (UUID()) PRIMARY KEY, A00 CHAR(36), A0201B CHAR(36));

DELIMITER //
-- Adds (option 'add') or rewrites (option 'edit') a review: its name and person-range template, and one
-- s_Review_Template_R row per check template in xhtemplateid (comma list, comma-ended), each marked
-- "remind" when remindinfo (same order) has '1' in its place. Return status (@__return): 0 saved, -1 when
-- another review of the node already has that name (nothing is saved).
CREATE OR REPLACE PROCEDURE procAddReview(IN reviewid VARCHAR(36), IN nodeid VARCHAR(36), IN name VARCHAR(200),
  IN templateid VARCHAR(36), IN xhtemplateid LONGTEXT, IN option VARCHAR(10), IN remindinfo LONGTEXT)
proc: BEGIN
  DECLARE i INT DEFAULT 1;
  DECLARE tid VARCHAR(36);
  SET @__return = 0;
  IF EXISTS (SELECT 1 FROM s_review r WHERE r.NodeID = nodeid AND r.Name = name AND r.Reviewid <> reviewid) THEN
    SET @__return = -1;
    LEAVE proc;
  END IF;
  IF option = 'add' THEN
    INSERT INTO s_review (Reviewid, NodeID, Name, TemplateId, Pindex, personCheck)
      VALUES (reviewid, nodeid, name, templateid, (SELECT IFNULL(MAX(r.Pindex), 0) + 1 FROM s_review r WHERE r.NodeID = nodeid), 0);
  ELSE
    UPDATE s_review SET Name = name, TemplateId = templateid WHERE s_review.Reviewid = reviewid;
    DELETE FROM s_Review_Template_R WHERE s_Review_Template_R.Reviewid = reviewid;
  END IF;
  WHILE SUBSTRING_INDEX(SUBSTRING_INDEX(xhtemplateid, ',', i), ',', -1) <> '' DO
    SET tid = SUBSTRING_INDEX(SUBSTRING_INDEX(xhtemplateid, ',', i), ',', -1);
    INSERT INTO s_Review_Template_R (RID, Reviewid, TemplateId, IsRemind, Porder)
      VALUES (UUID(), reviewid, tid, IF(SUBSTRING_INDEX(SUBSTRING_INDEX(remindinfo, ',', i), ',', -1) = '1', 1, 0), i);
    SET i = i + 1;
  END WHILE;
END //

-- Runs the check templates of a review over the persons the user may see (UserRight: a query of a00),
-- limited by the person-range join ryfanwei and the unit join Unitstr (both join clauses on A01, or
-- empty). One row per person and broken check template linked to an input template (s_Input_Template_xh_R,
-- the checks the template picker offers): the person (A00, 姓名, 单位名称, orderby),
-- epcount (how many rows that person has), the template (TemplateID, maintable, templatedesc, errdsc:
-- its description followed by a comma, as the caller cuts it at the last comma; empty when it has none),
-- isremind, the input template that mends it (inputtemplateid, name, url) and the suggestion recorded
-- for it. showType 'showremind' keeps only the "remind" templates. Jb01 and NodeID are not needed by the
-- checks themselves. The range, the rights query and the templates' join and where are T-SQL, so the
-- query is left in @__tsql for the SQL Server stand-in to run after the call (README); the review's
-- check templates wait for it in the session's table ywsh_check, numbered k.
CREATE OR REPLACE PROCEDURE proc_YWShenHe(IN ReviewID VARCHAR(36), IN UserRight LONGTEXT, IN ryfanwei LONGTEXT,
  IN Unitstr LONGTEXT, IN Jb01 VARCHAR(50), IN NodeID VARCHAR(36), IN showType VARCHAR(20))
BEGIN
  DECLARE done INT DEFAULT 0;
  DECLARE k INT;
  DECLARE mt, mf VARCHAR(100);
  DECLARE js, ws LONGTEXT;
  DECLARE q LONGTEXT DEFAULT 'select A01.A00 as A00, c.TemplateID as TemplateID, c.IsRemind as IsRemind from A01 inner join ywsh_check c on c.k = 0';
  DECLARE n INT DEFAULT 0;
  DECLARE cur CURSOR FOR SELECT c.k, t.MainTable, t.MainField, IFNULL(t.JoinSQL, ''), IFNULL(t.WhereSQL, '')
    FROM ywsh_check c INNER JOIN BAP_QUERY_TEMPLATE t ON t.TemplateID = c.TemplateID ORDER BY c.k;
  DECLARE CONTINUE HANDLER FOR NOT FOUND SET done = 1;
  CREATE OR REPLACE TEMPORARY TABLE ywsh_check (k INT NOT NULL AUTO_INCREMENT PRIMARY KEY, TemplateID CHAR(36), IsRemind INT);
  INSERT INTO ywsh_check (TemplateID, IsRemind) SELECT r.TemplateId, IFNULL(r.IsRemind, 0)
    FROM s_Review_Template_R r INNER JOIN BAP_QUERY_TEMPLATE t ON t.TemplateID = r.TemplateId
    WHERE r.Reviewid = ReviewID AND (showType <> 'showremind' OR r.IsRemind = 1) ORDER BY r.Porder;
  OPEN cur;
  check_loop: LOOP
    FETCH cur INTO k, mt, mf, js, ws;
    IF done THEN LEAVE check_loop; END IF;
    SET q = CONCAT(IF(n = 0, '', CONCAT(q, ' union all ')),
      'select distinct A01.A00 as A00, c.TemplateID as TemplateID, c.IsRemind as IsRemind from A01 ', IFNULL(ryfanwei, ''), ' ', IFNULL(Unitstr, ''),
      ' inner join (', IF(IFNULL(UserRight, '') = '', 'select A00 from A01', UserRight), ') ur on ur.a00 = A01.A00',
      ' inner join (select distinct ', mt, '.', mf, ' as chk from ', mt, ' ', js, IF(TRIM(ws) = '', '', IF(LOWER(LEFT(TRIM(ws), 5)) = 'where', CONCAT(' ', ws), CONCAT(' where (', ws, ')'))),
      ') e on e.chk = A01.A00 inner join ywsh_check c on c.k = ', k);
    SET n = n + 1;
  END LOOP;
  CLOSE cur;
  SET @__tsql = CONCAT('select e.A00, A01.A0101 as [姓名], (select top 1 B01.B0101 from A02_Function f inner join B01 on B01.B00 = f.A0201B where f.A00 = e.A00) as [单位名称], ',
    'A01.A0101 as orderby, '''' as dmcpt, count(*) over (partition by e.A00) as epcount, e.TemplateID, t.MainTable as maintable, t.TemplateName as templatedesc, ',
    'case when isnull(t.Template_Desc, '''') = '''' then '''' else t.Template_Desc + '','' end as errdsc, ',
    'case when e.IsRemind = 1 then ''true'' else ''false'' end as isremind, isnull(xr.inputTemplateID, '''') as inputtemplateid, ',
    'isnull(it.TemplateName, '''') as name, isnull(it.URL, '''') as url, isnull(dc.suggestion, '''') as suggestion ',
    'from (', q, ') e inner join A01 on A01.A00 = e.A00 inner join BAP_QUERY_TEMPLATE t on t.TemplateID = e.TemplateID ',
    'inner join s_Input_Template_xh_R xr on xr.xhtemplateid = e.TemplateID left join s_Input_Template it on it.InputTemplateID = xr.inputTemplateID ',
    'left join BAP_DATACHECK_REMIND dc on dc.a00 = e.A00 and dc.templateid = e.TemplateID ',
    'order by A01.A0101, e.A00, inputtemplateid');
END //
DELIMITER ;
-- result-page menus: resources offered at a scheme point, ordered per node
CREATE TABLE IF NOT EXISTS S_SCHEME_NODE_R (ID UUID NOT NULL DEFAULT UUID() PRIMARY KEY, NodeID UUID, Point_Resource UUID);
ALTER TABLE S_SCHEME_NODE_R ADD COLUMN IF NOT EXISTS POINT_RESOURCENAME VARCHAR(200), ADD COLUMN IF NOT EXISTS PORDER INT DEFAULT 0;

-- ---- 009 DQuery: optional check points of a stat template (StatQueryResultAction1 runs sqlStr) ----
CREATE TABLE IF NOT EXISTS Stat_RptOptionalCheck (Id CHAR(36) NOT NULL, Tid CHAR(36) NOT NULL, Name VARCHAR(200), sqlStr LONGTEXT, PRIMARY KEY (Id, Tid));

-- Super query saved as a template (066 SQueryTemplateBusinessAction type=Add): the template row (its select,
-- where and join, main table and field, the field list XML in Sql_Desc, marked advanced), its display
-- template as default relation, its place under the template type, and the saving user's right on it. Return status (@__return): 0 saved,
-- -100 when the TemplateID is already there.
DELIMITER //
CREATE OR REPLACE PROCEDURE procSaveSuperQueryTemplate(IN TempType VARCHAR(36), IN `Group` VARCHAR(50), IN TempName VARCHAR(200),
  IN TempDesc VARCHAR(1000), IN DisTempID VARCHAR(38), IN SqlWhere LONGTEXT, IN `Sql` LONGTEXT, IN SqlJoin LONGTEXT,
  IN MainTable VARCHAR(100), IN MainField VARCHAR(100), IN TempID VARCHAR(36), IN RelationID VARCHAR(36), IN FieldXml LONGTEXT,
  IN UserID VARCHAR(36), IN NodeID VARCHAR(36))
BEGIN
  IF EXISTS (SELECT 1 FROM BAP_QUERY_TEMPLATE t WHERE t.TemplateID = TempID) THEN
    SET @__return = -100;
  ELSE
    INSERT INTO BAP_QUERY_TEMPLATE (TemplateID, TemplateName, MainTable, MainField, WhereSQL, JoinSQL, Template_Desc, TemplateSQL,
        TypeID, GroupId, IsAdvanced, PIndex, CUser, CDate, NodeID, Sql_Desc)
      VALUES (TempID, TempName, MainTable, MainField, SqlWhere, SqlJoin, TempDesc, `Sql`, NULLIF(TempType, ''), `Group`, 1,
        (SELECT IFNULL(MAX(p.PIndex), 0) + 1 FROM BAP_QUERY_TEMPLATE p), UserID, NOW(), NULLIF(NodeID, ''), FieldXml);
    IF IFNULL(DisTempID, '') <> '' THEN
      INSERT INTO BAP_QUERY_TEMPLATE_RELATION (RelationID, TemplateID, DisplayTemplateID, IsDefault, PIndex)
        VALUES (RelationID, TempID, TRIM(BOTH '{}' FROM DisTempID), 1, 1);
    END IF;
    IF IFNULL(TempType, '') <> '' THEN
      INSERT INTO bap_query_template_group_r (QueryTemplateID, GroupID) VALUES (TempID, TempType);
    END IF;
    INSERT INTO BAP_User_Query_Template_R (Rid, UserID, QueryTemplateID, RightValue) VALUES (UUID(), UserID, TempID, 1);
    SET @__return = 0;
  END IF;
END //
DELIMITER ;

-- The party system's copy of a query template's display-template relations (066 SQueryTemplateBusinessAction
-- keeps it in step when a super query is saved in system 2000/7000, so the default display template is
-- the same there): zennorel_SetBAP_QUERY_TEMPLATE_RELATION_Dygl replaces the template's rows in the copy
-- with its rows of BAP_QUERY_TEMPLATE_RELATION.
CREATE TABLE IF NOT EXISTS BAP_QUERY_TEMPLATE_RELATION_DYGL (RelationID CHAR(36) NOT NULL PRIMARY KEY, TemplateID CHAR(36),
  DisplayTemplateID CHAR(36), IsDefault TINYINT(1) DEFAULT 0, PIndex INT DEFAULT 0, KEY (TemplateID));
DELIMITER //
CREATE OR REPLACE PROCEDURE zennorel_SetBAP_QUERY_TEMPLATE_RELATION_Dygl(IN Templateid VARCHAR(36))
BEGIN
  DELETE FROM BAP_QUERY_TEMPLATE_RELATION_DYGL WHERE BAP_QUERY_TEMPLATE_RELATION_DYGL.TemplateID = Templateid;
  INSERT INTO BAP_QUERY_TEMPLATE_RELATION_DYGL (RelationID, TemplateID, DisplayTemplateID, IsDefault, PIndex)
    SELECT r.RelationID, r.TemplateID, r.DisplayTemplateID, r.IsDefault, r.PIndex FROM BAP_QUERY_TEMPLATE_RELATION r
    WHERE r.TemplateID = Templateid;
END //
DELIMITER ;
