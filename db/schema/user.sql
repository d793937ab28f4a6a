-- Users, login and rights (025 SolraDex.User.Web, 040 SolraDex.User.Data, 028 SolraDex.SystemRight):
-- the tables, functions and procedures their code reads beyond core.sql, columns as the code
-- names them. uniqueidentifier columns are UUID, bit columns TINYINT(1), as in core.sql. Tables
-- another module also creates are created only if missing and then get the columns read here.

-- ---- departments, portal pages ----
CREATE TABLE IF NOT EXISTS BAP_GROUPS (
  GroupID UUID NOT NULL PRIMARY KEY, NodeID UUID, GroupName VARCHAR(100), Description VARCHAR(500),
  ParentID UUID, LocationID UUID, sequence INT NOT NULL DEFAULT 0, KEY (NodeID));
-- Description holds the page's URL (BAP_USERDAO.GetUserUrl reads it for BAP_USER.Url = PageID).
CREATE TABLE IF NOT EXISTS S_Portal_Page_Define (
  PageID UUID NOT NULL PRIMARY KEY, PageName VARCHAR(100), Description VARCHAR(500), Porder INT NOT NULL DEFAULT 0);

-- ---- systems, function groups and functions, and the rights on them ----
CREATE TABLE IF NOT EXISTS JB_SystemID (SystemID INT NOT NULL PRIMARY KEY, SystemName VARCHAR(100));
ALTER TABLE JB_SystemID ADD COLUMN IF NOT EXISTS Porder INT NOT NULL DEFAULT 0;
CREATE TABLE IF NOT EXISTS jb_purviewid (PurviewID INT NOT NULL PRIMARY KEY, PurviewName VARCHAR(100), URL VARCHAR(300));
CREATE TABLE IF NOT EXISTS JB_SystemID_Purview_Role (SystemID INT NOT NULL, PurviewID INT NOT NULL, Flag INT NOT NULL DEFAULT 1, Porder INT NOT NULL DEFAULT 0, PRIMARY KEY (SystemID, PurviewID));
CREATE TABLE IF NOT EXISTS JB_SystemID_Purview_User LIKE JB_SystemID_Purview_Role;
-- functions, function groups, their rights and the scheme tables: db/schema/sysmanage.sql (loaded before this file)

-- ---- query, display and input templates, query functions, fields, reports ----
CREATE TABLE IF NOT EXISTS BAP_CT_QUERY_TEMPLATE_TYPE (CodeID CHAR(36) NOT NULL PRIMARY KEY);
ALTER TABLE BAP_CT_QUERY_TEMPLATE_TYPE ADD COLUMN IF NOT EXISTS CodeName VARCHAR(200), ADD COLUMN IF NOT EXISTS ParentID CHAR(36),
  ADD COLUMN IF NOT EXISTS PIndex INT DEFAULT 0, ADD COLUMN IF NOT EXISTS SystemID INT;
CREATE TABLE IF NOT EXISTS BAP_QUERY_TEMPLATE (TemplateID CHAR(36) NOT NULL PRIMARY KEY);
ALTER TABLE BAP_QUERY_TEMPLATE ADD COLUMN IF NOT EXISTS TemplateName VARCHAR(200), ADD COLUMN IF NOT EXISTS PIndex INT DEFAULT 0,
  ADD COLUMN IF NOT EXISTS NodeID CHAR(36);
CREATE TABLE IF NOT EXISTS BAP_Query_Template_Group_R (QueryTemplateID CHAR(36), GroupID VARCHAR(50));
CREATE TABLE IF NOT EXISTS BAP_Role_Query_Template_R (Rid UUID NOT NULL PRIMARY KEY, RoleID UUID, QueryTemplateID CHAR(36), RightValue INT NOT NULL DEFAULT 0);
CREATE TABLE IF NOT EXISTS BAP_User_Query_Template_R (Rid UUID NOT NULL PRIMARY KEY, UserID UUID, QueryTemplateID CHAR(36), RightValue INT NOT NULL DEFAULT 0);
CREATE TABLE IF NOT EXISTS BAP_QUERY_DISPLAY_TEMPLATE (DisplayTemplateID CHAR(36) NOT NULL PRIMARY KEY);
ALTER TABLE BAP_QUERY_DISPLAY_TEMPLATE ADD COLUMN IF NOT EXISTS DisplayTemplateName VARCHAR(200), ADD COLUMN IF NOT EXISTS PIndex INT DEFAULT 0,
  ADD COLUMN IF NOT EXISTS NodeID CHAR(36), ADD COLUMN IF NOT EXISTS Porder INT DEFAULT 0;
