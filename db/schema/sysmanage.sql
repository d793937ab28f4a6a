-- System management (003/023), org tree (018) and portal data (062): tables, functions and
-- procedures as their code uses them. uniqueidentifier columns are UUID, as in core.sql.
-- Tables user.sql also creates are created here the same way (this file loads first) and then
-- get the columns this part reads; every statement is idempotent.

-- ---- node constants: definitions, node-type defaults, values per node ----
CREATE TABLE IF NOT EXISTS S_NODE_CONSTANT (ID UUID NOT NULL PRIMARY KEY, PNAME VARCHAR(200));
ALTER TABLE S_NODE_CONSTANT ADD COLUMN IF NOT EXISTS SYSTEMID INT;
CREATE TABLE IF NOT EXISTS S_NODE_CONSTANT_R (ID UUID NOT NULL DEFAULT UUID() PRIMARY KEY, NODEID UUID, NODECONSTANTID UUID,
  CNAME VARCHAR(100), CVALUE VARCHAR(1000), PORDER INT NOT NULL DEFAULT 0);
ALTER TABLE S_NODE_CONSTANT_R ADD COLUMN IF NOT EXISTS CDESC VARCHAR(500), ADD COLUMN IF NOT EXISTS CTYPE VARCHAR(50);
CREATE TABLE IF NOT EXISTS S_NODETYPE_CONSTANT_R (
  ID UUID NOT NULL DEFAULT UUID() PRIMARY KEY, CONSTANTID UUID, NODETYPE TINYINT UNSIGNED, CNAME VARCHAR(100),
  CVALUE VARCHAR(1000), CDESC VARCHAR(500), CTYPE VARCHAR(50), PORDER INT NOT NULL DEFAULT 0, KEY (CONSTANTID));

-- ---- systems, functions and scheme resources (as user.sql creates them; this file loads first) ----
CREATE TABLE IF NOT EXISTS JB_SystemID (SystemID INT NOT NULL PRIMARY KEY, SystemName VARCHAR(100));
ALTER TABLE JB_SystemID ADD COLUMN IF NOT EXISTS Porder INT NOT NULL DEFAULT 0, ADD COLUMN IF NOT EXISTS SysNavUrl VARCHAR(500),
  ADD COLUMN IF NOT EXISTS SystemFullName VARCHAR(200);
CREATE TABLE IF NOT EXISTS s_Function (
  FunctionId UUID NOT NULL PRIMARY KEY, FunctionName VARCHAR(100), URL VARCHAR(300), CodeValue VARCHAR(100),
  Porder INT NOT NULL DEFAULT 0, Description VARCHAR(500), ICON_PATH VARCHAR(300), NodeId UUID, PubStatus INT NOT NULL DEFAULT 1);
ALTER TABLE s_Function ADD COLUMN IF NOT EXISTS InpAbr VARCHAR(100);
CREATE TABLE IF NOT EXISTS s_Function_Group (
  GroupId UUID NOT NULL PRIMARY KEY, GroupName VARCHAR(100), Porder INT NOT NULL DEFAULT 0, Description VARCHAR(500),
  ParentID UUID, SystemId INT, NodeId UUID, PubStaus INT NOT NULL DEFAULT 1, ICON_PATH VARCHAR(300));
