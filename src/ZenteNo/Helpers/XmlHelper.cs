using System.Linq;
using System.Net;
using System.Xml;

using UnityEngine;

namespace ZenteNo.Helpers
{
	/// <summary>
	/// Helper class containing methods that are used when dealing with XML.
	/// </summary>
	public class XmlHelper
	{
		/// <summary>
		/// Loads XML from a web.
		/// </summary>
		/// <param name="url">
		/// URL that point's to a XML.
		/// </param>
		/// <returns>
		/// Returns parsed XML in the form of XmlDocument. Returns empty XML document if there occurred an error.
		/// </returns>
		public static XmlDocument LoadXml(string url)
		{
			XmlDocument xmlDocument = new XmlDocument();
			try
			{
				// DTD content is skipped rather than processed or rejected, so documents with a
				// DOCTYPE still load.
				XmlReaderSettings settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore };
				using (XmlReader reader = XmlReader.Create(url, settings))
					xmlDocument.Load(reader);
			}
			catch (WebException ex)
			{
				// Only network errors are caught and logged; XML parse errors and other exceptions
				// propagate to the caller.
				Debug.Log(ex.Message + "URL: " + url);
			}

			// On a WebException the document is returned with no root, so XPath queries on it find
			// nothing.
			return xmlDocument;
		}

		/// <summary>
		/// Removes all the nodes that meets conditions defined by xPath.
		/// </summary>
		/// <param name="xmlDocument">
		/// XML that we want to process.
		/// </param>
		/// <param name="xpath">
		/// X-path that tells us which nodes need to be deleted.
		/// </param>
		public static void RemoveNodes(XmlDocument xmlDocument, string xpath)
		{
			XmlNodeList xmlNodes = xmlDocument.SelectNodes(xpath);
			if (xmlNodes == null)
				return;

			// Nodes without a parent, such as the document node itself, are skipped because they
			// cannot be removed from a parent.
			foreach (XmlNode xmlNode in xmlNodes.Cast<XmlNode>().Where(xmlNode => xmlNode.ParentNode != null))
			{
				xmlNode.ParentNode.RemoveChild(xmlNode);
			}
		}

		/// <summary>
		/// Checks the presence of attribute in selected XML node.
		/// </summary>
		/// <param name="xmlNode"></param>
		/// <param name="attributeName"></param>
		/// <returns></returns>
		public static bool HaveAttribute(XmlNode xmlNode, string attributeName)
		{
			return GetXmlAttributeText(xmlNode, attributeName) != null;
		}

		/// <summary>
		/// Gets attribute text value.
		/// </summary>
		/// <param name="xmlNode"></param>
		/// <param name="attributeName"></param>
		/// <returns>
		/// String type value of a specified attribute.
		/// </returns>
		public static string GetXmlAttributeText(XmlNode xmlNode, string attributeName)
		{
			if (xmlNode.Attributes == null)
				return null;

			XmlAttribute xmlAttribute = xmlNode.Attributes[attributeName];
			if (xmlAttribute == null)
				return null;

			string text = xmlAttribute.Value;
			// An attribute with an empty value is reported as null, so HaveAttribute treats it as
			// absent.
			return string.IsNullOrEmpty(text) ? null : text;
		}
	}
}
