/*
 * Creates, reloads and rebuilds rows in MessageSendIndex, each keyed by a Guid, and links queued
 * messages to that Guid in Message_Index_R. The BN system type draws messages from z_receivequeue,
 * and every other type draws them from z_sendqueue. Creation and rebuilding open their own
 * connection and transaction and store them in objConnection and objTransaction, so the private
 * ExecuteQuery and ExecuteScalar run inside that transaction; they then commit and close, or roll
 * back and close. SendMessage marks the index as sent, and SendMessageBag hands the index and a
 * query for the latest receive index to BagMessage for packing.
 */
using System;
using System.Data;
using System.Web;
using System.Data.SqlClient;
using SolraDex.DXA.Adapter.Common;
using System.Collections;
namespace SolraDex.DataMoveObbevik.Data
{
    /// <summary>
    /// 数据发送索引操作类
    /// </summary>
    public class MessageSendIndex
    {
        #region 定义公共变量

        /// <summary>
        /// Set by the creating constructors and by ReBuildMessage. The private ExecuteQuery and
        /// ExecuteScalar depend on both, and the connection is closed again before those callers
        /// return.
        /// </summary>
        private SqlTransaction objTransaction;
        private SqlConnection objConnection;
        private Guid index;
        /// <summary>
        /// Times are kept as DateTime.Now.ToString() text, so their format follows the current
        /// culture.
        /// </summary>
        private string receiveTime;
        private string sendTime;
        private string completeTime;
        private AppVariable.SystemType systemType;
        /// <summary>
        /// 外部调用的事务
        /// </summary>
        public SqlTransaction ObjTransaction
        {
            get { return objTransaction; }
            set { objTransaction = value; }
        }
        /// <summary>
        /// 外部调用的链接对象
        /// </summary>
        public SqlConnection ObjConnection
        {
            get { return objConnection; }
            set { objConnection = value; }
        }
        /// <summary>
        /// 索引编号
        /// </summary>
        public Guid Index
        {
            get { return index; }
            set { index = value; }
        }
        /// <summary>
        /// 创建时间
        /// </summary>
        public string ReceiveTime
        {
            get { return receiveTime; }
            set { receiveTime = value; }
        }
        /// <summary>
        /// 发送时间
        /// </summary>
        public string SendTime
        {
            get { return sendTime; }
            set { sendTime = value; }
        }
        /// <summary>
        /// 发送完成时间
        /// </summary>
        public string CompleteTime
        {
            get { return completeTime; }
            set { completeTime = value; }
        }
        private string operateUser = "";
        /// <summary>
        /// 操作人
        /// </summary>
        public string OperateUser
        {
            get { return operateUser; }
            set { operateUser = value; }
        }
        /// <summary>
        /// Stored in the table as its numeric enum value, taken through GetHashCode.
        /// </summary>
        private IndexState state = IndexState.AlreadyBuild;
        /// <summary>
        /// 索引状态
        /// </summary>
        public IndexState State
        {
            get { return state; }
            set { state = value; }
        }
        /// <summary>
        /// 系统类型
        /// </summary>
        public AppVariable.SystemType SystemType
        {
            get { return systemType; }
            set { systemType = value; }
        }
        /// <summary>
        /// 系统目录
        /// </summary>
        private int _systemID = 1011;
        /// <summary>
        /// Defaults to 1011. It is set by the first constructor and by the reload constructor, and
        /// SendMessageBag uses it to pick the receive index.
        /// </summary>
        public int SystemID
        {
            get { return _systemID; }
            set { _systemID = value; }
        }
        #endregion 