CREATE TABLE IF NOT EXISTS s_Function_Group_R (Rid UUID NOT NULL DEFAULT UUID() PRIMARY KEY, GroupId UUID, FunctionId UUID);
CREATE TABLE IF NOT EXISTS BAP_Role_Function_R (Rid UUID NOT NULL PRIMARY KEY, RoleID UUID, FunctionID UUID, RightValue INT NOT NULL DEFAULT 0, KEY (RoleID));
CREATE TABLE IF NOT EXISTS BAP_User_Function_R (Rid UUID NOT NULL PRIMARY KEY, UserID UUID, FunctionID UUID, RightValue INT NOT NULL DEFAULT 0, KEY (UserID));
CREATE TABLE IF NOT EXISTS S_SCHEME_POINT (ID UUID NOT NULL PRIMARY KEY, Name VARCHAR(100), SystemID INT);
CREATE TABLE IF NOT EXISTS S_SCHEME_RESOURCE (ID UUID NOT NULL PRIMARY KEY, Name VARCHAR(200), TYPE VARCHAR(10), Value1 VARCHAR(100));
-- a query template published as a resource (066 SaveTemplateDesignQueryAction) names its description and second value
ALTER TABLE S_SCHEME_RESOURCE ADD COLUMN IF NOT EXISTS PDesc VARCHAR(500), ADD COLUMN IF NOT EXISTS Value2 VARCHAR(100);
CREATE TABLE IF NOT EXISTS S_SCHEME_POINT_RESOURCE_R (RID UUID NOT NULL PRIMARY KEY, PointID UUID, ResourceID UUID);
CREATE TABLE IF NOT EXISTS S_SCHEME_NODE_R (ID UUID NOT NULL DEFAULT UUID() PRIMARY KEY, NodeID UUID, Point_Resource UUID);
-- the same insert names the row key rid
ALTER TABLE S_SCHEME_NODE_R ADD COLUMN IF NOT EXISTS RID CHAR(36);
ALTER TABLE S_SCHEME_NODE_R ADD COLUMN IF NOT EXISTS POINT_RESOURCENAME VARCHAR(200);
CREATE TABLE IF NOT EXISTS S_SCHEME_NODETYPE (ID INT NOT NULL PRIMARY KEY, NodeName VARCHAR(100));
-- a node's location, one of the tables the user sync (023 SynchronUserData, type "all") sends to the SSO centre
CREATE TABLE IF NOT EXISTS nodeid_location_r (NodeID UUID NOT NULL PRIMARY KEY, LocationID VARCHAR(50));
CREATE TABLE IF NOT EXISTS S_SCHEME_RESOURCE_TYPE (ID VARCHAR(10) NOT NULL PRIMARY KEY, NAME VARCHAR(200));

-- query-template groups (the point editor filters them by code value and system)
CREATE TABLE IF NOT EXISTS BAP_CT_QUERY_TEMPLATE_TYPE (CodeID CHAR(36) NOT NULL PRIMARY KEY);
ALTER TABLE BAP_CT_QUERY_TEMPLATE_TYPE ADD COLUMN IF NOT EXISTS CodeName VARCHAR(200), ADD COLUMN IF NOT EXISTS CodeValue VARCHAR(200),
  ADD COLUMN IF NOT EXISTS PIndex INT DEFAULT 0, ADD COLUMN IF NOT EXISTS ParentID CHAR(36), ADD COLUMN IF NOT EXISTS SystemID INT;
CREATE TABLE IF NOT EXISTS BAP_QUERY_TEMPLATE (TemplateID CHAR(36) NOT NULL PRIMARY KEY);
ALTER TABLE BAP_QUERY_TEMPLATE ADD COLUMN IF NOT EXISTS TemplateName VARCHAR(200), ADD COLUMN IF NOT EXISTS PIndex INT DEFAULT 0;
CREATE TABLE IF NOT EXISTS BAP_Query_Template_Group_R (QueryTemplateID CHAR(36), GroupID VARCHAR(50));

-- ---- temp-file admin ----
CREATE TABLE IF NOT EXISTS s_tempDirectory (Path VARCHAR(300) NOT NULL PRIMARY KEY);

-- ---- org tree: node groups (as user.sql creates them) ----
CREATE TABLE IF NOT EXISTS Z_Node_ZENVEREX_Group (GroupID UUID NOT NULL PRIMARY KEY, GroupName VARCHAR(100), PIndex INT NOT NULL DEFAULT 0);
ALTER TABLE Z_Node_ZENVEREX_Group ADD COLUMN IF NOT EXISTS GroupDesc VARCHAR(500);
CREATE TABLE IF NOT EXISTS Z_Node_ZENVEREX_Group_R (GroupID UUID NOT NULL, NodeID CHAR(36) NOT NULL, NodeName VARCHAR(200), Porder INT NOT NULL DEFAULT 0, PRIMARY KEY (GroupID, NodeID));

