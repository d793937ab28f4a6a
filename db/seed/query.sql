-- Query module seed: the main-page row, the catalogue roots, one query template (persons by name,
-- parameter "姓名") with its display template and columns, so that a query can be run,
-- the A01/B01 link rows the condition builder joins with, and the comparison operators.
INSERT IGNORE INTO S_Portal_Page_Define (PageID, PageName, Description, Porder) VALUES
  ('5d0c0065-0000-4000-8000-000000000001', '查询', '/query/Guide.do', 35);

INSERT IGNORE INTO BAP_CT_QUERY_TEMPLATE_TYPE (CodeID, CodeName, Description, CodeValue, PIndex, ParentID, PUB_STATUS, SystemID) VALUES
  ('0a0e0000-0000-4000-8000-000000000001', '查询模板', '查询模板目录', 'ChaXunMuBan', 1, '0a0e0000-0000-4000-8000-000000000001', 1, 1011),
  ('0a0e0000-0000-4000-8000-000000000002', '人员查询', '人员查询模板', 'RenYuanChaXun', 1, '0a0e0000-0000-4000-8000-000000000001', 1, 1011),
  ('0a0e0000-0000-4000-8000-000000000003', '人员视图', '人员显示模板', 'ChaXunShiTu_RenYuan', 2, '0a0e0000-0000-4000-8000-000000000001', 1, 1011);

INSERT IGNORE INTO BAP_QUERY_TEMPLATE (TemplateID, TemplateName, Template_Desc, MainTable, MainField, WhereSQL, JoinSQL, TypeID, ParamHtml, GroupId, IsAdvanced, PIndex) VALUES
  ('0a0e0001-0000-4000-8000-000000000001', '按姓名查询人员', '姓名包含所填文字的人员', 'A01', 'A00',
   '|A01.A0101 like ''%${0a0e0003-0000-4000-8000-000000000001}%''|', '', '0a0e0000-0000-4000-8000-000000000002',
   '姓名 <input name="0a0e0003-0000-4000-8000-000000000001" value="$!{0a0e0003-0000-4000-8000-000000000001}">', 'A', 0, 1);
INSERT IGNORE INTO BAP_QUERY_TEMPLATEDESC (QuerySubID, TemplateID, ItemID, TblCod, FldCod, FldCpt, DataType, LeftTerm_Name, LeftTerm_Value,
  Operator_Id, Operator_Name, Operator_Value, Value1_IsParameter, Value1_Name, Value1_Value, And_Or, Bracket_Left, Bracket_Right) VALUES
  ('0a0e0004-0000-4000-8000-000000000001', '0a0e0001-0000-4000-8000-000000000001', 1, 'A01', 'A0101', '姓名', 'C', '姓名', 'A01.A0101',
   '7', '包含', ' like ', 'True', '姓名', '0a0e0003-0000-4000-8000-000000000001', '', '', '');
INSERT IGNORE INTO BAP_QUERY_PARAMETER (ParaID, PIndex, CName, ParaName, ParaDesc, ParaType, DefaultValue, TemplateID) VALUES
  ('0a0e0003-0000-4000-8000-000000000001', 1, '姓名', '姓名', '人员姓名（部分）', 'C', '', '0a0e0001-0000-4000-8000-000000000001');
INSERT IGNORE INTO BAP_Query_Template_Group_R (QueryTemplateID, GroupID) VALUES ('0a0e0001-0000-4000-8000-000000000001', '0a0e0000-0000-4000-8000-000000000002');

INSERT IGNORE INTO BAP_QUERY_DISPLAY_TEMPLATE (DisplayTemplateID, DisplayTemplateName, DisplayTemplateDesc, SqlSelect, SqlJoin, SqlWhere, SqlOrderBy, GroupId, KeyCount, PIndex, MainTable, IsAdvanced) VALUES
  ('0a0e0002-0000-4000-8000-000000000001', '人员基本信息', '姓名、性别、出生日期',
   'select A01.A00 as A00, A01.A0101 as 姓名, A01.A0104 as 性别, A01.A0107 as 出生日期 from A01', '', '', 'order by A01.A0101', 'A', 1, 1, 'A01', 0);
