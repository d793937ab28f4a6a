// Missing from the folder; written from its one implementer, XmlSaxLocatorImpl: the parse position
// a SAX-style reader reports.
public interface XmlSaxLocator
{
	string getPublicId();
	string getSystemId();
	int getLineNumber();
	int getColumnNumber();
}
