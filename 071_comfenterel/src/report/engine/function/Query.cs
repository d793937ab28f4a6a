/*
 * Implements a report function that runs SQL through the environment's OleDb connection. The first
 * parameter must evaluate to the SQL text. Every further parameter is evaluated and added, in
 * order, as a positional OleDbParameter, so the order of the list must match the order of the
 * placeholders in the SQL. Only the first column of the result is read: one row yields a scalar,
 * several rows yield an ArrayList, and no rows yield null.
 */
using System;
using System.Collections;
using System.Data.OleDb;
using com.fenterel.bases.util;

namespace com.fenterel.report.engine.function
{
    public class Query : Function
    {
        public override object calculate()
        {
            OleDbCommand cmd = null;
            try
            {
                OleDbConnection conn = env.getConnection();
                // A null or closed connection fails at once, before any parameter is evaluated.
                if( conn == null || conn.State == System.Data.ConnectionState.Closed)
                {
                    throw new ReportError("数据库查询函数执行异常，无有效数据库连接");
                }
                String dbCharset = env.getDBCharset();
                if(paramList.Count == 0)
                {
                    throw new ReportError("数据库查询函数参数列表为空");
                }
                Expression param = (Expression)paramList[0];
                object sqlVal = Variant2.getValue( param.calculate());
                String sqlStr = null;
                if(sqlVal is String)
                {
                    sqlStr = (String)sqlVal;
                }else
                {
                    throw new ReportError("数据库查询函数参数1应为字符串");
                }

                cmd = new OleDbCommand (sqlStr, conn);
                
                //参数替换
                for(int i=1,len=paramList.Count; i<len; i++)
                {
                    param = (Expression)paramList[i];
                    // A null entry at index 1 or later aborts the call; index 0 is never
                    // null-checked before calculate.
                    if(param==null)
                    {
                        throw new ReportError("数据库查询函数出现无效参数");
                    }
                    object val = Variant2.getValue(param.calculate());
                    OleDbParameter oleDbParameter=new OleDbParameter();
                    oleDbParameter.Value = val;
                    cmd.Parameters.Add(oleDbParameter);
                }
                
                using( OleDbDataReader reader = cmd.ExecuteReader() )
                {
                if( reader.HasRows )
                {
                    ArrayList valList = new ArrayList();
                    while( reader.Read() )
                    {
                        // Only column 0 of each row is collected; any other columns are ignored.
                        valList.Add( reader.GetValue( 0 ) );
                    }
                    reader.Close();
                    if(valList.Count==1)
                        return valList[0];
                    if(valList.Count==0)
                        return null;
                    return valList;
                }else
                    return null;
                }
            }
            catch(System.IO.IOException ex)
            {
                throw new ReportError("数据库查询函数sql异常:"+ex.Message, ex);
            }
            catch(OleDbException ex)
            {
                throw new ReportError("数据库查询函数sql异常:"+ex.Message, ex);
            }
            finally
            {
                // Only the command is disposed, and any error from Dispose is swallowed; the
                // connection obtained from env is left open here.
                try
                {
                    if(cmd!=null)
                        cmd.Dispose();
                }catch(Exception)
                {}
            }
        }
    }

}