CREATE TABLE IF NOT EXISTS BAP_Query_Display_Template_Group_R (DisplayTemplateID CHAR(36), GroupID VARCHAR(50));
CREATE TABLE IF NOT EXISTS BAP_Role_Query_Display_Template_R (Rid UUID NOT NULL PRIMARY KEY, RoleID UUID, UserID UUID, DisplayTemplateID CHAR(36), RightValue INT NOT NULL DEFAULT 0);
CREATE TABLE IF NOT EXISTS BAP_User_Query_Display_Template_R (Rid UUID NOT NULL PRIMARY KEY, UserID UUID, DisplayTemplateID CHAR(36), RightValue INT NOT NULL DEFAULT 0);
CREATE TABLE IF NOT EXISTS s_Input_Template (
  InputTemplateID UUID NOT NULL PRIMARY KEY, TemplateName VARCHAR(200), TblCod VARCHAR(50), URL VARCHAR(300), TemplateGroup UUID,
  NodeID UUID, Porder INT NOT NULL DEFAULT 0, Description VARCHAR(500), ICON_PATH VARCHAR(300), PubStatus INT NOT NULL DEFAULT 1);
CREATE TABLE IF NOT EXISTS s_Input_Template_Group (
  GroupID UUID NOT NULL PRIMARY KEY, GroupName VARCHAR(100), ParentID UUID, SystemID INT, NodeID UUID,
  Porder INT NOT NULL DEFAULT 0, Description VARCHAR(500), PubStatus INT NOT NULL DEFAULT 1);
CREATE TABLE IF NOT EXISTS s_Input_Template_Group_R (RID UUID NOT NULL DEFAULT UUID() PRIMARY KEY, GroupID UUID, InputTemplateID UUID);
CREATE TABLE IF NOT EXISTS BAP_Role_Input_Template_R (Rid UUID NOT NULL PRIMARY KEY, RoleID UUID, InputTemplateID UUID, RightValue INT NOT NULL DEFAULT 0);
CREATE TABLE IF NOT EXISTS BAP_User_Input_Template_R (Rid UUID NOT NULL PRIMARY KEY, UserID UUID, InputTemplateID UUID, RightValue INT NOT NULL DEFAULT 0);
CREATE TABLE IF NOT EXISTS s_Qry_Function (
  FntID UUID NOT NULL PRIMARY KEY, FntName VARCHAR(100), FntDesc VARCHAR(500), TblCod VARCHAR(50), FntPmt VARCHAR(500),
  FntMode VARCHAR(50), TypeValue VARCHAR(50), FldTyp VARCHAR(10), DmGrp VARCHAR(50), NodeID UUID, LimitCdt VARCHAR(500),
  Fnt99 TINYINT UNSIGNED DEFAULT 0, QryEnable TINYINT UNSIGNED DEFAULT 1, DisplayEnable TINYINT UNSIGNED DEFAULT 1,
  RCTJEnable TINYINT UNSIGNED DEFAULT 0);
CREATE TABLE IF NOT EXISTS s_Qry_Function_SystemID_R (FntID UUID NOT NULL, SystemID INT NOT NULL, PRIMARY KEY (FntID, SystemID));
CREATE TABLE IF NOT EXISTS BAP_Role_Qry_Function_R (Rid UUID NOT NULL PRIMARY KEY, RoleID UUID, FntID UUID, RightValue INT NOT NULL DEFAULT 0);
CREATE TABLE IF NOT EXISTS BAP_User_Qry_Function_R (Rid UUID NOT NULL PRIMARY KEY, UserID UUID, FntID UUID, RightValue INT NOT NULL DEFAULT 0);
CREATE TABLE IF NOT EXISTS s_GroupDefine (GrpCod VARCHAR(10) NOT NULL PRIMARY KEY, GroupDsc VARCHAR(100), TableCod VARCHAR(50),
  FieldCod VARCHAR(50), GroupProp TINYINT UNSIGNED DEFAULT 0, IsCanDel INT DEFAULT 0, Systemid VARCHAR(50));
