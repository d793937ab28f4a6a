/// <summary>
/// Stores a document position, made up of a public id, a system id, a line number and a column
/// number, in plain fields with getters and setters. The copy constructor reads another
/// XmlSaxLocator's four values once, so later changes to that source are not seen here. The default
/// constructor leaves the ids null and the numbers zero.
/// </summary>
public class XmlSaxLocatorImpl : XmlSaxLocator
{
	private string publicId;
	private string systemId;
	private int lineNumber;
	private int columnNumber;
	
	public XmlSaxLocatorImpl()
	{
	}
	
	public XmlSaxLocatorImpl(XmlSaxLocator locator)
	{
		setPublicId(locator.getPublicId());
		setSystemId(locator.getSystemId());
		setLineNumber(locator.getLineNumber());
		setColumnNumber(locator.getColumnNumber());
	}
	
	public virtual string getPublicId()
	{
		return publicId;
	}

	public virtual string getSystemId()
	{
		return systemId;
	}

	public virtual int getLineNumber()
	{
		return lineNumber;
	}

	public virtual int getColumnNumber()
	{
		return columnNumber;
	}

	public virtual void setPublicId(string publicId)
	{
		this.publicId = publicId;
	}

	public virtual void setSystemId(string systemId)
	{
		this.systemId = systemId;
	}

	public virtual void setLineNumber(int lineNumber)
	{
		this.lineNumber = lineNumber;
	}

	public virtual void setColumnNumber(int columnNumber)
	{
		this.columnNumber = columnNumber;
	}
}