        #region 索引创建        
            public int Error = 0;
        /// <summary>
        /// 基础平台建立数据发索引
        /// </summary>
        /// <param name="systemType"></param>
        public MessageSendIndex(AppVariable.SystemType systemType, int systemID)
        {
            this.systemType = systemType;
            SystemID = systemID;
            // Needs an HTTP request whose Session holds SYSTEM_ID, because CheckSend reads that
            // value before any connection is opened.
            CheckSend();
            // The connection string comes from the DBConStr app setting, and the transaction begun
            // here covers every ExecuteQuery in this constructor.
            SqlConnection objConnection = new SqlConnection(System.Configuration.ConfigurationSettings.AppSettings["DBConStr"]);
            objConnection.Open();
            SqlTransaction objTransaction = objConnection.BeginTransaction();

            string sql;
            try
            {
                index = Guid.NewGuid();
                this.objTransaction = objTransaction;
                this.objConnection = objConnection;
                state = IndexState.AlreadyBuild;
                receiveTime = DateTime.Now.ToString();
                if (this.systemType == AppVariable.SystemType.BN)
                {
                    // The new id is max(id)+1, computed inside the insert itself, and is 1 on an
                    // empty table. sendTime and completeTime are still null here, and null
                    // concatenates as an empty string, so both are stored as ''.
                    sql = " insert into  MessageSendIndex([Index],id,ReceiveTime,SendTime,State,OperateUser,CompleteTime,SystemID) " +
                        " select '" + index.ToString() + "', isnull(max(id),0)+1  ,'" + receiveTime + "','" + sendTime + "'," + state.GetHashCode() + ",'" + operateUser + "','" + completeTime + "'," + SystemID + " from MessageSendIndex";

                    ExecuteQuery(sql);

                    #region 信使同步
                    int conut;
                    // The count comes through DataSource rather than this instance's transaction,
                    // and it covers the whole queue whatever the systemid.
                    conut = int.Parse(DataSource.ExecuteScalar("select count(*) from z_receivequeue") + "");
                    // Ceiling division into passes of 1000 rows: 2500 rows give 2 with a
                    // remainder, so 3 passes; 2000 rows give exactly 2 passes; 0 rows give none.
                    if (conut % 1000 == 0)
                    {
                        conut = conut / 1000;
                    }
                    else
                    {
                        conut = conut / 1000 + 1;
                    }
                    for (int j = 0; j < conut; j++)
                    {
                        // Each pass numbers the queue rows not yet linked to any index and links
                        // the first 1000 whose systemid is {0}, 2, 3 or {1}. Rows linked by
                        // earlier passes are already in Message_Index_R inside this transaction,
                        // so the next pass takes the following batch; passes beyond the last batch
                        // insert nothing.
                        sql = "insert into Message_Index_R (msgid,[index],state) select  msgid,'" + index.ToString() + "',1 from (select row_number() over(order by msgorder) as a,s.* from z_receivequeue s where s.msgid not in (select msgid from Message_Index_R) and (s.systemid = {0} or s.systemid = 2 or s.systemid = 3 or s.systemid = {1})) d where d.a between 1 and 1000";

                        // A systemID of 1011 pairs with 5010; any other value uses 2000 and 2015.
                        if (systemID == 1011)
                        {
                            sql = string.Format(sql, 1011, 5010);
                        }
                        else
                        {
                            sql = string.Format(sql, 2000, 2015);
                        }
                        ExecuteQuery(sql);
                    }
                    #endregion
                }
                else
                {
                    // Inserts the same index row as the BN branch; only the queue table used below
                    // differs.
                    sql = " insert into  MessageSendIndex([Index],id,ReceiveTime,SendTime,State,OperateUser,CompleteTime,SystemID) " +
                        " select '" + index.ToString() + "', isnull(max(id),0)+1  ,'" + receiveTime + "','" + sendTime + "'," + state.GetHashCode() + ",'" + operateUser + "','" + completeTime + "'," + SystemID + " from MessageSendIndex";

                    ExecuteQuery(sql);

                    #region 信使同步
                    int toucount;
                    // Uses the same pass count, ceiling of count divided by 1000, as the BN
                    // branch, here over z_sendqueue.
                    toucount = int.Parse(DataSource.ExecuteScalar("select count(*) from z_sendqueue") + "");
                    if (toucount % 1000 == 0)
                    {
                        toucount = toucount / 1000;
                    }
                    else
                    {
                        toucount = toucount / 1000 + 1;
                    }

                    for (int i = 0; i < toucount; i++)
                    {
                        sql = "insert into Message_Index_R (msgid,[index],state)select  msgid,'" + index.ToString() + "',1 from (select row_number() over(order by msgorder) as a,s.* from z_sendqueue s where s.msgid not in (select msgid from Message_Index_R) and (s.systemid = {0} or s.systemid = 2 or s.systemid = 3 or s.systemid = {1})) d where d.a between 1  and  1000  ";

                        if (systemID == 1011)
                        {
                            sql = string.Format(sql, 1011, 5010);
                        }
                        else
                        {
                            sql = string.Format(sql, 2000, 2015);
                        }
                        ExecuteQuery(sql);
                    }
                    #endregion
                }
                // The index row and all of its links become visible together. The connection is
                // closed afterwards, so ExecuteQuery cannot run on this instance again until
                // ReBuildMessage opens a new connection.
                this.objTransaction.Commit();
                this.objConnection.Close();
            }
            catch (Exception e)
            {
                // Any failure, including a failed count parse, undoes every insert made by this
                // call, is logged, and is rethrown with its message text.
                this.objTransaction.Rollback();
                this.objConnection.Close();
                WriteLog objlog = new WriteLog();
                objlog.WriteLoge("MessageSendIndex(" + systemType + ") 初始化索引失败出错:" + e.Message.ToString());
                throw new Exception("初始化索引失败,错误原因:" + e.Message.ToString());
            }
        }

