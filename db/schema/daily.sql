-- Daily reports (029/039) and the party-organisation tree their tree action browses (029/011 Organ):
-- the functions those queries call. The tables they read belong to other parts (report groups:
-- formdesign.sql; organisations: the party-member part), so db/seed/daily.sql, which runs after
-- every schema file, creates them only if missing and adds the columns read here.
-- PartyMana_Hiber is the organisation hierarchy: one row per ancestor at distance DmParentLev >= 1;
-- a top organisation has the one row (DmParentCod = zero GUID, DmParentLev = 0).

DELIMITER //
-- Level of an organisation: 1 for a top one, one more per ancestor.
CREATE FUNCTION IF NOT EXISTS GetOrgLev(p_dmcod VARCHAR(40)) RETURNS INT READS SQL DATA
  RETURN (SELECT IFNULL(MAX(DmParentLev), 0) + 1 FROM PartyMana_Hiber WHERE DmCod = p_dmcod)//
-- 1 when the organisation has a direct child organisation.
CREATE FUNCTION IF NOT EXISTS OrganhasChild(p_nodeid VARCHAR(40), p_dmcod VARCHAR(40)) RETURNS INT READS SQL DATA
  RETURN EXISTS (SELECT 1 FROM PartyMana_Hiber WHERE DmParentCod = p_dmcod AND DmParentLev = 1)//
-- 1 when node p_child lies below node p_parent in Z_NodeTree.
CREATE FUNCTION IF NOT EXISTS IsParentChildNode(p_parent VARCHAR(40), p_child VARCHAR(40)) RETURNS INT READS SQL DATA
BEGIN
  DECLARE cur VARCHAR(40);
  DECLARE n INT DEFAULT 0;
  SELECT ParentID INTO cur FROM Z_NodeTree WHERE NodeID = p_child;
  WHILE cur IS NOT NULL AND n < 100 DO
    IF cur = p_parent THEN RETURN 1; END IF;
    SET cur = (SELECT ParentID FROM Z_NodeTree WHERE NodeID = cur);
    SET n = n + 1;
  END WHILE;
  RETURN 0;
END//
DELIMITER ;
