/*
 * Builds and sends outgoing data bags. The first constructor refuses to start while an earlier
 * send or received index with systemid 1011 is unfinished. It then creates a MessageSendIndex row
 * in one transaction and links unlinked queue messages to it in Message_Index_R, 1000 per pass,
 * taking them from Z_ReceiveQueue for BN and from Z_SendQueue otherwise. The second constructor
 * reloads an existing index by Guid. SendMessage then records the send time and state, marks the
 * index complete when no messages were linked, and packages the data through BagMessage into a
 * folder named after the index.
 */
using System;
using System.Linq;
using System.Data.SqlClient;
using System.Configuration;
using System.Data;
using ICSharpCode.SharpZipLib.Zip;

namespace SolraDex.GBXXGL.Data.DataMoveObbevik
{
    public class MessageSendIndex
    {
        public SqlTransaction ObjTransaction
        {
            get { return objTransaction; }
            set { objTransaction = value; }
        }
        public SqlConnection ObjConnection
        {
            get { return objConnection; }
            set { objConnection = value; }
        }
        public Guid Index
        {
            get { return index; }
            set { index = value; }
        }
        public string ReceiveTime
        {
            get { return receiveTime; }
            set { receiveTime = value; }
        }
        public string SendTime
        {
            get { return sendTime; }
            set { sendTime = value; }
        }
        public string CompleteTime
        {
            get { return completeTime; }
            set { completeTime = value; }
        }
        public string OperateUser
        {
            get { return operateUser; }
            set { operateUser = value; }
        }
        public IndexState State
        {
            get { return state; }
            set { state = value; }
        }
        public AppVariable.SystemType SystemType
        {
            get { return systemType; }
            set { systemType = value; }
        }

        private SqlTransaction objTransaction;
        private SqlConnection objConnection;
        private Guid index;
        private string receiveTime;
        private string sendTime;
        private string completeTime;
        private string operateUser = "";
        private IndexState state = IndexState.AlreadyBuild;
        private AppVariable.SystemType systemType;

        public int Error = 0;

        public MessageSendIndex(AppVariable.SystemType systemType)
        {
            this.systemType = systemType;
            // CheckSend runs before the connection is opened, so a blocked build throws without
            // starting a transaction.
            CheckSend();
            SqlConnection ObjConn = new SqlConnection(ConfigurationSettings.AppSettings["DBConStr"]);
            ObjConn.Open();
            SqlTransaction ObjTrans = ObjConn.BeginTransaction();
            try
            {
                this.index = Guid.NewGuid();
                this.objTransaction = ObjTrans;
                this.objConnection = ObjConn;
                this.state = IndexState.AlreadyBuild;
                this.receiveTime = System.DateTime.Now.ToString();
                if (this.systemType == AppVariable.SystemType.BN)
                {
                    // The state is written as the enum's number through GetHashCode. sendTime and
                    // completeTime are still null, and null concatenates as an empty string, so
                    // both columns receive ''. id is max(id)+1, or 1 when the table is empty.
                    string sql = " insert into  MessageSendIndex([Index],id,ReceiveTime,SendTime,State,OperateUser,CompleteTime,Systemid)  select '" + this.index.ToString() + "', isnull(max(id),0)+1  ,'" + this.receiveTime + "','" + this.sendTime + "'," + this.state.GetHashCode() + ",'" + this.operateUser + "','" + this.completeTime + "',1011 from MessageSendIndex";
                    this.ExecuteQuery(sql);

                    // The count runs through DataSource on another connection, outside this
                    // transaction. The pass count is the count divided by 1000, rounded up: 2500
                    // rows give 2 with remainder 500, so 3 passes; 2000 give 2; 0 gives none. The
                    // count covers every row in the queue, so some passes may find nothing left
                    // and insert no rows.
                    int n = int.Parse(DataSource.ExecuteScalar("select count(*) from z_receivequeue") + "");
                    if ((n % 1000) == 0)
                    {
                        n = n / 1000;
                    }
                    else
                    {
                        n = (n / 1000) + 1;
                    }
                    for (int i = 0; i < n; i++)
                    {
                        // Every pass takes rows 1 to 1000 of those still unlinked, ordered by
                        // msgorder. Rows linked by an earlier pass drop out of the NOT IN
                        // subquery, so the same range reaches the next 1000. Only systemid 1011,
                        // 2, 3 and 5010 are linked.
                        sql = "insert into Message_Index_R (msgid,[index],state) select  msgid,'" + this.index.ToString() + "',1 from (select row_number() over(order by msgorder) as a,s.* from z_receivequeue s where s.msgid not in (select msgid from Message_Index_R) and (s.systemid = 1011 or s.systemid = 2 or s.systemid = 3 or s.systemid = 5010)) d where d.a between 1 and 1000";
                        this.ExecuteQuery(sql);
                    }
                }
                else
                {
                  // Builds the same index row as the BN branch; only the source queue that is
                  // counted and linked differs.
                  string  sql = " insert into  MessageSendIndex([Index],id,ReceiveTime,SendTime,State,OperateUser,CompleteTime,SystemID)  select '" + this.index.ToString() + "', isnull(max(id),0)+1  ,'" + this.receiveTime + "','" + this.sendTime + "'," + this.state.GetHashCode() + ",'" + this.operateUser + "','" + this.completeTime + "',1011 from MessageSendIndex";
                    this.ExecuteQuery(sql);
                    int n = int.Parse(DataSource.ExecuteScalar("select count(*) from z_sendqueue") + "");
                    if ((n % 1000) == 0)
                    {
                        n = n / 1000;
                    }
                    else
                    {
                        n = (n / 1000) + 1;
                    }
                   
                    for (int i = 0; i < n; i++)
                    {
                        sql = "insert into Message_Index_R (msgid,[index],state)select  msgid,'" + this.index.ToString() + "',1 from (select row_number() over(order by msgorder) as a,s.* from z_sendqueue s where s.msgid not in (select msgid from Message_Index_R) and (s.systemid = 1011 or s.systemid = 2 or s.systemid = 3 or s.systemid = 5010)) d where d.a between 1  and  1000  ";
                        this.ExecuteQuery(sql);
                    }
                }

                this.objTransaction.Commit();
                this.objConnection.Close();
            }
            catch (Exception Exc)
            {
                // The failure path rolls back, so statements that succeeded before the error are
                // undone.
                this.objTransaction.Rollback();
                this.objConnection.Close();
                throw new Exception("初始化索引失败,错误原因:" + Exc.Message.ToString());
            }
        }

