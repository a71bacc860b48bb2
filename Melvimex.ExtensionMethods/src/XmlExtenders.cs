/*
 * Reads the inner text of the first node an XPath query selects, giving nullValue when nothing
 * matches, the text is empty, or the query throws.
 */
using System.Xml;

namespace Melvimex.ExtensionMethods
{
	public static class XmlExtenders
	{
		public static string GetNodeInnerText(this XmlDocument doc, string xpath, XmlNamespaceManager nsmgr, string nullValue)
		{
			try
			{
				XmlNode node = doc.SelectSingleNode(xpath, nsmgr);
				if (node == null) return nullValue;
				return string.IsNullOrEmpty(node.InnerText) ? nullValue : node.InnerText;
			}
			catch
			{
				return nullValue;
			}
		}
	}
}