INSERT IGNORE INTO BAP_QUERY_DISPLAY_COLUMNS (ColumnId, DisplayTemplateId, ColumnName, DataType, TblCod, FldCod, ColumnSource, PIndex, IsVisible, IsFilter) VALUES
  ('0a0e0005-0000-4000-8000-000000000001', '0a0e0002-0000-4000-8000-000000000001', 'A00', 'C', 'A01', 'A00', 'A01.A00', 1, 0, 0),
  ('0a0e0005-0000-4000-8000-000000000002', '0a0e0002-0000-4000-8000-000000000001', '姓名', 'C', 'A01', 'A0101', 'A01.A0101', 2, 1, 1),
  ('0a0e0005-0000-4000-8000-000000000003', '0a0e0002-0000-4000-8000-000000000001', '性别', 'C', 'A01', 'A0104', 'A01.A0104', 3, 1, 1),
  ('0a0e0005-0000-4000-8000-000000000004', '0a0e0002-0000-4000-8000-000000000001', '出生日期', 'D', 'A01', 'A0107', 'A01.A0107', 4, 1, 0);
INSERT IGNORE INTO BAP_Query_Display_Template_Group_R (DisplayTemplateID, GroupID) VALUES ('0a0e0002-0000-4000-8000-000000000001', '0a0e0000-0000-4000-8000-000000000003');
INSERT IGNORE INTO BAP_QUERY_TEMPLATE_RELATION (RelationID, TemplateID, DisplayTemplateID, IsDefault, PIndex) VALUES
  ('0a0e0006-0000-4000-8000-000000000001', '0a0e0001-0000-4000-8000-000000000001', '0a0e0002-0000-4000-8000-000000000001', 1, 1);

-- the fixed display template of the data-move result export (ExportShowResultAction)
INSERT IGNORE INTO BAP_QUERY_DISPLAY_TEMPLATE (DisplayTemplateID, DisplayTemplateName, DisplayTemplateDesc, SqlSelect, SqlJoin, SqlWhere, SqlOrderBy, GroupId, KeyCount, PIndex, MainTable, IsAdvanced) VALUES
  ('7d4017bd-fdb9-4b5d-bdcb-87890fc4c552', '导出人员', '姓名、性别、出生日期',
   'select A01.A00 as A00, A01.A0101 as 姓名, A01.A0104 as 性别, A01.A0107 as 出生日期 from A01', '', '', 'order by A01.A0101', 'A', 1, 2, 'A01', 0);
INSERT IGNORE INTO BAP_QUERY_DISPLAY_COLUMNS (ColumnId, DisplayTemplateId, ColumnName, DataType, TblCod, FldCod, ColumnSource, PIndex, IsVisible, IsFilter) VALUES
  ('0a0e0005-0000-4000-8000-000000000011', '7d4017bd-fdb9-4b5d-bdcb-87890fc4c552', 'A00', 'C', 'A01', 'A00', 'A01.A00', 1, 0, 0),
  ('0a0e0005-0000-4000-8000-000000000012', '7d4017bd-fdb9-4b5d-bdcb-87890fc4c552', '姓名', 'C', 'A01', 'A0101', 'A01.A0101', 2, 1, 1),
  ('0a0e0005-0000-4000-8000-000000000013', '7d4017bd-fdb9-4b5d-bdcb-87890fc4c552', '性别', 'C', 'A01', 'A0104', 'A01.A0104', 3, 1, 1),
  ('0a0e0005-0000-4000-8000-000000000014', '7d4017bd-fdb9-4b5d-bdcb-87890fc4c552', '出生日期', 'D', 'A01', 'A0107', 'A01.A0107', 4, 1, 0);