CREATE TABLE IF NOT EXISTS S_FieldDefine_SysID (S_FieldDefineID CHAR(36) NOT NULL, SystemID INT NOT NULL, PRIMARY KEY (S_FieldDefineID, SystemID));
ALTER TABLE S_FieldDefine_SysID ADD COLUMN IF NOT EXISTS ID CHAR(36), ADD COLUMN IF NOT EXISTS IsDisplayField INT DEFAULT 0,
  ADD COLUMN IF NOT EXISTS IsQryField INT DEFAULT 0, ADD COLUMN IF NOT EXISTS IsRCTJ INT DEFAULT 0,
  ADD COLUMN IF NOT EXISTS IsBatchEdit INT DEFAULT 0, ADD COLUMN IF NOT EXISTS IsBatchAdd INT DEFAULT 0;
CREATE TABLE IF NOT EXISTS Bap_Role_FieldsDefine_R (Rid UUID NOT NULL DEFAULT UUID() PRIMARY KEY, RoleID UUID, FieldID CHAR(36), RightValue INT NOT NULL DEFAULT 0);
CREATE TABLE IF NOT EXISTS Bap_User_FieldsDefine_R (Rid UUID NOT NULL DEFAULT UUID() PRIMARY KEY, UserID UUID, FieldID CHAR(36), RightValue INT NOT NULL DEFAULT 0);
CREATE TABLE IF NOT EXISTS S_SCHEME_RESOURCE_Cognos (CognosID UUID NOT NULL PRIMARY KEY, URLName VARCHAR(200), URLDesc VARCHAR(500), URL VARCHAR(500), Pindex INT NOT NULL DEFAULT 0);
CREATE TABLE IF NOT EXISTS s_Cognos_Group (GroupId UUID NOT NULL PRIMARY KEY, GroupName VARCHAR(100), Description VARCHAR(500), ParentID UUID,
  Porder INT NOT NULL DEFAULT 0, PubStaus INT NOT NULL DEFAULT 1, SystemId INT);
CREATE TABLE IF NOT EXISTS s_Cognos_Group_R (Rid UUID NOT NULL DEFAULT UUID() PRIMARY KEY, CognosID UUID, GroupId UUID);
CREATE TABLE IF NOT EXISTS BAP_Role_Cognos_R (Rid UUID NOT NULL PRIMARY KEY, RoleID UUID, CognosID UUID, RightValue INT NOT NULL DEFAULT 0);
CREATE TABLE IF NOT EXISTS BAP_User_Cognos_R (Rid UUID NOT NULL PRIMARY KEY, UserID UUID, CognosID UUID, RightValue INT NOT NULL DEFAULT 0);

-- ---- cadre archive scopes (JB01 offices, JB03 archive kinds) and org-node scopes ----
CREATE TABLE IF NOT EXISTS Bap_Role_JB01_R (Rid UUID NOT NULL PRIMARY KEY, RoleID UUID, NodeID UUID, Dmcod VARCHAR(50));
CREATE TABLE IF NOT EXISTS Bap_User_JB01_R (Rid UUID NOT NULL DEFAULT UUID() PRIMARY KEY, UserID UUID, NodeID UUID, Dmcod VARCHAR(50), RightValue INT NOT NULL DEFAULT 1);
CREATE TABLE IF NOT EXISTS Bap_Role_JB03_R LIKE Bap_Role_JB01_R;
CREATE TABLE IF NOT EXISTS Bap_User_JB03_R LIKE Bap_User_JB01_R;
CREATE TABLE IF NOT EXISTS Z_Node_ZENVEREX_R (NodeID CHAR(36) NOT NULL PRIMARY KEY);
ALTER TABLE Z_Node_ZENVEREX_R ADD COLUMN IF NOT EXISTS ParentID CHAR(36), ADD COLUMN IF NOT EXISTS Name VARCHAR(200),
  ADD COLUMN IF NOT EXISTS FullName VARCHAR(200), ADD COLUMN IF NOT EXISTS NodeType TINYINT UNSIGNED DEFAULT 0;
