// XmlSaxLocator, implemented by XmlSaxLocatorImpl: the parse position a SAX-style reader reports.
public interface XmlSaxLocator
{
	string getPublicId();
	string getSystemId();
	int getLineNumber();
	int getColumnNumber();
}