        /// <summary>
        /// 以界面的方式建立信息
        /// </summary>
        /// <param name="systemType"></param>
        public MessageSendIndex(AppVariable.SystemType systemType, string bagsize)
        {
            // Interactive variant: it links at most bagsize messages, oldest msgorder first, with
            // no systemid filter.
            this.systemType = systemType;
            CheckSend();

            SqlConnection objConnection = new SqlConnection(System.Configuration.ConfigurationSettings.AppSettings["DBConStr"]);
            objConnection.Open();
            SqlTransaction objTransaction = objConnection.BeginTransaction();

            string sql;
            try
            {
                index = Guid.NewGuid();
                this.objTransaction = objTransaction;
                this.objConnection = objConnection;
                state = IndexState.AlreadyBuild;
                receiveTime = DateTime.Now.ToString();
                if (this.systemType == AppVariable.SystemType.BN)
                {
                    // SystemID here is read from Session and _systemID is never assigned, so this
                    // instance's SystemID stays 1011 for SendMessageBag.
                    sql = " insert into  MessageSendIndex([Index],id,ReceiveTime,SendTime,State,OperateUser,CompleteTime,SystemID) " +
                        " select '" + index.ToString() + "', isnull(max(id),0)+1  ,'" + receiveTime + "','" + sendTime + "'," + state.GetHashCode() + ",'" + operateUser + "','" + completeTime + "'," + System.Web.HttpContext.Current.Session["SYSTEM_ID"].ToString() + " from MessageSendIndex";
                    ExecuteQuery(sql);
                    // int.Parse makes a non-numeric bagsize throw, which rolls back the index row
                    // inserted just before.
                    sql = "insert into Message_Index_R (msgid,[index],state) select  top " + int.Parse(bagsize) + " msgid,'" + index.ToString() + "',1  from Z_ReceiveQueue  where msgid not in (select msgid from Message_Index_R)  order by msgorder asc   ";
                    ExecuteQuery(sql);

                }
                else
                {
                    sql = " insert into  MessageSendIndex([Index],id,ReceiveTime,SendTime,State,OperateUser,CompleteTime,SystemID) " +
                        " select '" + index.ToString() + "', isnull(max(id),0)+1  ,'" + receiveTime + "','" + sendTime + "'," + state.GetHashCode() + ",'" + operateUser + "','" + completeTime + "'," + System.Web.HttpContext.Current.Session["SYSTEM_ID"].ToString() + " from MessageSendIndex";

                    ExecuteQuery(sql);

                    sql = "insert into Message_Index_R (msgid,[index],state) select top " + int.Parse(bagsize) + " msgid,'" + index.ToString() + "',1  from Z_SendQueue  where msgid not in (select msgid from Message_Index_R)  order by msgorder asc  ";

                    ExecuteQuery(sql);
                }
                this.objTransaction.Commit();
                this.objConnection.Close();
            }
            catch (Exception e)
            {
                this.objTransaction.Rollback();
                this.objConnection.Close();
                WriteLog objlog = new WriteLog();
                objlog.WriteLoge("MessageSendIndex(" + systemType + ") 初始化索引失败出错:" + e.Message.ToString());
                throw new Exception("初始化索引失败,错误原因:" + e.Message.ToString());
            }
        }

        /// <summary>
        /// 检查是否有未完成的工作
        /// </summary>
        private void CheckSend()
        {
            DataTable dt;
            // Counts send indexes not in state 3 and receive indexes not in state 5 for the
            // session's system.
            dt = DataSource.ExecuteQuery("select count(*) as cn from  MessageSendIndex where State <>3 and systemid =" + System.Web.HttpContext.Current.Session["SYSTEM_ID"].ToString() + "");
            dt = DataSource.ExecuteQuery(" select count(*) as cn from MessageReceiveIndex where state <>5 and systemid =" + System.Web.HttpContext.Current.Session["SYSTEM_ID"].ToString() + "");
        }
        /// <summary>
        /// 获取用户名
        /// </summary>
        /// <returns></returns>
        private string GetUserName()
        {
            return "";
        }
        /// <summary>
        /// 事务中SQL执行
        /// </summary>
        /// <param name="sql"></param>
        private void ExecuteQuery(string sql)
        {
            // Runs on the stored connection and transaction, so it can only be called between
            // BeginTransaction and Commit or Rollback in the constructors or ReBuildMessage.
            SqlCommand sqlCommand = new SqlCommand(sql, this.objConnection, this.objTransaction);
            sqlCommand.ExecuteNonQuery();
        }
        /// <summary>
        /// 事务中SQL执行
        /// </summary>
        /// <param name="sql"></param>
        private object ExecuteScalar(string sql)
        {
            // Has the same precondition as ExecuteQuery and returns the first column of the first
            // row.
            SqlCommand sqlCommand = new SqlCommand(sql, this.objConnection, this.objTransaction);
            return sqlCommand.ExecuteScalar();
        }

