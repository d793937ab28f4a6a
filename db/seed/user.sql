-- Seed of the users, login and rights part: the main page's menu (S_Portal_Page_Define, read by
-- /user/GetUserUrlAction.do after login; other modules add their entry pages here the same way),
-- the system whose rights the role and user editors manage, the editors' tabs, one function group
-- with the user module's functions, and the node types.

INSERT IGNORE INTO S_Portal_Page_Define (PageID, PageName, Description, Porder) VALUES
  ('5a0c0001-0000-4000-8000-000000000001', '用户管理', '/user/ListBAP_USERAction.do', 1),
  ('5a0c0001-0000-4000-8000-000000000002', '部门管理', '/user/ListBAP_GROUPSAction.do', 2),
  ('5a0c0001-0000-4000-8000-000000000003', '角色管理', '/user/ListBAP_ROLE.do', 3),
  ('5a0c0001-0000-4000-8000-000000000004', '节点管理', '/user/ListZ_NodeTreeAction.do', 4),
  ('5a0c0001-0000-4000-8000-000000000005', '归口设置', '/user/GuikouSetAction.do', 5),
  ('5a0c0001-0000-4000-8000-000000000006', '修改密码', '/user/UpdateBAP_USERPassWord.do', 6),
  ('5a0c0001-0000-4000-8000-000000000007', '数据权限', '/user/GBUserRightHelperAction.do', 7),
  ('5a0c0001-0000-4000-8000-000000000099', '版本信息', '/portal/Versionhelp.do', 99);

INSERT IGNORE INTO JB_SystemID (SystemID, SystemName) VALUES (100000, '系统管理');
UPDATE JB_SystemID SET Porder = 1 WHERE SystemID = 100000;

-- tabs of /user/rolemanage.do (1-9) and /user/usermanage.do (11-19)
INSERT IGNORE INTO jb_purviewid (PurviewID, PurviewName, URL) VALUES
  (1, '功能权限', '/user/BAP_Role_Function_R.do'), (2, '查询模板', '/user/Role_Query_Template_Action.do'),
  (3, '查询功能', '/user/user_definedFunction_Role_Action.do'), (4, '录入模板', '/user/s_Input_Template_Group_Action.do'),
  (5, '信息集', '/user/s_InfsetDefine_Manage_Action.do'), (6, '报表', '/user/Role_S_Scheme_Cognos_Action.do'),
  (7, '干部档案', '/user/cadre_Manage_Action.do'), (8, '节点范围', '/user/Bap_Role_Node_R_Action.do'),
  (9, '归口单位', '/user/GuiKouAssignAction.do'),
  (11, '功能权限', '/user/BAP_User_Function_R.do'), (12, '查询模板', '/user/user_definedFunction_Action.do'),
  (14, '录入模板', '/user/User_s_Input_Template_Group_Action.do'), (15, '信息集', '/user/User_s_InfsetDefine_Manage_Action.do'),
  (16, '报表', '/user/User_S_Scheme_Cognos_Action.do'), (19, '归口单位', '/user/User_GuiKouAssignAction.do');
INSERT IGNORE INTO JB_SystemID_Purview_Role (SystemID, PurviewID, Flag, Porder) VALUES
  (100000, 1, 1, 1), (100000, 2, 1, 2), (100000, 3, 1, 3), (100000, 4, 1, 4), (100000, 5, 1, 5),
  (100000, 6, 1, 6), (100000, 7, 1, 7), (100000, 8, 1, 8), (100000, 9, 1, 9);
INSERT IGNORE INTO JB_SystemID_Purview_User (SystemID, PurviewID, Flag, Porder) VALUES
  (100000, 11, 1, 1), (100000, 12, 1, 2), (100000, 14, 1, 4), (100000, 15, 1, 5), (100000, 16, 1, 6), (100000, 19, 1, 9);

