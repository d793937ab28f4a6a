/*
 * Property bag describing one field definition: its table and field codes, caption, type, length
 * and display width, a set of bool and int flags, condition values, defaults, help text and
 * ordering numbers. Each property is a plain get/set over its private field, with no validation or
 * change tracking. Strings default to null, ints to 0 and bools to false until set.
 */
using System;

namespace SolraDex.XTDZ.Data.MetaData
{
/// <summary>
/// The class name starts with a lowercase s, unlike its file name, so anything that binds by type
/// name must use s_FieldsDefine.
/// </summary>
public  class s_FieldsDefine
{
	public s_FieldsDefine()
	{
	}
	
	// Attributes of the class s_FieldsDefine
	private Guid _id;
	public Guid ID
	{
		get { return _id; }
		set { _id = value; }
	}

	private string _tblcod;
	public string TBLCOD
	{
		get { return _tblcod; }
		set { _tblcod = value; }
	}

	private string _fldcod;
	public string FLDCOD
	{
		get { return _fldcod; }
		set { _fldcod = value; }
	}

	private string _dmgrp;
	public string DMGRP
	{
		get { return _dmgrp; }
		set { _dmgrp = value; }
	}

	private string _fldcpt;
	public string FLDCPT
	{
		get { return _fldcpt; }
		set { _fldcpt = value; }
	}

	private string _fldtyp;
	public string FLDTYP
	{
		get { return _fldtyp; }
		set { _fldtyp = value; }
	}

	private int _fieldlength;
	public int FIELDLENGTH
	{
		get { return _fieldlength; }
		set { _fieldlength = value; }
	}

	private string _fielddsc;
	public string FIELDDSC
	{
		get { return _fielddsc; }
		set { _fielddsc = value; }
	}

	private int _displaywidth;
	public int DISPLAYWIDTH
	{
		get { return _displaywidth; }
		set { _displaywidth = value; }
	}

	private bool _isprim;
	public bool ISPRIM
	{
		get { return _isprim; }
		set { _isprim = value; }
	}

	private bool _ishavecode;
	public bool ISHAVECODE
	{
		get { return _ishavecode; }
		set { _ishavecode = value; }
	}

	/// <summary>
	/// ISMUST, ISPASS and READONLY are ints while the neighbouring flags are bools, so they can
	/// hold more than two values and default to 0 rather than false.
	/// </summary>
	private int _ismust;
	public int ISMUST
	{
		get { return _ismust; }
		set { _ismust = value; }
	}

	private int _ispass;
	public int ISPASS
	{
		get { return _ispass; }
		set { _ispass = value; }
	}

	private string _cdttype;
	public string CDTTYPE
	{
		get { return _cdttype; }
		set { _cdttype = value; }
	}

	/// <summary>
	/// CDTTYPE, CDTVAL1, CDTVAL2 and CDTERRINF are all free text, and nothing here checks them
	/// against each other.
	/// </summary>
	private string _cdtval1;
	public string CDTVAL1
	{
		get { return _cdtval1; }
		set { _cdtval1 = value; }
	}

	private string _cdtval2;
	public string CDTVAL2
	{
		get { return _cdtval2; }
		set { _cdtval2 = value; }
	}

	private string _cdterrinf;
	public string CDTERRINF
	{
		get { return _cdterrinf; }
		set { _cdterrinf = value; }
	}

	private bool _usecnt;
	public bool USECNT
	{
		get { return _usecnt; }
		set { _usecnt = value; }
	}

	/// <summary>
	/// USERFNT is text and USERFNTENABLE is a separate bool; setting one never changes the other.
	/// </summary>
	private string _userfnt;
	public string USERFNT
	{
		get { return _userfnt; }
		set { _userfnt = value; }
	}

	private bool _userfntenable;
	public bool USERFNTENABLE
	{
		get { return _userfntenable; }
		set { _userfntenable = value; }
	}

	private bool _editenable;
	public bool EDITENABLE
	{
		get { return _editenable; }
		set { _editenable = value; }
	}

	private bool _qryenable;
	public bool QRYENABLE
	{
		get { return _qryenable; }
		set { _qryenable = value; }
	}

	private int _readonly;
	public int READONLY
	{
		get { return _readonly; }
		set { _readonly = value; }
	}

	private bool _userdefault;
	public bool USERDEFAULT
	{
		get { return _userdefault; }
		set { _userdefault = value; }
	}

	/// <summary>
	/// DEFAULTVALUE and DEFAULTCODE are independent strings that stay null until set; USERDEFAULT
	/// does not fill them.
	/// </summary>
	private string _defaultvalue;
	public string DEFAULTVALUE
	{
		get { return _defaultvalue; }
		set { _defaultvalue = value; }
	}

	private string _defaultcode;
	public string DEFAULTCODE
	{
		get { return _defaultcode; }
		set { _defaultcode = value; }
	}

	private bool _iscandel;
	public bool ISCANDEL
	{
		get { return _iscandel; }
		set { _iscandel = value; }
	}

	private string _helpinfo;
	public string HELPINFO
	{
		get { return _helpinfo; }
		set { _helpinfo = value; }
	}

	/// <summary>
	/// FDORDER and FDID are separate ints, and neither is derived from ID.
	/// </summary>
	private int _fdorder;
	public int FDORDER
	{
		get { return _fdorder; }
		set { _fdorder = value; }
	}

	private int _fdid;
	public int FDID
	{
		get { return _fdid; }
		set { _fdid = value; }
	}

	private int _codereferencetype;
	public int CODEREFERENCETYPE
	{
		get { return _codereferencetype; }
		set { _codereferencetype = value; }
	}
	
	
	// Operations of the class S_FieldsDefine
}
}