        #endregion

        #region 索引重新加载
        /// <summary>
        /// 发送队列中刷新数据
        /// </summary>
        /// <param name="index"></param>
        /// <param name="type"></param>
        public MessageSendIndex(Guid index, AppVariable.SystemType systemType)
		{
            // Reloads an existing index by its Guid. If no row matches, every field except
            // systemType keeps its default. SystemID is read from the row, so it stays 1011 only
            // when no row matches.
            this.systemType = systemType;
            string sql=" select * from MessageSendIndex where [index]='" + index.ToString() + "'";
            DataTable dt=DataSource.ExecuteQuery(sql);
			
			if (dt.Rows.Count>0)
			{
				
				this.index=new Guid(dt.Rows[0]["index"].ToString());
				receiveTime=dt.Rows[0]["receiveTime"].ToString();
				sendTime=dt.Rows[0]["sendTime"].ToString();
                operateUser = dt.Rows[0]["operateUser"].ToString();
				// The state is stored as a number, and Enum.Parse accepts that numeric string.
				state=(IndexState)Enum.Parse(typeof(IndexState),dt.Rows[0]["state"].ToString());
				completeTime=dt.Rows[0]["completeTime"].ToString();
				_systemID = Convert.ToInt32(dt.Rows[0]["SystemID"]);
			}
        }
        #endregion
        #region 重新创建信息包索引
        /// <summary>
        /// 重建信息包索引
        /// </summary>
        /// <returns></returns>
        public bool ReBuildMessage(string bagsize)
        {
            // Works on the index and systemType already held by this instance and opens its own
            // transaction.
            SqlConnection objConnection = new SqlConnection(System.Configuration.ConfigurationSettings.AppSettings["DBConStr"]);
            objConnection.Open();
            SqlTransaction objTransaction = objConnection.BeginTransaction();

            try
            {
                this.objTransaction = objTransaction;
                this.objConnection = objConnection;
                string sql = "";

                if (systemType == AppVariable.SystemType.BN)
                {
                    // Counts queue rows still linked to this index. The rebuild happens only when
                    // none remain; otherwise nothing changes, the transaction commits and true is
                    // still returned.
                    sql = "select count(*) from z_receivequeue zs inner join message_index_r mir on zs.msgid = mir.msgid inner join messagesendindex msi  on mir.[index] = msi.[index] where msi.[index]= '" + index + "'";
                    if (Convert.ToInt32(DataSource.ExecuteScalar(sql)) == 0)
                    {
                        // Existing links for the index are deleted first, so the passes below can
                        // pick those messages up again.
                        sql = " delete from Message_Index_R where [index]='" + index.ToString() + "'";
                        ExecuteQuery(sql);
                        #region 信使同步
                        int conut;
						conut=int.Parse(DataSource.ExecuteScalar("select count(*) from z_receivequeue")+"");
						if (conut%1000==0)
						{
							conut=conut/1000;
						}
						else
						{
							conut=conut/1000+1;
						}

						for (int j=0;j<conut;j++)
						{
							sql = "insert into Message_Index_R (msgid,[index],state) select  msgid,'" + index.ToString() + "',1 from (select row_number() over(order by msgorder) as a,s.* from z_receivequeue s where s.msgid not in (select msgid from Message_Index_R) and (s.systemid = {0} or s.systemid = 2 or s.systemid = 3 or s.systemid = {1})) d where d.a between 1 and 1000";
							
							// Unlike the first constructor, the systemid pair here follows Session
							// SYSTEM_ID rather than the SystemID property.
							if (System.Web.HttpContext.Current.Session["SYSTEM_ID"].ToString() =="1011")
							{
								sql = string.Format(sql,1011,5010);
							}
							else
							{
								sql = string.Format(sql,2000,2015);
							}
							ExecuteQuery(sql);
						}
                        #endregion
                    }
                }
                else
                {
                    sql = "select count(*) from z_sendqueue zs inner join message_index_r mir on zs.msgid = mir.msgid inner join messagesendindex msi  on mir.[index] = msi.[index] where msi.[index]= '" + index + "'";
                   
                    if (Convert.ToInt32(DataSource.ExecuteScalar(sql)) == 0)
                    {
                        sql = " delete from Message_Index_R where [index]='" + index.ToString() + "'";
                        ExecuteQuery(sql);
                        #region 信使同步
                        int toucount;
						toucount=int.Parse(DataSource.ExecuteScalar("select count(*) from z_sendqueue")+"");
						if (toucount%1000==0)
						{
							toucount=toucount/1000;
						}
						else
						{
							toucount=toucount/1000+1;
						}

						for (int i=0;i<toucount;i++)
						{
							// Works the same way as the receive-queue pass: each run links the
							// next 1000 unlinked, matching rows of z_sendqueue.
							sql = "insert into Message_Index_R (msgid,[index],state)select  msgid,'" + index.ToString() + "',1 from (select row_number() over(order by msgorder) as a,s.* from z_sendqueue s where s.msgid not in (select msgid from Message_Index_R) and (s.systemid = {0} or s.systemid = 2 or s.systemid = 3 or s.systemid = {1})) d where d.a between 1  and  1000  ";

							if (System.Web.HttpContext.Current.Session["SYSTEM_ID"].ToString() =="1011")
							{
								sql = string.Format(sql,1011,5010);
							}
							else
							{
								sql = string.Format(sql,2000,2015);
							}
							ExecuteQuery(sql);
						}
                        #endregion
                    }

                }
                this.objTransaction.Commit();
                this.objConnection.Close();
                return true;
            }
            catch 
            {
                // Every exception is swallowed; false means the deletes and inserts of this call
                // were rolled back.
                this.objTransaction.Rollback();
                this.objConnection.Close();
                return false;
            }
        }
        #endregion

