/*
 * Plain property bag describing one report area: identifiers, a caption, title and data positions,
 * sizes, an extend type and an ordering value. Every property is a direct get/set over its own
 * private field with no checks, so any value, including negatives or zero, is accepted.
 */
using System;

namespace SolraDex.XTDZ.Data
{
public  class Daily_RptAreaDfn
{
	public Daily_RptAreaDfn()
	{}
	
	// Attributes of the class Daily_RptAreaDfn
    private Guid tid = System.Guid.NewGuid();
    /// <summary>
    /// The backing tid field, unlike rid, gets a fresh Guid for each new instance, so a new area
    /// has a distinct Tid until a caller overwrites it.
    /// </summary>
    public Guid Tid
    {
        get { return tid; }
        set { tid = value; }
    }

    /// <summary>
    /// RelRid is an int, unlike the Guid identifiers around it.
    /// </summary>
    private int relRid;

    public int RelRid
    {
        get { return relRid; }
        set { relRid = value; }
    }

	private Guid rid;
	public Guid RID
	{
        get { return rid; }
        set { rid = value; }
	}

	private string caption;
	public string Caption
	{
        get { return caption; }
        set { caption = value; }
	}

	private int shId;
	public int ShId
	{
        get { return shId; }
        set { shId = value; }
	}

	private int titleAbsRow;
	public int TitleAbsRow
	{
        get { return titleAbsRow; }
        set { titleAbsRow = value; }
	}

	private int titleAbsCol;
	public int TitleAbsCol
	{
        get { return titleAbsCol; }
        set { titleAbsCol = value; }
	}

	private int absRow;
	public int AbsRow
	{
        get { return absRow; }
        set { absRow = value; }
	}

	private int absCol;
	public int AbsCol
	{
        get { return absCol; }
        set { absCol = value; }
	}

	private int relRow;
	public int RelRow
	{
        get { return relRow; }
        set { relRow = value; }
	}

	private int relCol;
	public int RelCol
	{
        get { return relCol; }
        set { relCol = value; }
	}

	private int rowNum;
	public int RowNum
	{
        get { return rowNum; }
        set { rowNum = value; }
	}

	private int colNum;
	public int ColNum
	{
        get { return colNum; }
        set { colNum = value; }
	}

	private int extendType;
	public int ExtendType
	{
        get { return extendType; }
        set { extendType = value; }
	}

	private int orderId;
	public int OrderId
	{
        get { return orderId; }
        set { orderId = value; }
	}
}
}