-- reserve states (ZB43)
INSERT IGNORE INTO ZB43 (Dmcod, DmCpt, DmGrp, InpFrq) VALUES
  ('1', '推荐', 'ZB43', 1), ('2', '考察', 'ZB43', 2), ('3', '确定', 'ZB43', 3), ('4', '退出', 'ZB43', 4), ('5', '使用', 'ZB43', 5);
-- the sample template is also a common query (group 811fec65-…, which ChangYongQueryAction lists)
INSERT IGNORE INTO BAP_Query_Template_Group_R (QueryTemplateID, GroupID) VALUES ('0a0e0001-0000-4000-8000-000000000001', '811fec65-39df-4eb7-8fd8-8bcd7c5a9e43');
-- the administrator's personal grants on the sample templates (UserRight.GetTemplateRight / GetDisplayTemplateRight)
INSERT IGNORE INTO BAP_User_Query_Template_R (Rid, UserID, QueryTemplateID, RightValue) VALUES
  ('0a0e0007-0000-4000-8000-000000000001', '33333333-3333-3333-3333-333333333333', '0a0e0001-0000-4000-8000-000000000001', 1);
INSERT IGNORE INTO BAP_User_Query_Display_Template_R (Rid, UserID, DisplayTemplateID, RightValue) VALUES
  ('0a0e0007-0000-4000-8000-000000000002', '33333333-3333-3333-3333-333333333333', '0a0e0002-0000-4000-8000-000000000001', 1);
INSERT IGNORE INTO s_DataTypes (dbcode, typedesc) VALUES ('C', '字符'), ('N', '数字'), ('D', '日期'), ('B', '是否');
INSERT IGNORE INTO S_CodeTableDefine (DMGRP, CODTBLDSC, LEVELNUM, HIBERARCHY) VALUES ('ZB43', '后备干部状态', 1, '');
INSERT IGNORE INTO QueryOperator (Id, UseTyp, Operator, Name, Element, Type, ForType) VALUES
  (1, '1', '=', '等于', 1, 'compare', 'C,N,D,B'), (2, '1', '<>', '不等于', 1, 'compare', 'C,N,D,B'),
  (3, '1', '>', '大于', 1, 'compare', 'N,D'), (4, '1', '<', '小于', 1, 'compare', 'N,D'),
  (5, '1', '>=', '大于等于', 1, 'compare', 'N,D'), (6, '1', '<=', '小于等于', 1, 'compare', 'N,D'),
  (7, '1', ' like ', '包含', 1, 'compare', 'C'), (8, '1', ' between ', '介于', 2, 'compare', 'N,D');
-- the operators the super query page and the condition builder's list offer (usetyp '查询', type '逻辑'):
-- the numbers SQueryTemplateBusinessAction reads (101 =, 102 >, 103 >=, 104 <, 105 <=, 106 <>, 107 like,
-- 108 not like, 109 between), for the field types each applies to
INSERT IGNORE INTO QueryOperator (Id, UseTyp, Operator, Name, Element, Type, ForType) VALUES
  (101, '查询', '=', '等于', 1, '逻辑', 'C,M,G,T,B,I,L,D,R'), (102, '查询', '>', '大于', 1, '逻辑', 'T,I,L,D,R'),
  (103, '查询', '>=', '大于等于', 1, '逻辑', 'T,I,L,D,R'), (104, '查询', '<', '小于', 1, '逻辑', 'T,I,L,D,R'),
  (105, '查询', '<=', '小于等于', 1, '逻辑', 'T,I,L,D,R'), (106, '查询', '<>', '不等于', 1, '逻辑', 'C,M,G,T,B,I,L,D,R'),
  (107, '查询', 'like', '包含', 1, '逻辑', 'C,M'), (108, '查询', 'not like', '不包含', 1, '逻辑', 'C,M'),
  (109, '查询', 'between', '介于', 2, '逻辑', 'T,I,L,D,R');