CREATE TABLE IF NOT EXISTS Z_Node_ZENVEREX_Group (GroupID UUID NOT NULL PRIMARY KEY, GroupName VARCHAR(100), PIndex INT NOT NULL DEFAULT 0);
CREATE TABLE IF NOT EXISTS Z_Node_ZENVEREX_Group_R (GroupID UUID NOT NULL, NodeID CHAR(36) NOT NULL, NodeName VARCHAR(200), Porder INT NOT NULL DEFAULT 0, PRIMARY KEY (GroupID, NodeID));
CREATE TABLE IF NOT EXISTS Bap_Role_Node_R (Rid UUID NOT NULL PRIMARY KEY, RoleID UUID, NodeID CHAR(36), RightValue INT NOT NULL DEFAULT 1);

-- ---- 归口 (BJ108) and unit scopes ----
CREATE TABLE IF NOT EXISTS BJ108 (
  Dmcod VARCHAR(50) NOT NULL PRIMARY KEY, ID UUID, NodeID UUID, DmGrp VARCHAR(50), DmCpt VARCHAR(200), DmLevCod VARCHAR(50),
  DmAbr1 VARCHAR(200), DmAbr2 VARCHAR(200), InpAbr VARCHAR(200), DmHnd VARCHAR(200), InpFrq INT NOT NULL DEFAULT 0,
  YesPrv INT NOT NULL DEFAULT 0, DmOrder INT NOT NULL DEFAULT 0, Attribute INT NOT NULL DEFAULT 0, IsCanUse TINYINT(1) NOT NULL DEFAULT 1);
CREATE TABLE IF NOT EXISTS B01 (B00 CHAR(36) NOT NULL PRIMARY KEY);
ALTER TABLE B01 ADD COLUMN IF NOT EXISTS B0101 VARCHAR(200), ADD COLUMN IF NOT EXISTS BJXB0101 VARCHAR(100),
  ADD COLUMN IF NOT EXISTS InpFrq INT DEFAULT 0;
CREATE TABLE IF NOT EXISTS ZB02 (DmCod CHAR(36) NOT NULL PRIMARY KEY, DmLevCod VARCHAR(100), DmCpt VARCHAR(200), DmHnd VARCHAR(200), InpFrq INT NOT NULL DEFAULT 0);
CREATE TABLE IF NOT EXISTS ZB02_Hiber (DmCod CHAR(36) NOT NULL, DmParentCod CHAR(36) NOT NULL, DmParentLev INT NOT NULL DEFAULT 1, PRIMARY KEY (DmCod, DmParentCod));
CREATE TABLE IF NOT EXISTS s_SystemID_B01_R (B00 CHAR(36) NOT NULL, NodeID UUID NOT NULL, SystemID VARCHAR(50) NOT NULL, PRIMARY KEY (B00, NodeID, SystemID));
CREATE TABLE IF NOT EXISTS Bap_Role_B01_R (Rid UUID NOT NULL PRIMARY KEY, RoleID UUID, B00 CHAR(36), RightValue INT NOT NULL DEFAULT 0);
CREATE TABLE IF NOT EXISTS Bap_User_B01_R (Rid UUID NOT NULL PRIMARY KEY, UserID UUID, B00 CHAR(36), RightValue INT NOT NULL DEFAULT 0);

-- ---- node settings read by the rights facade (028) ----
CREATE TABLE IF NOT EXISTS S_NODE_CONSTANT (ID UUID NOT NULL PRIMARY KEY, PNAME VARCHAR(200));
CREATE TABLE IF NOT EXISTS S_NODE_CONSTANT_R (ID UUID NOT NULL DEFAULT UUID() PRIMARY KEY, NODEID UUID, NODECONSTANTID UUID,
  CNAME VARCHAR(100), CVALUE VARCHAR(1000), PORDER INT NOT NULL DEFAULT 0);

