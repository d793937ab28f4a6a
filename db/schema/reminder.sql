-- Reminders (002/021): a reminder selects records through a query template and may show them
-- through a display template; it is switched on per node and given to users; running it writes
-- notices (Rmd_Notify) that the popup list shows. Guid columns are CHAR(36). The shared tables read
-- here (query and display templates, user settings, A01/B01/D01) are created only if missing, with
-- the columns read here, in db/seed/reminder.sql, which runs after every schema file.
CREATE TABLE IF NOT EXISTS Rmd_Reminder (ReminderID CHAR(36) NOT NULL PRIMARY KEY, ReminderName VARCHAR(200), SystemID VARCHAR(10));
CREATE TABLE IF NOT EXISTS Rmd_Reminder_Setting (ReminderID CHAR(36) NOT NULL, NodeID CHAR(36) NOT NULL, IsOnUse TINYINT(1) NOT NULL DEFAULT 1,
  PRIMARY KEY (ReminderID, NodeID));
CREATE TABLE IF NOT EXISTS BAP_User_Reminder_R (UserID CHAR(36) NOT NULL, ReminderID CHAR(36) NOT NULL, PRIMARY KEY (UserID, ReminderID));
CREATE TABLE IF NOT EXISTS Rmd_Notify (NotifyID CHAR(36) NOT NULL PRIMARY KEY, UserID CHAR(36), ReminderID CHAR(36), NotifyText VARCHAR(1000),
  ProcessUrl VARCHAR(500), BeginTime DATETIME(3), EndTime DATETIME(3), EventType INT DEFAULT 0, State INT DEFAULT 1, KEY (UserID));
CREATE TABLE IF NOT EXISTS Rmd_Reminder_Query_R (ReminderID CHAR(36) NOT NULL PRIMARY KEY, TemplateID CHAR(36), KEY (TemplateID));
CREATE TABLE IF NOT EXISTS Rmd_Reminder_Display (ReminderID CHAR(36) NOT NULL PRIMARY KEY, DisplayID CHAR(36));

-- the database clock the notice list compares with
CREATE FUNCTION IF NOT EXISTS GetCurDate() RETURNS DATETIME(3) NOT DETERMINISTIC RETURN NOW(3);