-- fields of A01 offered to the condition builder of system 1011 (QueryTypeListAction, DropDownListAction)
INSERT INTO s_FieldsDefine (ID, TblCod, FldCod, FldCpt, FldTyp, fdid)
  SELECT '0a0e0008-0000-4000-8000-000000000001', 'A01', 'A0101', '姓名', 'C', 1 FROM DUAL
  WHERE NOT EXISTS (SELECT 1 FROM s_FieldsDefine WHERE TblCod = 'A01' AND FldCod = 'A0101');
INSERT INTO s_FieldsDefine (ID, TblCod, FldCod, FldCpt, FldTyp, fdid)
  SELECT '0a0e0008-0000-4000-8000-000000000002', 'A01', 'A0104', '性别', 'C', 2 FROM DUAL
  WHERE NOT EXISTS (SELECT 1 FROM s_FieldsDefine WHERE TblCod = 'A01' AND FldCod = 'A0104');
INSERT INTO s_FieldsDefine (ID, TblCod, FldCod, FldCpt, FldTyp, fdid)
  SELECT '0a0e0008-0000-4000-8000-000000000003', 'A01', 'A0107', '出生日期', 'T', 3 FROM DUAL
  WHERE NOT EXISTS (SELECT 1 FROM s_FieldsDefine WHERE TblCod = 'A01' AND FldCod = 'A0107');
INSERT IGNORE INTO s_InfsetDefine (TblCod, TableDsc, GrpCod, IsSingleRecord) VALUES ('A01', '人员基本信息', 'A', 1), ('B01', '单位基本信息', 'B', 1);
INSERT IGNORE INTO S_FieldDefine_SysID (S_FieldDefineID, SystemID, ID, IsRCTJ, IsQryField, IsDisplayField)
  SELECT f.ID, 1011, f.ID, 1, 1, 1 FROM s_FieldsDefine f WHERE f.TblCod = 'A01' AND f.FldCod IN ('A0101', 'A0104', 'A0107');
-- the administrator's role may use those query fields (the field trees join UserRight.GetFieldsRight)
INSERT INTO Bap_Role_FieldsDefine_R (RoleID, FieldID, RightValue)
  SELECT '22222222-2222-2222-2222-222222222222', c.ID, 1 FROM S_FieldDefine_SysID c INNER JOIN s_FieldsDefine f ON f.ID = c.S_FieldDefineID
  WHERE c.SystemID = 1011 AND c.IsQryField = 1 AND f.TblCod = 'A01' AND f.FldCod IN ('A0101', 'A0104', 'A0107')
    AND NOT EXISTS (SELECT 1 FROM Bap_Role_FieldsDefine_R r WHERE r.RoleID = '22222222-2222-2222-2222-222222222222' AND r.FieldID = c.ID);

-- sample units (root unit named by the RootB00 constant, one child) and persons with a reserve row,
-- in the root org node, so the lists and trees have rows of their own
INSERT IGNORE INTO B01 (B00, B0101, B0104, B0144B, BJXB0199, B01_Order) VALUES
  ('0a0e0009-0000-4000-8000-000000000001', '示例局', '示例局', NULL, '1', 1),
  ('0a0e0009-0000-4000-8000-000000000002', '示例局办公室', '办公室', '0a0e0009-0000-4000-8000-000000000001', '1', 2);
INSERT IGNORE INTO B01_Node_R (B00, NodeID, PK) VALUES
  ('0a0e0009-0000-4000-8000-000000000001', '5d877897-fd3e-44ac-9096-d3fa9a948ca7', '1'),
  ('0a0e0009-0000-4000-8000-000000000002', '5d877897-fd3e-44ac-9096-d3fa9a948ca7', '1');