        /// <summary>
        /// Each select runs on its own connection. The method throws when any send index with
        /// systemid 1011 is not in state 3, or any received index with systemid 1011 is not in
        /// state 5.
        /// </summary>
        private void CheckSend()
        {

            DataTable tb = DataSource.ExecuteQuery("select * from  MessageSendIndex where State <>3 and Systemid =1011");
            if (tb.Rows.Count > 0)
            {
                throw new Exception("上次生成的消息记录未收到回执,不能再生成新的数据包");
            }
            tb = DataSource.ExecuteQuery(" select * from MessageReceiveIndex where state <>5 and Systemid =1011");

            if (tb.Rows.Count > 0)
            {

                throw new Exception("接受到的消息未执行,需要先执行之后再生成回执包");
            }

        }

        private string GetUserName()
        {

            return "";

        }

        /// <summary>
        /// Runs on the connection and transaction opened by the first constructor. It can only work
        /// before that constructor commits and closes them.
        /// </summary>
        private void ExecuteQuery(string sql)
        {
            System.Data.SqlClient.SqlCommand cmd = new SqlCommand(sql, this.objConnection, this.ObjTransaction);
            cmd.ExecuteNonQuery();
        }

        /// <summary>
        /// Opens no transaction, so ObjConnection stays unset. When no row matches, the fields keep
        /// their defaults, including state AlreadyBuild, and are not taken from the argument.
        /// </summary>
        public MessageSendIndex(Guid index, AppVariable.SystemType systemType)
        {
            this.systemType = systemType;
            string sql = " select * from MessageSendIndex where [index]='" + index.ToString() + "'";
            System.Data.DataTable tb = DataSource.ExecuteQuery(sql);
            if (tb.Rows.Count > 0)
            {
                this.index = new Guid(tb.Rows[0]["index"].ToString());
                this.receiveTime = tb.Rows[0]["receiveTime"].ToString();
                this.sendTime = tb.Rows[0]["sendTime"].ToString();
                this.operateUser = tb.Rows[0]["operateUser"].ToString();
                // Enum.Parse accepts the stored numeric text, so a state column of "2" maps to the
                // IndexState member whose value is 2.
                this.state = (IndexState)Enum.Parse(typeof(IndexState), tb.Rows[0]["state"].ToString());
                this.completeTime = tb.Rows[0]["completeTime"].ToString();
            }

        }

        /// <summary>
        /// Both updates run on their own connections without a shared transaction. The state is
        /// first set to AlreadySend's number.
        /// </summary>
        public string SendMessage(string path)
        {
            this.sendTime = System.DateTime.Now.ToString();
            this.State = IndexState.AlreadySend;
            string sql = " update MessageSendIndex set sendtime='" + this.sendTime + "',state=" + this.state.GetHashCode() + " where [index]='" + this.index.ToString() + "'";
            DataSource.ExecuteNonQuery(sql);
            System.Data.DataTable mTB = DataSource.ExecuteQuery("select * from  Message_Index_R where [index]='" + this.index.ToString() + "'");
            // When no Message_Index_R row links to this index, the state just written is
            // overwritten with AlreadyComplate's number.
            if (mTB.Rows.Count == 0)
            {
                sql = "update MessageSendIndex set state=" + IndexState.AlreadyComplate.GetHashCode() + " where [index]='" + index.ToString() + "'";
                DataSource.ExecuteNonQuery(sql);
            }
            return this.SendMessageBag(path);
        }

        /// <summary>
        /// The hashtable maps each name in fileNames to its input. MessageReceiveIndex gets a query
        /// for the row with the highest id among systemid 1011, MessageSendIndex gets the index
        /// text, and Message gets the system type. BagMessage's result string is returned
        /// unchanged.
        /// </summary>
        public string SendMessageBag(string path)
        {
            string sql = " select  *  from  MessageReceiveIndex where id =( select isnull(max(id),0) from MessageReceiveIndex where systemid = 1011) ";
            // path must end with a separator, because the index and a backslash are appended
            // directly. For example, "out\" becomes "out\" followed by the index text and "\".
            path = path + this.index.ToString() + @"\";
            System.Collections.Hashtable ht = new System.Collections.Hashtable();
            ht.Add("MessageReceiveIndex", sql);
            sql = this.index.ToString();
            ht.Add("MessageSendIndex", sql);
            ht.Add("Message", this.systemType);
            string[] fileNames = "Message,MessageSendIndex,MessageReceiveIndex".Split(',');
            BagMessage bag = new BagMessage(ht, fileNames, path);
            string result = bag.RarBag();
            return result;
        }

        public void ChangeState()
        {
        }
    }
}