DELIMITER //
-- The names of the node types whose nodes use a resource, joined by sep (SchemePointData's list).
CREATE OR REPLACE FUNCTION SysMana_GetNodeTypeName(rid CHAR(36), sep VARCHAR(10)) RETURNS VARCHAR(2000) READS SQL DATA
  RETURN (SELECT REPLACE(GROUP_CONCAT(DISTINCT t.NodeName ORDER BY t.ID SEPARATOR '\t'), '\t', sep)
          FROM S_SCHEME_NODE_R n JOIN S_SCHEME_POINT_RESOURCE_R pr ON pr.RID = n.POINT_RESOURCE
          JOIN Z_NodeTree z ON z.NodeID = n.NODEID JOIN S_SCHEME_NODETYPE t ON t.ID = z.NodeType
          WHERE pr.RESOURCEID = rid)//

-- Binds one resource of a scheme point to a node (SchemePointData.AddNodeRes, once per resource).
CREATE OR REPLACE PROCEDURE SysMana_AddToNodeConstant(p_nodeid CHAR(36), p_resourceid CHAR(36), p_pointid CHAR(36))
BEGIN
  INSERT INTO S_SCHEME_NODE_R (NODEID, POINT_RESOURCE, POINT_RESOURCENAME)
  SELECT p_nodeid, pr.RID, r.NAME FROM S_SCHEME_POINT_RESOURCE_R pr JOIN S_SCHEME_RESOURCE r ON r.ID = pr.RESOURCEID
  WHERE pr.POINTID = p_pointid AND pr.RESOURCEID = p_resourceid
    AND NOT EXISTS (SELECT 1 FROM S_SCHEME_NODE_R n WHERE n.NODEID = p_nodeid AND n.POINT_RESOURCE = pr.RID);
END//

-- The templates of a query-template group, flag 1 where the node has them at the given point
-- (Query_TemplateDao passes the point id in braces).
CREATE OR REPLACE PROCEDURE SysMana_GetPointQueryTemplate(p_groupid CHAR(36), p_nodeid CHAR(36), p_pointid VARCHAR(40))
BEGIN
  SET p_pointid = TRIM(BOTH '}' FROM TRIM(BOTH '{' FROM p_pointid));
  SELECT t.TemplateID, t.TemplateName,
         IF(EXISTS (SELECT 1 FROM S_SCHEME_NODE_R n JOIN S_SCHEME_POINT_RESOURCE_R pr ON pr.RID = n.POINT_RESOURCE
                    WHERE n.NODEID = p_nodeid AND pr.POINTID = p_pointid AND pr.RESOURCEID = t.TemplateID), '1', '0') AS flag
  FROM BAP_QUERY_TEMPLATE t JOIN BAP_Query_Template_Group_R g ON g.QueryTemplateID = t.TemplateID
  WHERE g.GroupID = p_groupid ORDER BY t.PIndex;
END//

-- The systems a user has functions in, each with its root function groups (062 GetRootGroupsByUserID;
-- called as an RPC, so the parameter keeps the caller's name and columns are qualified).
CREATE OR REPLACE PROCEDURE bjrj_GetSystemIDByUserID(userid CHAR(36))
BEGIN
  SELECT s.SystemID AS systemid, s.SystemName AS systemname, s.SysNavUrl AS sysnavurl, s.Porder AS porder,
         s.SystemFullName, g.ParentID AS parentid, g.GroupName AS groupname, g.GroupId AS groupid
  FROM JB_SystemID s JOIN s_Function_Group g ON g.SystemId = s.SystemID AND g.ParentID = g.GroupId AND g.PubStaus = 1
  WHERE EXISTS (SELECT 1 FROM s_Function_Group g2 JOIN s_Function_Group_R gr ON gr.GroupId = g2.GroupId
                WHERE g2.SystemId = s.SystemID AND (
                  gr.FunctionId IN (SELECT uf.FunctionID FROM BAP_User_Function_R uf WHERE uf.UserID = userid AND uf.RightValue > 0)
                  OR (gr.FunctionId IN (SELECT rf.FunctionID FROM BAP_Role_Function_R rf JOIN BAP_USER_ROLE ur ON ur.Role_ID = rf.RoleID
                                        WHERE ur.User_ID = userid AND rf.RightValue > 0)
                      AND gr.FunctionId NOT IN (SELECT uf.FunctionID FROM BAP_User_Function_R uf WHERE uf.UserID = userid))))
  ORDER BY s.Porder, g.Porder;
END//
DELIMITER ;