INSERT IGNORE INTO s_Constant (CName, CValue) VALUES ('RootB00', '0a0e0009-0000-4000-8000-000000000001');
-- their unit codes and places (the unit list starts from the node's first top-level ZB02 unit)
INSERT IGNORE INTO ZB02 (DmCod, DmCpt, DmAbr1, DmLevCod, InpFrq) VALUES
  ('0a0e0009-0000-4000-8000-000000000001', '示例局', '示例局', '001', 1),
  ('0a0e0009-0000-4000-8000-000000000002', '示例局办公室', '办公室', '001001', 1);
INSERT IGNORE INTO ZB02_Hiber (DmCod, DmParentCod, DmParentLev) VALUES
  ('0a0e0009-0000-4000-8000-000000000001', '00000000-0000-0000-0000-000000000000', 0),
  ('0a0e0009-0000-4000-8000-000000000002', '0a0e0009-0000-4000-8000-000000000001', 1);
INSERT IGNORE INTO A01 (A00, A0101, A0104, A0107, BJXA0109) VALUES
  ('0a0e000a-0000-4000-8000-000000000001', '王一', '1', '1975-03-01', '1'),
  ('0a0e000a-0000-4000-8000-000000000002', '王二', '2', '1985-06-01', '1');
INSERT IGNORE INTO BJJA23 (RecordID, A00, BJJA2301B, BJJA2303, BJJA2314, BJJA2399) VALUES
  ('0a0e000b-0000-4000-8000-000000000001', '0a0e000a-0000-4000-8000-000000000001', '0a0e0009-0000-4000-8000-000000000001', '正处', '2', 1);

-- business-data review: a check template (persons without a birth date) in the review catalogue, a
-- person-range template (all persons) and one review using both
INSERT IGNORE INTO BAP_CT_QUERY_TEMPLATE_TYPE (CodeID, CodeName, Description, CodeValue, PIndex, ParentID, PUB_STATUS, SystemID) VALUES
  ('0a0e0000-0000-4000-8000-000000000004', '业务信息审核', '审核用的校核模板', 'gbxxgl_YeWuXinXiShenHe', 3, '0a0e0000-0000-4000-8000-000000000001', 1, 1011),
  ('0a0e0000-0000-4000-8000-000000000005', '基本信息校核', '人员基本信息的校核', 'JiBenXinXiJiaoHe', 1, '0a0e0000-0000-4000-8000-000000000004', 1, 1011);
-- fixed-query types: the targets TemplateChangeGroupAction offers when a template is moved
INSERT IGNORE INTO BAP_CT_QUERY_TEMPLATE_TYPE (CodeID, CodeName, Description, CodeValue, PIndex, ParentID, PUB_STATUS, SystemID) VALUES
  ('0a0e0000-0000-4000-8000-000000000006', '固定查询', '固定查询模板目录', 'GuDingChaXun', 4, '0a0e0000-0000-4000-8000-000000000006', 1, 1011),
  ('0a0e0000-0000-4000-8000-000000000007', '常用人员查询', '常用的人员查询', 'GuDingChaXun_RenYuan', 1, '0a0e0000-0000-4000-8000-000000000006', 1, 1011);
INSERT IGNORE INTO BAP_QUERY_TEMPLATE (TemplateID, TemplateName, Template_Desc, MainTable, MainField, TemplateSQL, WhereSQL, JoinSQL, TypeID, GroupId, IsAdvanced, PIndex) VALUES
  ('0a0e0001-0000-4000-8000-000000000002', '未填出生日期', '出生日期未填写', 'A01', 'A00', 'select A01.A00 from A01', 'where A01.A0107 is null', '', '0a0e0000-0000-4000-8000-000000000005', 'a', 0, 2),
  ('0a0e0001-0000-4000-8000-000000000003', '全部人员', '所有人员', 'A01', 'A00', NULL, '1=1', '', '0a0e0000-0000-4000-8000-000000000002', 'A', 0, 3);
INSERT IGNORE INTO BAP_Query_Template_Group_R (QueryTemplateID, GroupID) VALUES
  ('0a0e0001-0000-4000-8000-000000000002', '0a0e0000-0000-4000-8000-000000000005'),
  ('0a0e0001-0000-4000-8000-000000000003', '0a0e0000-0000-4000-8000-000000000002');
INSERT IGNORE INTO s_review (Reviewid, NodeID, Name, TemplateId, Pindex, personCheck) VALUES
  ('0a0e000c-0000-4000-8000-000000000001', '5d877897-fd3e-44ac-9096-d3fa9a948ca7', '基本信息审核', '0a0e0001-0000-4000-8000-000000000003', 1, 0);
INSERT IGNORE INTO s_Review_Template_R (RID, Reviewid, TemplateId, IsRemind, Porder) VALUES
  ('0a0e000d-0000-4000-8000-000000000001', '0a0e000c-0000-4000-8000-000000000001', '0a0e0001-0000-4000-8000-000000000002', 0, 1);
INSERT IGNORE INTO s_Input_Template (InputTemplateID, TemplateName, URL) VALUES
  ('0a0e000e-0000-4000-8000-000000000001', '人员基本信息', '/formdesign/XFormAction.do?XFormName=A01');
INSERT IGNORE INTO s_Input_Template_xh_R (RID, codeid, xhtemplateid, inputTemplateID, isremind) VALUES
  ('0a0e000f-0000-4000-8000-000000000001', '0a0e0000-0000-4000-8000-000000000005', '0a0e0001-0000-4000-8000-000000000002', '0a0e000e-0000-4000-8000-000000000001', 0);
-- the cadre system's (1011) input template group holding it: the input templates a check template can be linked to
INSERT IGNORE INTO s_Input_Template_Group (GroupID, GroupName, ParentID, SystemID) VALUES
  ('0a0e0012-0000-4000-8000-000000000001', '干部信息录入', '0a0e0012-0000-4000-8000-000000000001', 1011);
INSERT IGNORE INTO s_Input_Template_Group_R (RID, GroupID, InputTemplateID) VALUES
  ('0a0e0013-0000-4000-8000-000000000001', '0a0e0012-0000-4000-8000-000000000001', '0a0e000e-0000-4000-8000-000000000001');
-- the check template's condition, which a review result's 原因 page tests on the person
INSERT IGNORE INTO BAP_QUERY_TEMPLATE_WHERE (WhereID, WhereSql, WhereDsc) VALUES
  ('0a0e0010-0000-4000-8000-000000000001', 'A01.A0107 is null', '出生日期未填写');
INSERT IGNORE INTO BAP_QUERY_TEMPLATE_WHERE_R (rid, templateid, whereid) VALUES
  ('0a0e0011-0000-4000-8000-000000000001', '0a0e0001-0000-4000-8000-000000000002', '0a0e0010-0000-4000-8000-000000000001');
-- how the condition builder joins A01 to the sets its sample templates touch (s_TableLinkInf)
INSERT IGNORE INTO s_TableLinkInf (SrcTbl, DesTbl, CmpExpr, YesSgl, LinkDsc, IsDefault) VALUES
  ('A01', 'A02', 'A01.A00=A02.A00', 0, '人员-职务', 1),
  ('A01', 'BJJA23', 'A01.A00=BJJA23.A00', 0, '人员-后备', 1);
-- the info-set groups the code names (A persons, B units, C party members, D party organisations), which
-- the role's info-set rights page lists, and its tab for system 1011, so a role's query fields can be set
INSERT IGNORE INTO s_GroupDefine (GrpCod, GroupDsc, TableCod, FieldCod, GroupProp, IsCanDel) VALUES
  ('A', '人员', 'A01', 'A00', 1, 0), ('B', '单位', 'B01', 'B00', 2, 0), ('C', '党员', 'A01', 'A00', 3, 0), ('D', '组织', 'D01', 'D00', 4, 0);
INSERT IGNORE INTO JB_SystemID_Purview_Role (SystemID, PurviewID, Flag, Porder) VALUES (1011, 5, 1, 5);
