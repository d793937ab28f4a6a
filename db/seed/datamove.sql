-- Data move seed: the field definitions of the three info sets a package carries (persons A01, units B01,
-- organisations D01) for the party (2000) and cadre (1011) systems (the export/import pages list info sets
-- through S_FieldDefine_SysID, the import rules compare s_FieldsDefine with the package's infoStruct.xml),
-- a few code rows the package agent sheets caption, and the main-page entries of the three modules.
-- (A01's key A00 and name A0101 are in gbxxgl.sql's seed. B01's BJXB0198 and BJXB0199 are the party and cadre unit
-- marks: the unit import writes them for the system importing, so the unit trees of that system list the unit.)
INSERT IGNORE INTO s_InfsetDefine (TblCod, TableDsc, GrpCod, IsSingleRecord) VALUES
  ('A01', '人员基本信息', 'A', 1), ('B01', '单位基本信息', 'B', 1), ('D01', '组织基本信息', 'D', 1);
INSERT IGNORE INTO s_FieldsDefine (ID, TblCod, FldCod, FldCpt, FldTyp, FieldLength, IsPrim) VALUES
  ('d4a00000-0000-4000-8000-000000000003', 'A01', 'A0104', '性别', 'C', 10, 0),
  ('d4a00000-0000-4000-8000-000000000004', 'A01', 'BJXA0111', '党员管理分类', 'C', 10, 0),
  ('d4a00000-0000-4000-8000-000000000005', 'A01', 'BJXA0112', '所在党组织', 'C', 36, 0),
  ('d4a00000-0000-4000-8000-000000000006', 'A01', 'BJXA0109', '干部类别', 'C', 10, 0),
  ('d4a00000-0000-4000-8000-000000000007', 'A01', 'BJXA0110', '人员管理分类', 'C', 200, 0),
  ('d4b00000-0000-4000-8000-000000000001', 'B01', 'B00', '单位编码', 'C', 36, 1),
  ('d4b00000-0000-4000-8000-000000000002', 'B01', 'B0101', '单位名称', 'C', 200, 0),
  ('d4b00000-0000-4000-8000-000000000003', 'B01', 'B0104', '单位简称', 'C', 200, 0),
  ('d4b00000-0000-4000-8000-000000000004', 'B01', 'BJXB0198', '党管单位标示', 'C', 10, 0),
  ('d4b00000-0000-4000-8000-000000000005', 'B01', 'BJXB0199', '干部单位标示', 'C', 10, 0),
  ('d4d00000-0000-4000-8000-000000000001', 'D01', 'D00', '组织编码', 'C', 36, 1),
  ('d4d00000-0000-4000-8000-000000000002', 'D01', 'D0101', '组织名称', 'C', 200, 0),
  ('d4d00000-0000-4000-8000-000000000003', 'D01', 'D0104', '组织简称', 'C', 200, 0),
  ('d4d00000-0000-4000-8000-000000000004', 'D01', 'D0121', '组织类别', 'C', 20, 0);
-- each field's row in a system has its own ID, the one field rights name: the field's id with the system number
-- as its third group
INSERT IGNORE INTO S_FieldDefine_SysID (S_FieldDefineID, SystemID, ID)
  SELECT ID, 2000, INSERT(ID, 15, 4, 2000) FROM s_FieldsDefine WHERE ID LIKE 'd4_00000-0000-4000-8000-%';
INSERT IGNORE INTO S_FieldDefine_SysID (S_FieldDefineID, SystemID, ID)
  SELECT ID, 1011, INSERT(ID, 15, 4, 1011) FROM s_FieldsDefine WHERE ID LIKE 'd4a00000-0000-4000-8000-%' OR ID LIKE 'd4b00000-0000-4000-8000-%';
-- (the party module's cadre-version export lists the info sets of system 1013)
INSERT IGNORE INTO S_FieldDefine_SysID (S_FieldDefineID, SystemID, ID)
  SELECT ID, 1013, INSERT(ID, 15, 4, 1013) FROM s_FieldsDefine WHERE ID LIKE 'd4a00000-0000-4000-8000-%' OR ID LIKE 'd4b00000-0000-4000-8000-%';
-- the columns the cadre submission package (059 ZENVEREXExportDown, Tables\<TBLCOD>.xml) carries
INSERT IGNORE INTO S_INPUT_OUTPUT_XML (TBLCOD, FLDCOD, porder) VALUES
  ('A01', 'A00', 1), ('A01', 'A0101', 2), ('A01', 'A0104', 3), ('A01', 'BJXA0109', 4), ('B01', 'B00', 1), ('B01', 'B0101', 2);
INSERT IGNORE INTO GB22611 (DmCod, DmCpt) VALUES ('1', '男'), ('2', '女');
INSERT IGNORE INTO JB007 (DmCod, DmCpt) VALUES ('P1', '正式党员'), ('P2', '预备党员'), ('P3', '减员与调出人员'), ('P4', '流动党员');
INSERT IGNORE INTO S_Portal_Page_Define (PageID, PageName, Description, Porder) VALUES
  ('5a0c0017-0000-4000-8000-000000000001', '党员数据交换', '/datamove/Index.do?SystemId=2000', 40),
  ('5a0c0017-0000-4000-8000-000000000002', '干部数据交换', '/gbdatamove/Index.do?SystemId=1011', 41),
  ('5a0c0017-0000-4000-8000-000000000003', '离线消息包', '/datamoveobbevik/Index.do?SystemId=2000', 42);
-- the table XML import (信息表导入): trainings A11, and the procedure run for each person imported
INSERT IGNORE INTO s_InfsetDefine (TblCod, TableDsc, GrpCod, IsSingleRecord) VALUES ('A11', '培训信息', 'A', 0);
INSERT INTO s_ProduceList (ProduceID, TblName, PName) SELECT 'A11', 'A11', 'synA01' FROM DUAL
  WHERE NOT EXISTS (SELECT 1 FROM s_ProduceList WHERE ProduceID = 'A11');
-- trips abroad (A12): the info set and the fields its import file carries, for the cadre systems
INSERT IGNORE INTO s_InfsetDefine (TblCod, TableDsc, GrpCod, IsSingleRecord) VALUES ('A12', '出国（境）情况', 'A', 0);
INSERT IGNORE INTO s_FieldsDefine (ID, TblCod, FldCod, FldCpt, FldTyp, FieldLength, IsPrim) VALUES
  ('d4a12000-0000-4000-8000-000000000000', 'A12', 'A00', '人员主键', 'C', 36, 1),
  ('d4a12000-0000-4000-8000-000000000001', 'A12', 'A1201', '国家（地区）', 'C', 200, 0),
  ('d4a12000-0000-4000-8000-000000000002', 'A12', 'A1237', '出国（境）时间', 'C', 50, 0),
  ('d4a12000-0000-4000-8000-000000000003', 'A12', 'A1217', '出国（境）事由', 'C', 200, 0),
  ('d4a12000-0000-4000-8000-000000000004', 'A12', 'BJXA1212', '所去地区', 'C', 200, 0),
  ('d4a12000-0000-4000-8000-000000000005', 'A12', 'BJXA1201', '国家（地区）代码', 'C', 200, 0);
INSERT IGNORE INTO S_FieldDefine_SysID (S_FieldDefineID, SystemID, ID)
  SELECT ID, s.SystemID, INSERT(ID, 15, 4, s.SystemID) FROM s_FieldsDefine, (SELECT 1011 SystemID UNION SELECT 1013) s WHERE ID LIKE 'd4a12000-0000-4000-8000-%';
