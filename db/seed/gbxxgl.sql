-- Cadre module (gbxxgl, 061): the main-page entry (the module's own navigation page lists the
-- joined functions), the code tables its pages pick from, and the administrator's data-range
-- setting that ListBAP_Role_Data_Zb910Action reads.
-- (user.sql makes the role code-set tables after this module's schema; the rights SQL of UserRight reads their grant value)
ALTER TABLE Bap_Role_JB01_R ADD COLUMN IF NOT EXISTS RightValue INT NOT NULL DEFAULT 0;
ALTER TABLE Bap_Role_JB03_R ADD COLUMN IF NOT EXISTS RightValue INT NOT NULL DEFAULT 0;
ALTER TABLE S_FieldDefine_SysID ADD COLUMN IF NOT EXISTS IsMust INT DEFAULT 0;
INSERT IGNORE INTO S_Portal_Page_Define (PageID, PageName, Description, Porder) VALUES
  ('5d0c0061-0000-4000-8000-000000000001', '干部信息管理', '/gbxxgl/GgxxglGuideAction.do', 30);

-- cadre identities (JB03, per node), categories (BJ015), data ranges (ZB910), reserve batches (JB004)
INSERT IGNORE INTO JB03 (Dmcod, NodeID, DmGrp, DmCpt, DmLevCod, DmAbr1, InpAbr, InpFrq, YesPrv, Attribute, IsCanUse) VALUES
  ('1', '5d877897-fd3e-44ac-9096-d3fa9a948ca7', 'JB03', '公务员', '1', '公务员', '公务员', 1, 1, 7, 1),
  ('2', '5d877897-fd3e-44ac-9096-d3fa9a948ca7', 'JB03', '参照管理人员', '2', '参公', '参公', 2, 1, 7, 1),
  ('3', '5d877897-fd3e-44ac-9096-d3fa9a948ca7', 'JB03', '事业人员', '3', '事业', '事业', 3, 1, 7, 1);
INSERT IGNORE INTO BJ015 (Dmcod, DmGrp, DmCpt, DmLevCod, DmAbr1, InpAbr, InpFrq, YesPrv, Attribute, IsCanUse) VALUES
  ('1', 'BJ015', '市管干部', '1', '市管', '市管', 1, 1, 7, 1),
  ('2', 'BJ015', '县处级干部', '2', '县处级', '县处级', 2, 1, 7, 1);
INSERT IGNORE INTO ZB910 (Dmcod, NodeID, DmGrp, DmCpt, DmLevCod, DmAbr1, InpFrq) VALUES
  ('1', '5d877897-fd3e-44ac-9096-d3fa9a948ca7', 'ZB910', '全部数据', '1', '全部', 1);
INSERT IGNORE INTO JB004 (Dmcod, DmGrp, DmCpt, DmLevCod, DmAbr1, InpAbr, InpFrq, YesPrv, Attribute, IsCanUse) VALUES
  ('01', 'JB004', '第一批', '01', '第一批', '第一批', 1, 1, 7, 1);
INSERT IGNORE INTO Bap_Userconfig (UserConfigID, Userid, ConfigKey, ConfigValue) VALUES
  ('5d0c0061-0000-4000-8000-00000000c001', '33333333-3333-3333-3333-333333333333', 'DatabaseSelect', '<root><gblb>1</gblb><gbsf>1</gbsf></root>');

-- The root node's own settings, which UserRight reads for the login node (S_NODE_CONSTANT_R):
-- no office (JB01) or identity (JB03) sets, units without 归口 grouping (JB02), ordinary node.
INSERT IGNORE INTO S_NODE_CONSTANT_R (ID, NODEID, NODECONSTANTID, CNAME, CVALUE, PORDER) VALUES
  ('5d0c0061-0000-4000-8000-0000000000b1', '5d877897-fd3e-44ac-9096-d3fa9a948ca7', '9128af02-96e5-4dce-866a-58eb4e5455b2', 'HasJB01', '0', 1),
  ('5d0c0061-0000-4000-8000-0000000000b2', '5d877897-fd3e-44ac-9096-d3fa9a948ca7', '88f4c1e8-1313-4b3e-b36e-817a1009d9bc', 'HasJB02', '0', 2),
  ('5d0c0061-0000-4000-8000-0000000000b3', '5d877897-fd3e-44ac-9096-d3fa9a948ca7', '64d08f36-ae27-448d-8cc2-643bb2c1e15e', 'HasJB03', '0', 3),
  ('5d0c0061-0000-4000-8000-0000000000b4', '5d877897-fd3e-44ac-9096-d3fa9a948ca7', 'c3836bae-55ac-4c74-b03c-9beffef394c4', 'IsQY', '0', 4);

-- field definitions of the person set the generic save (AddPersonSaveAction.DoSave) reads:
-- key and name of A01
INSERT IGNORE INTO s_FieldsDefine (ID, TblCod, FldCod, FldCpt, FldTyp, FieldLength, IsPrim) VALUES
  ('5d0c0061-0000-4000-8000-0000000000f1', 'A01', 'A00', '人员主键', 'C', 36, 1),
  ('5d0c0061-0000-4000-8000-0000000000f2', 'A01', 'A0101', '姓名', 'C', 100, 0),
  ('5d0c0061-0000-4000-8000-0000000000f3', 'A01', 'A0187A', '熟悉专业有何专长', 'C', 200, 0);
-- in the cadre system (1011) the specialty field is open to batch change, and the administrator's
-- role may see and edit it (GetFieldsRight: role grant RightValue 1 on the field's system row)
INSERT IGNORE INTO S_FieldDefine_SysID (S_FieldDefineID, SystemID, ID, IsDisplayField, IsBatchEdit) VALUES
  ('5d0c0061-0000-4000-8000-0000000000f2', 1011, '5d0c0061-0000-4000-8000-0000000001f2', 1, 0),
  ('5d0c0061-0000-4000-8000-0000000000f3', 1011, '5d0c0061-0000-4000-8000-0000000001f3', 1, 1);
INSERT IGNORE INTO Bap_Role_FieldsDefine_R (Rid, RoleID, FieldID, RightValue) VALUES
  ('5d0c0061-0000-4000-8000-0000000002f2', '22222222-2222-2222-2222-222222222222', '5d0c0061-0000-4000-8000-0000000001f2', 1),
  ('5d0c0061-0000-4000-8000-0000000002f3', '22222222-2222-2222-2222-222222222222', '5d0c0061-0000-4000-8000-0000000001f3', 1);