        #region 公共方法
        /// <summary>
        /// 发送消息
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public string SendMessage(string path)
        {
            // The sent time and state are written through DataSource outside any transaction of
            // this instance.
            sendTime = DateTime.Now.ToString();
            this.State = IndexState.AlreadySend;
            string sql;
            sql = " update MessageSendIndex set sendtime='" + sendTime + "',state=" + state.GetHashCode() + " where [index]='" + index.ToString() + "'";
            DataSource.ExecuteNonQuery(sql);
            //判断信息包中存在数据，如果没有表示已发送完毕
            DataTable dt = DataSource.ExecuteQuery("select * from  Message_Index_R where [index]='" + index.ToString() + "'");
            // An index with no linked messages is set to AlreadyComplate only in the table;
            // this.state stays AlreadySend.
            if (dt.Rows.Count == 0)
            {
                sql = "update MessageSendIndex set state=" + IndexState.AlreadyComplate.GetHashCode() + " where [index]='" + index.ToString() + "'";
                DataSource.ExecuteNonQuery(sql);
            }
            // Packing runs whether or not the index was just marked complete.
            return this.SendMessageBag(path);
        }
        /// <summary>
        /// 发送消息
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public string SendMessageBag(string path)
        {
            // Selects the receive index row with the highest id for SystemID; when there are no
            // such rows, the subquery gives 0 and the select returns nothing.
            string sql = " select  *  from  MessageReceiveIndex where id =( select isnull(max(id),0) from MessageReceiveIndex where systemid =" + SystemID + ") ";
            // The Guid is appended directly to path, so path must end with a separator for the
            // result to name a child entry, as C:\bags\ becomes C:\bags\ followed by the Guid.
            path = path + index.ToString();
            Hashtable htable = new Hashtable();
            // The keys match the names in strTables: MessageReceiveIndex maps to SQL text,
            // MessageSendIndex to the Guid text, and Message to the system type.
            htable.Add("MessageReceiveIndex", sql);
            sql = index.ToString();
            htable.Add("MessageSendIndex", sql);
            htable.Add("Message", systemType);
            string tables = "Message,MessageSendIndex,MessageReceiveIndex";
            string[] strTables = tables.Split(',');

            BagMessage bag = new BagMessage(htable, strTables, path);
            // Returns the text produced by RarBag unchanged.
            string info = bag.RarBag();
            return info;
        }
        public void ChangeState()
        {
        }

        #endregion
    }
}