-- a root function group (ParentID = GroupId) of system 100000 and its functions
INSERT IGNORE INTO s_Function_Group (GroupId, GroupName, Porder, Description, ParentID, SystemId, NodeId, PubStaus) VALUES
  ('5a0c0002-0000-4000-8000-000000000001', '用户与权限', 1, '', '5a0c0002-0000-4000-8000-000000000001', 100000,
   '5D877897-FD3E-44AC-9096-D3FA9A948CA7', 1);
INSERT IGNORE INTO s_Function (FunctionId, FunctionName, URL, CodeValue, Porder, Description, NodeId, PubStatus) VALUES
  ('5a0c0003-0000-4000-8000-000000000001', '用户管理', '/user/ListBAP_USERAction.do', 'user', 1, '', '5D877897-FD3E-44AC-9096-D3FA9A948CA7', 1),
  ('5a0c0003-0000-4000-8000-000000000002', '部门管理', '/user/ListBAP_GROUPSAction.do', 'group', 2, '', '5D877897-FD3E-44AC-9096-D3FA9A948CA7', 1),
  ('5a0c0003-0000-4000-8000-000000000003', '角色管理', '/user/ListBAP_ROLE.do', 'role', 3, '', '5D877897-FD3E-44AC-9096-D3FA9A948CA7', 1);
INSERT IGNORE INTO s_Function_Group_R (Rid, GroupId, FunctionId) VALUES
  ('5a0c0004-0000-4000-8000-000000000001', '5a0c0002-0000-4000-8000-000000000001', '5a0c0003-0000-4000-8000-000000000001'),
  ('5a0c0004-0000-4000-8000-000000000002', '5a0c0002-0000-4000-8000-000000000001', '5a0c0003-0000-4000-8000-000000000002'),
  ('5a0c0004-0000-4000-8000-000000000003', '5a0c0002-0000-4000-8000-000000000001', '5a0c0003-0000-4000-8000-000000000003');

INSERT IGNORE INTO S_SCHEME_NODETYPE (ID, NodeName) VALUES (0, '管理节点'), (1, '单位节点');

-- the functions above are resources (TYPE 0009) of the function point A32C497A-… enabled for the root
-- node, which is what the function editor lists (Function.GetFunctionOfGroup)
INSERT IGNORE INTO S_SCHEME_POINT (ID, Name, SystemID) VALUES ('A32C497A-821D-4D87-80A4-D5AC89226631', '功能', 100000);
INSERT IGNORE INTO S_SCHEME_RESOURCE (ID, Name, TYPE, Value1) SELECT FunctionId, FunctionName, '0009', FunctionId FROM s_Function
  WHERE FunctionId LIKE '5a0c0003-%';
INSERT IGNORE INTO S_SCHEME_POINT_RESOURCE_R (RID, PointID, ResourceID) SELECT FunctionId, 'A32C497A-821D-4D87-80A4-D5AC89226631', FunctionId
  FROM s_Function WHERE FunctionId LIKE '5a0c0003-%';
INSERT IGNORE INTO S_SCHEME_NODE_R (ID, NodeID, Point_Resource) SELECT FunctionId, '5D877897-FD3E-44AC-9096-D3FA9A948CA7', FunctionId
  FROM s_Function WHERE FunctionId LIKE '5a0c0003-%';

-- the 归口 dictionary starts with one built-in entry (Attribute 0: cannot be deleted); new ones are
-- numbered after the highest numeric code
INSERT IGNORE INTO BJ108 (Dmcod, ID, NodeID, DmGrp, DmCpt, DmLevCod, DmAbr1, DmAbr2, InpAbr, DmHnd, InpFrq, YesPrv, DmOrder, Attribute, IsCanUse)
VALUES ('01', '5a0c0005-0000-4000-8000-000000000001', '340785D6-8A7E-44F6-9B10-1FC470D2EF0F', 'BJ108', '本级', '01', '本级', '本级', '本级', '',
        1, 1, 1, 0, 1);
