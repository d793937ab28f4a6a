/*
 * Plain property bag for one record set entry: two Guid ids, a name, a description, SQL text, a
 * type, and table and field codes with their captions. The properties only copy values to and from
 * their backing fields, nothing validates them, and the string fields stay null until assigned.
 */
using System;

namespace SolraDex.XTDZ.Data
{
public  class Daily_RptRecordSet
{
	public Daily_RptRecordSet()
	{
	}
	
	// Attributes of the class Daily_RptRecordSet
	private Guid _id;
	public Guid ID
	{
		get { return _id; }
		set { _id = value; }
	}

	private Guid _tid;
	public Guid TID
	{
		get { return _tid; }
		set { _tid = value; }
	}

	private string _name;
	public string NAME
	{
		get { return _name; }
		set { _name = value; }
	}

	private string _desc;
	public string DESC
	{
		get { return _desc; }
		set { _desc = value; }
	}

	/// <summary>
	/// SQL is held as raw text; nothing here checks or runs it.
	/// </summary>
	private string _sql;
	public string SQL
	{
		get { return _sql; }
		set { _sql = value; }
	}
	private string _type;
	public string TYPE
	{
		get { return _type; }
		set { _type = value; }
	}

	private string _tblcod;
	public string TBLCOD
	{
		get { return _tblcod; }
		set { _tblcod = value; }
	}

    private string _tblcpt;
    public string TBLCPT
    {
        get { return _tblcpt; }
        set { _tblcpt = value; }
    }

    private string _fldcod;
    public string FLDCOD
    {
        get { return _fldcod; }
        set { _fldcod = value; }
    }

    private string _fldcpt;
    public string FLDCPT
    {
        get { return _fldcpt; }
        set { _fldcpt = value; }
    }
}
}
