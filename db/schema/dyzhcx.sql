-- Combined party query (005/011): the leader-attention statistics. A group (s_LeadAttention_Group:
-- system "2014"/"2031"/"2032", title, the date last computed, its query-template type) has items
-- (s_LeadAttention_Item: Description = a 5-character code and the name, the table the counts are
-- saved to: D01, A01_P1, A01_P2 or A01_P3); an item counts the records of its query template per
-- organisation (s_LeadAttention_Item_Query_Template_R). s_LeadAttention_Input_* hold the summaries
-- imported from other nodes. Guid columns are CHAR(36). The organisation tables are the party-member
-- part's (see db/seed/daily.sql); query templates and the other shared tables: db/seed/dyzhcx.sql.
CREATE TABLE IF NOT EXISTS s_LeadAttention_Group (GroupID CHAR(36) NOT NULL PRIMARY KEY, GroupName VARCHAR(200), SystemID VARCHAR(10),
  QueryGroupID CHAR(36), StatisticDate DATETIME(3));
CREATE TABLE IF NOT EXISTS s_LeadAttention_Item (ItemKey VARCHAR(100) NOT NULL PRIMARY KEY, GroupID CHAR(36), Description VARCHAR(300),
  SaveToTable VARCHAR(20) DEFAULT 'D01', PIndex INT DEFAULT 0, KEY (GroupID));
CREATE TABLE IF NOT EXISTS s_LeadAttention_Item_Query_Template_R (ItemKey VARCHAR(100) NOT NULL PRIMARY KEY, TemplateID CHAR(36));
CREATE TABLE IF NOT EXISTS s_LeadAttention_D01 (D00 CHAR(36), NodeID CHAR(36), ItemKey VARCHAR(100), StatisticValues INT DEFAULT 0, KEY (ItemKey, D00));
CREATE TABLE IF NOT EXISTS s_LeadAttention_A01_P1 LIKE s_LeadAttention_D01;
CREATE TABLE IF NOT EXISTS s_LeadAttention_A01_P2 LIKE s_LeadAttention_D01;
CREATE TABLE IF NOT EXISTS s_LeadAttention_A01_P3 LIKE s_LeadAttention_D01;
CREATE TABLE IF NOT EXISTS s_LeadAttention_Input_NodeTree (NodeID CHAR(36) NOT NULL PRIMARY KEY, NodeName VARCHAR(200), ParentID CHAR(36), D00 CHAR(36));
CREATE TABLE IF NOT EXISTS s_LeadAttention_Input_D01 (NodeID CHAR(36), ItemKey VARCHAR(100), StatisticValues INT DEFAULT 0, KEY (NodeID, ItemKey));
CREATE TABLE IF NOT EXISTS s_LeadAttention_Input_A01_P1 LIKE s_LeadAttention_Input_D01;
CREATE TABLE IF NOT EXISTS s_LeadAttention_Input_A01_P2 LIKE s_LeadAttention_Input_D01;
CREATE TABLE IF NOT EXISTS s_LeadAttention_Input_A01_P3 LIKE s_LeadAttention_Input_D01;
-- a user's display template per record group (ReCheckAction)
CREATE TABLE IF NOT EXISTS Bap_User_Grp_DisplayTemplate_R (UserID CHAR(36) NOT NULL, SystemID VARCHAR(10) NOT NULL, GrpCod VARCHAR(20) NOT NULL,
  DisplayTemplateID CHAR(36), PRIMARY KEY (UserID, SystemID, GrpCod));

DELIMITER //
-- Recounts every item of a group for every organisation: the records of the item's template that
-- belong to the organisation or to an organisation below it (persons by A01.BJXA0112, units through
-- D01_B01_R, organisations themselves), and stamps the group's date.
CREATE OR REPLACE PROCEDURE Dyzhcx_ComputeByGroupID(IN GroupID VARCHAR(40))
BEGIN
  DECLARE done INT DEFAULT 0;
  DECLARE k, tbl, mt, mf, grp VARCHAR(200);
  DECLARE js, ws LONGTEXT;
  DECLARE c CURSOR FOR
    SELECT i.ItemKey, IFNULL(NULLIF(i.SaveToTable, ''), 'D01'), t.MainTable, t.MainField, IFNULL(t.JoinSQL, ''),
           IFNULL(NULLIF(t.WhereSQL, ''), '1=1'), UPPER(LEFT(t.MainField, 1))
    FROM s_LeadAttention_Item i JOIN s_LeadAttention_Item_Query_Template_R r ON r.ItemKey = i.ItemKey
    JOIN BAP_QUERY_TEMPLATE t ON t.TemplateID = r.TemplateID WHERE i.GroupID = GroupID;
  DECLARE CONTINUE HANDLER FOR NOT FOUND SET done = 1;
  OPEN c;
  l: LOOP
    FETCH c INTO k, tbl, mt, mf, js, ws, grp;
    IF done THEN LEAVE l; END IF;
    IF tbl NOT IN ('D01', 'A01_P1', 'A01_P2', 'A01_P3') THEN SET tbl = 'D01'; END IF;
    SET @k = k, @under = '(SELECT h.DmCod FROM PartyMana_Hiber h WHERE h.DmParentCod = d.D00 UNION SELECT d.D00)';
    SET @q = CONCAT('DELETE FROM s_LeadAttention_', tbl, ' WHERE ItemKey = ?');
    PREPARE s FROM @q; EXECUTE s USING @k; DEALLOCATE PREPARE s;
    SET @org = CASE grp WHEN 'A' THEN CONCAT(mt, '.BJXA0112 IN ', @under)
                        WHEN 'B' THEN CONCAT(mt, '.B00 IN (SELECT x.B00 FROM D01_B01_R x WHERE x.D00 IN ', @under, ')')
                        ELSE CONCAT(mt, '.', mf, ' IN ', @under) END;
    SET @q = CONCAT('INSERT INTO s_LeadAttention_', tbl, ' (D00, NodeID, ItemKey, StatisticValues) SELECT d.D00, ',
      '(SELECT MIN(n.NodeID) FROM D01_Node_R n WHERE n.D00 = d.D00), ?, (SELECT COUNT(DISTINCT ', mt, '.', mf, ') FROM ', mt, ' ', js,
      ' WHERE (', ws, ') AND ', @org, ') FROM D01 d');
    PREPARE s FROM @q; EXECUTE s USING @k; DEALLOCATE PREPARE s;
  END LOOP;
  CLOSE c;
  UPDATE s_LeadAttention_Group g SET g.StatisticDate = NOW(3) WHERE g.GroupID = GroupID;
END//
-- The 2031 and 2032 pages' groups are counted the same way.
CREATE OR REPLACE PROCEDURE Dyzhcx2031_ComputeByGroupID(IN GroupID VARCHAR(40)) BEGIN CALL Dyzhcx_ComputeByGroupID(GroupID); END//
CREATE OR REPLACE PROCEDURE Dyzhcx2032_ComputeByGroupID(IN GroupID VARCHAR(40)) BEGIN CALL Dyzhcx_ComputeByGroupID(GroupID); END//
DELIMITER ;
