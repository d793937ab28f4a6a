#if !NET3
using System.Collections.Generic;
using System.Xml.Linq;

namespace System.Xml.XPath
{
  /// <summary>
  /// Provides extension methods for the LINQ to XML XPath API.
  /// </summary>
  public static class Extensions
  {
    /// <summary>
    /// Gets an object that expose the XPath data model for the XML
    /// contained in an XML node.
    /// </summary>
    /// <param name="node">
    /// Node.
    /// </param>
    public static XPathNavigator CreateNavigator(this XNode node)
    {
      return CreateNavigator(node, new NameTable());
    }

    /// <summary>
    /// Gets an object that expose the XPath data model for the XML
    /// contained in an XML node.
    /// </summary>
    /// <param name="node">
    /// Node.
    /// </param>
    /// <param name="nameTable">
    /// Name table.
    /// </param>
    public static XPathNavigator CreateNavigator(this XNode node, XmlNameTable nameTable)
    {
      return new XNodeNavigator(node, nameTable);
    }

    /// <summary>
    /// Evaluates an XPath expression.
    /// </summary>
    /// <param name="node">
    /// Node.
    /// </param>
    /// <param name="expression">
    /// XPath expression.
    /// </param>
    public static object XPathEvaluate(this XNode node, string expression)
    {
      return XPathEvaluate(node, expression, null);
    }

    /// <summary>
    /// Evaluates an XPath expression.
    /// </summary>
    /// <param name="node">
    /// Node.
    /// </param>
    /// <param name="expression">
    /// XPath expression.
    /// </param>
    /// <param name="nsResolver">
    /// Namespace resolver.
    /// </param>
    public static object XPathEvaluate(this XNode node, string expression, IXmlNamespaceResolver nsResolver)
    {
      return CreateNavigator(node).Evaluate(expression, nsResolver);
    }

    /// <summary>
    /// Returns the first singleton XPath result when evaluating against a LINQ to XML
    /// XContainer object.
    /// </summary>
    /// <param name="node">
    /// Node.
    /// </param>
    /// <param name="xpath">
    /// XPath expression.
    /// </param>
    public static XElement XPathSelectElement(this XNode node, string xpath)
    {
      return XPathSelectElement(node, xpath, null);
    }

    /// <summary>
    /// Returns the first singleton XPath result when evaluating against a LINQ to XML
    /// XContainer object.
    /// </summary>
    /// <param name="node">
    /// Node.
    /// </param>
    /// <param name="xpath">
    /// XPath expression.
    /// </param>
    /// <param name="nsResolver">
    /// Namespace resolver.
    /// </param>
    public static XElement XPathSelectElement(this XNode node, string xpath, IXmlNamespaceResolver nsResolver)
    {
      XPathNavigator xpn = CreateNavigator(node).SelectSingleNode(xpath, nsResolver);
      if (xpn == null) return null;
      return xpn.UnderlyingObject as XElement;
    }

    /// <summary>
    /// Returns an enumeration of XPath results when evaluating against a LINQ to XML
    /// XContainer object.
    /// </summary>
    /// <param name="node">
    /// Node.
    /// </param>
    /// <param name="xpath">
    /// XPath expression.
    /// </param>
    public static IEnumerable<XElement> XPathSelectElements(this XNode node, string xpath)
    {
      return XPathSelectElements(node, xpath, null);
    }

    /// <summary>
    /// Returns an enumeration of XPath results when evaluating against a LINQ to XML
    /// XContainer object.
    /// </summary>
    /// <param name="node">
    /// Node.
    /// </param>
    /// <param name="xpath">
    /// XPath expression.
    /// </param>
    /// <param name="nsResolver">
    /// Namespace resolver.
    /// </param>
    public static IEnumerable<XElement> XPathSelectElements(this XNode node, string xpath, IXmlNamespaceResolver nsResolver)
    {
      XPathNodeIterator xpi = CreateNavigator(node).Select(xpath, nsResolver);
      foreach (XPathNavigator xpn in xpi)
      {
        if (xpn.UnderlyingObject is XElement)
          yield return (XElement)xpn.UnderlyingObject;
      }
    }
  }
}
#endif
