//单元格解析包含SQL的节点信息

public class CellNodeSQL
{
    /// <summary>
    /// Col and Row store the cell position this node was read from. The class enforces no rules of
    /// its own, so every field stays 0 or null until a caller assigns it through the matching
    /// property.
    /// </summary>
    private int m_Col;
    private int m_Row;
    private int m_Relrid;
    private string m_Tid; //原始表名，用于查找规则值和向其写值
    /// <summary>
    /// m_strSQL holds the SQL text taken from the cell. It is kept separate from the join text held
    /// in m_strJOIN.
    /// </summary>
    private string m_strSQL;
    private string m_strJOIN;  //关联SQL


    public CellNodeSQL()
    { }

    public int Col
    {
        get
        {
            return m_Col;
        }
        set
        {
            m_Col = value;
        }
    }
    public int Row
    {
        get
        {
            return m_Row;
        }
        set
        {
            m_Row = value;
        }
    }
    public int Relrid
    {
        get
        {
            return m_Relrid;
        }
        set
        {
            m_Relrid = value;
        }
    }

    public string Tid
    {
        get
        {
            return m_Tid;
        }
        set
        {
            m_Tid = value;
        }
    }

    public string strSQL
    {
        get
        {
            return m_strSQL;
        }
        set
        {
            m_strSQL = value;
        }
    }
    public string strJOIN
    {
        get
        {
            return m_strJOIN;
        }
        set
        {
            m_strJOIN = value;
        }
    }
}