DELIMITER //
-- names of the roles a user holds, comma-separated (user lists show it as RoleInfo)
CREATE OR REPLACE FUNCTION GetRoleInfoOfUser(uid VARCHAR(40)) RETURNS VARCHAR(2000) READS SQL DATA
  RETURN (SELECT GROUP_CONCAT(r.NAME ORDER BY r.NAME SEPARATOR ',') FROM BAP_USER_ROLE ur JOIN BAP_ROLE r ON r.ROLE_ID = ur.Role_ID
          WHERE ur.User_ID = uid)//
-- depth of a department in its tree, 1 for a root (ParentID empty, null or unknown)
CREATE OR REPLACE FUNCTION GetBAP_Group_Level(gid VARCHAR(40)) RETURNS INT READS SQL DATA
BEGIN
  DECLARE lvl INT DEFAULT 1;
  DECLARE p UUID;
  SELECT ParentID INTO p FROM BAP_GROUPS WHERE GroupID = gid;
  WHILE p IS NOT NULL AND p <> '00000000-0000-0000-0000-000000000000' AND lvl < 50 DO
    SET lvl = lvl + 1, gid = p, p = NULL;
    SELECT ParentID INTO p FROM BAP_GROUPS WHERE GroupID = gid;
  END WHILE;
  RETURN lvl;
