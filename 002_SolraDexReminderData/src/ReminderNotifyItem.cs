/*
 * Carries one notification for ReminderNotify.WriteNotify: its text, the recipient user IDs, and
 * an optional reminder ID, processing link, begin and end times and item type. Every string field
 * starts as an empty string. WriteNotify reads an empty reminder ID as SQL null, an empty begin
 * time as the current database date and an empty end time as no end. The item type starts as
 * Normal. The three constructors fill different subsets of these fields.
 */
using System;
using System.Collections.Generic;

namespace SolraDex.Reminder.Data
{
    /// <summary>
    /// 自定义提醒消息
    /// </summary>
    public class ReminderNotifyItem
    {
        /// <summary>
        /// Stores the caller's list itself, not a copy, so later AddUser and RemoveUser calls
        /// change that same list; a null list is accepted and makes AddUser throw.
        /// </summary>
        public ReminderNotifyItem(string notifyText, List<string> userIDs)
        {
            _notifyText = notifyText;
            _userIDs = userIDs;
        }

        public ReminderNotifyItem(string notifyText, List<string> userIDs, string reminderID, string processUrl)
        {
            _notifyText = notifyText;
            _userIDs = userIDs;
            _processUrl = processUrl;
            _reminderID = reminderID;
        }

        /// <summary>
        /// This overload leaves ReminderID empty, which WriteNotify turns into a SQL null.
        /// </summary>
        public ReminderNotifyItem(string notifyText, List<string> userIDs, string processUrl, string beginTime, string endTime, ItemType itemType)
        {
            _notifyText = notifyText;
            _userIDs = userIDs;
            _processUrl = processUrl;
            _beginTime = beginTime;
            _endTime = endTime;
            _itemType = itemType;
        }


        private List<string> _userIDs;

        /// <summary>
        /// 提醒消息接收者ID列表
        /// </summary>
        public List<string> UserIDs
        {
            get { return _userIDs; }
            set { _userIDs = value; }
        }

        private string _notifyText = "";

        /// <summary>
        /// 提醒消息文本
        /// </summary>
        public string NotifyText
        {
            get { return _notifyText; }
            set { _notifyText = value; }
        }

        private string _reminderID = "";

        /// <summary>
        /// 提醒ID
        /// </summary>
        public string ReminderID
        {
            get { return _reminderID; }
            set { _reminderID = value; }
        }

        private string _processUrl = "";

        /// <summary>
        /// 处理链接
        /// </summary>
        public string ProcessUrl
        {
            get { return _processUrl; }
            set { _processUrl = value; }
        }

        private string _beginTime = "";

        /// <summary>
        /// 生效起始时间 为空或者null表示立即生效
        /// </summary>
        public string BeginTime
        {
            get { return _beginTime; }
            set { _beginTime = value; }
        }

        private string _endTime = "";

        /// <summary>
        /// 生效截止时间 为空或者null表示永久生效
        /// </summary>
        public string EndTime
        {
            get { return _endTime; }
            set { _endTime = value; }
        }

        private ItemType _itemType = ItemType.Normal;

        /// <summary>
        /// 消息类型
        /// </summary>
        public ItemType ItemType
        {
            get { return _itemType; }
            set { _itemType = value; }
        }

        /// <summary>
        /// 添加接收者
        /// </summary>
        /// <param name="userID"></param>
        public void AddUser(string userID)
        {
            // Adds only IDs not yet in the list; duplicates passed in through a constructor or the
            // setter are kept.
            if (!_userIDs.Contains(userID))
            {
                _userIDs.Add(userID);
            }
        }

        /// <summary>
        /// 移除接收者
        /// </summary>
        /// <param name="userID"></param>
        public void RemoveUser(string userID)
        {
            // Removes the first matching entry, if any; absent IDs are ignored.
            _userIDs.Remove(userID);
        }
    }
}