END//
-- 1 when a group has child groups / members, else 0 (the editors' trees open on it)
CREATE OR REPLACE FUNCTION IsExistChildrenOfFunGroup(g VARCHAR(40)) RETURNS INT READS SQL DATA
  RETURN EXISTS (SELECT 1 FROM s_Function_Group WHERE ParentID = g AND GroupId <> g)//
CREATE OR REPLACE FUNCTION IsExistFunctionOfFunGroup(g VARCHAR(40)) RETURNS INT READS SQL DATA
  RETURN EXISTS (SELECT 1 FROM s_Function_Group_R WHERE GroupId = g)//
CREATE OR REPLACE FUNCTION IsExistChildrenOfInput_TmpGroup(g VARCHAR(40)) RETURNS INT READS SQL DATA
  RETURN EXISTS (SELECT 1 FROM s_Input_Template_Group WHERE ParentID = g AND GroupID <> g)//
CREATE OR REPLACE FUNCTION IsExistTemplateOfInput_TmpGroup(g VARCHAR(40)) RETURNS INT READS SQL DATA
  RETURN EXISTS (SELECT 1 FROM s_Input_Template_Group_R WHERE GroupID = g)//
CREATE OR REPLACE FUNCTION IsExistChildrenOfQuery_TmpGroup(c VARCHAR(40)) RETURNS INT READS SQL DATA
  RETURN EXISTS (SELECT 1 FROM BAP_CT_QUERY_TEMPLATE_TYPE WHERE ParentID = c AND CodeID <> c)//
CREATE OR REPLACE FUNCTION IsExistTemplateOfQuery_TmpGroup(c VARCHAR(40)) RETURNS INT READS SQL DATA
  RETURN EXISTS (SELECT 1 FROM BAP_Query_Template_Group_R WHERE GroupID = c)//
CREATE OR REPLACE FUNCTION IsExistChildrenOfDisplayTemplate(c VARCHAR(40)) RETURNS INT READS SQL DATA
  RETURN EXISTS (SELECT 1 FROM BAP_CT_QUERY_TEMPLATE_TYPE WHERE ParentID = c AND CodeID <> c)//
CREATE OR REPLACE FUNCTION IsExistTemplateOfDisplayTemplate(c VARCHAR(40)) RETURNS INT READS SQL DATA
  RETURN EXISTS (SELECT 1 FROM BAP_Query_Display_Template_Group_R WHERE GroupID = c)//
CREATE OR REPLACE FUNCTION IsExistChildrenOfCognosGroup(g VARCHAR(40)) RETURNS INT READS SQL DATA
  RETURN EXISTS (SELECT 1 FROM s_Cognos_Group WHERE ParentID = g AND GroupId <> g)//
CREATE OR REPLACE FUNCTION IsExistCognos_Group(g VARCHAR(40)) RETURNS INT READS SQL DATA
  RETURN EXISTS (SELECT 1 FROM s_Cognos_Group_R WHERE GroupId = g)//

-- a new role (BAP_ROLEDAO.Save): one unset row per function, so its function editor lists them all
CREATE OR REPLACE PROCEDURE s_IniRoleInfo(IN RoleID VARCHAR(40))
  INSERT INTO BAP_Role_Function_R (Rid, RoleID, FunctionID, RightValue)
  SELECT UUID(), RoleID, f.FunctionId, 0 FROM s_Function f
  WHERE NOT EXISTS (SELECT 1 FROM BAP_Role_Function_R r WHERE r.RoleID = RoleID AND r.FunctionID = f.FunctionId)//
-- copy a role's rights (CopyRoleFunction: NewRoleID gets what RoleID has)
CREATE OR REPLACE PROCEDURE s_CopyRoleInfo(IN NewRoleID VARCHAR(40), IN RoleID VARCHAR(40))
BEGIN
  DELETE FROM BAP_Role_Function_R WHERE BAP_Role_Function_R.RoleID = NewRoleID;
  INSERT INTO BAP_Role_Function_R SELECT UUID(), NewRoleID, FunctionID, RightValue FROM BAP_Role_Function_R WHERE BAP_Role_Function_R.RoleID = RoleID;
  DELETE FROM BAP_Role_Input_Template_R WHERE BAP_Role_Input_Template_R.RoleID = NewRoleID;
  INSERT INTO BAP_Role_Input_Template_R SELECT UUID(), NewRoleID, InputTemplateID, RightValue FROM BAP_Role_Input_Template_R WHERE BAP_Role_Input_Template_R.RoleID = RoleID;
  DELETE FROM BAP_Role_Query_Template_R WHERE BAP_Role_Query_Template_R.RoleID = NewRoleID;
  INSERT INTO BAP_Role_Query_Template_R SELECT UUID(), NewRoleID, QueryTemplateID, RightValue FROM BAP_Role_Query_Template_R WHERE BAP_Role_Query_Template_R.RoleID = RoleID;
  DELETE FROM BAP_Role_Qry_Function_R WHERE BAP_Role_Qry_Function_R.RoleID = NewRoleID;
  INSERT INTO BAP_Role_Qry_Function_R SELECT UUID(), NewRoleID, FntID, RightValue FROM BAP_Role_Qry_Function_R WHERE BAP_Role_Qry_Function_R.RoleID = RoleID;
  DELETE FROM Bap_Role_B01_R WHERE Bap_Role_B01_R.RoleID = NewRoleID;
  INSERT INTO Bap_Role_B01_R SELECT UUID(), NewRoleID, B00, RightValue FROM Bap_Role_B01_R WHERE Bap_Role_B01_R.RoleID = RoleID;
END//
-- org nodes (Z_NodeTreeSSODAO_EXT, local mode). S_SaveNodeInfo stores a node (sign 1 new, 0 existing)
-- with FullName = parent's FullName.Name, and its administrator as a BAP_USER of the node, then
-- returns the node's row; the DAO counts the rows.
CREATE OR REPLACE PROCEDURE S_SaveNodeInfo(IN pNodeID VARCHAR(40), IN pParentID VARCHAR(40), IN pName VARCHAR(100),
  IN pPassword VARCHAR(100), IN pIsReg VARCHAR(5), IN pLogonName VARCHAR(50), IN pAdminName VARCHAR(50),
  IN pContactPhone VARCHAR(50), IN pDescription VARCHAR(500), IN pPhysicalNodeID VARCHAR(40), IN pComputerID VARCHAR(500),
  IN pNodeType VARCHAR(5), IN pIsGBNode VARCHAR(5), IN pIsDYNode VARCHAR(5), IN pSign VARCHAR(5))
BEGIN
  DECLARE full VARCHAR(200);
  DECLARE uid UUID;
  SELECT IF(FullName IS NULL OR FullName = '', pName, CONCAT(FullName, '.', pName)) INTO full FROM Z_NodeTree WHERE NodeID = pParentID;
  SET full = IFNULL(full, pName);
  IF pSign = '1' OR NOT EXISTS (SELECT 1 FROM Z_NodeTree WHERE NodeID = pNodeID) THEN
    INSERT INTO Z_NodeTree (NodeID, ParentID, FullName, Name, Password, IsRegisted, AdminName, ContactPhone, Description,
      PhysicalNodeID, ComputerID, NodeType, IsGBNode, IsDYNode, islocal)
    VALUES (pNodeID, pParentID, full, pName, pPassword, pIsReg = '1', pAdminName, pContactPhone, pDescription,
      pPhysicalNodeID, pComputerID, pNodeType, pIsGBNode = 'True', pIsDYNode = 'True', 1);
  ELSE
    UPDATE Z_NodeTree SET ParentID = pParentID, FullName = full, Name = pName, Password = pPassword, IsRegisted = (pIsReg = '1'),
      AdminName = pAdminName, ContactPhone = pContactPhone, Description = pDescription, ComputerID = pComputerID,
      NodeType = pNodeType, IsGBNode = (pIsGBNode = 'True'), IsDYNode = (pIsDYNode = 'True') WHERE NodeID = pNodeID;
  END IF;
  SELECT User_ID INTO uid FROM Z_NodeTree WHERE NodeID = pNodeID;
  IF uid IS NOT NULL AND EXISTS (SELECT 1 FROM BAP_USER WHERE User_ID = uid) THEN
    UPDATE BAP_USER SET LOGON_NAME = pLogonName, PASSWORD = pPassword, NAME = pAdminName, TelePhone = pContactPhone WHERE User_ID = uid;
  ELSEIF pLogonName <> '' THEN
    SET uid = UUID();
    INSERT INTO BAP_USER (User_ID, NodeID, GroupID, NAME, Url, PASSWORD, LOGON_NAME, UserKey, TelePhone, RelationPerson, Sex,
      IsCanDel, LocationID, PasswordUpdateTime, department)
    VALUES (uid, pNodeID, '00000000-0000-0000-0000-000000000000', pAdminName, '', pPassword, pLogonName, '', pContactPhone, pAdminName,
      '男', 1, '00000000-0000-0000-0000-000000000000', NOW(3), '');
    UPDATE Z_NodeTree SET User_ID = uid WHERE NodeID = pNodeID;
  END IF;
  SELECT NodeID FROM Z_NodeTree WHERE NodeID = pNodeID;
END//
-- why a node may not be deleted ('' when it may): it still has child nodes
CREATE OR REPLACE PROCEDURE bdrj_CheckBeforeDeleteNode(IN strNodeID VARCHAR(40), OUT outcheckInfo VARCHAR(4000))
BEGIN
  SELECT IFNULL(CONCAT((SELECT Name FROM Z_NodeTree WHERE NodeID = strNodeID), '下还有下级节点，不能删除'), '') INTO outcheckInfo
  FROM DUAL WHERE EXISTS (SELECT 1 FROM Z_NodeTree WHERE ParentID = strNodeID AND NodeID <> strNodeID);
  SET outcheckInfo = IFNULL(outcheckInfo, '');
END//
-- delete a node with its users, roles and departments
CREATE OR REPLACE PROCEDURE bdrj_DeleteNode(IN pNodeID VARCHAR(40))
BEGIN
  DELETE FROM BAP_USER_ROLE WHERE User_ID IN (SELECT User_ID FROM BAP_USER WHERE NodeID = pNodeID)
    OR Role_ID IN (SELECT ROLE_ID FROM BAP_ROLE WHERE NodeID = pNodeID);
  DELETE FROM BAP_Role_Function_R WHERE RoleID IN (SELECT ROLE_ID FROM BAP_ROLE WHERE NodeID = pNodeID);
  DELETE FROM BAP_User_Function_R WHERE UserID IN (SELECT User_ID FROM BAP_USER WHERE NodeID = pNodeID);
  DELETE FROM BAP_USER WHERE NodeID = pNodeID;
  DELETE FROM BAP_ROLE WHERE NodeID = pNodeID;
  DELETE FROM BAP_GROUPS WHERE NodeID = pNodeID;
  DELETE FROM Z_NodeTree WHERE NodeID = pNodeID;
END//
-- default logon name proposed for a new node's administrator
CREATE OR REPLACE FUNCTION s_GetZenverexName() RETURNS VARCHAR(50) READS SQL DATA
  RETURN CONCAT('admin', (SELECT COUNT(*) + 1 FROM Z_NodeTree))//
DELIMITER ;
