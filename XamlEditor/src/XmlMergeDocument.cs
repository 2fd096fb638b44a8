using System.Collections.Generic;
using System.Windows;
using System.Xml;

namespace XamlEditor
{
	/// <summary>
	/// Holds the merged document with maps from its nodes back to source nodes, fragment nodes and
	/// owning project items.
	/// </summary>
	public class XmlMergeDocument
	{
		readonly IDictionary<XmlNode, XmlNode> _sourceMapping;
		readonly IDictionary<XmlNode, XmlNode> _enhancmentMapping;
		readonly XmlDocument _document;
		readonly IDictionary<XmlDocument, ProjectItem> _projectItemMapping;

		public XmlMergeDocument(XmlDocument newDocument, IDictionary<XmlNode, XmlNode> sourceMapping)
		{
			_document = newDocument;
			_sourceMapping = sourceMapping;
			_enhancmentMapping = new Dictionary<XmlNode, XmlNode>();
			_projectItemMapping = new Dictionary<XmlDocument, ProjectItem>();
		}

		/// <summary>
		/// Fragment nodes are looked up first, so they win over source nodes; null when neither map
		/// has the node.
		/// </summary>
		public XmlNode FindSource(XmlNode node)
		{
			XmlNode value;
			if (_enhancmentMapping.TryGetValue(node, out value))
				return value;
			if (_sourceMapping.TryGetValue(node, out value))
				return value;
			return null;
		}

		public void UpdateProjectItem(XmlDocument enhancmentDoc)
		{
			ProjectItem projectItem = GetProjectItem(enhancmentDoc);
			string enhancmentDocText = XmlDocumentHelper.GetNodeAsText(enhancmentDoc, false, false);
			// The root must have a first child. The start index is moved back by one to include
			// that child's "<", and the text runs up to "</xml>".
			int indexOfFirstXaml = enhancmentDocText.IndexOf(enhancmentDoc.DocumentElement.FirstChild.Name);
			if (indexOfFirstXaml >= 0)
			{
				int indexOfXmlCloseTag = enhancmentDocText.IndexOf("</xml>");
				if (indexOfXmlCloseTag >= 0)
				{
					enhancmentDocText = enhancmentDocText.Substring(indexOfFirstXaml - 1, indexOfXmlCloseTag - indexOfFirstXaml + 1);
					projectItem.XmlText = enhancmentDocText;
					projectItem.Project.Modified = true;
					return;
				}
			}
			// Reached when the first child's name or "</xml>" is not found in the text.
			throw new System.Exception("Enhancment document does not contain an <xml/> root node.");
		}

		/// <summary>
		/// Nodes are resolved through their owning document; a node of a document that is no
		/// override, such as the source document, gives null.
		/// </summary>
		public ProjectItem GetProjectItem(XmlNode node)
		{
			ProjectItem projectItem;
			_projectItemMapping.TryGetValue(node is XmlDocument ? (XmlDocument)node : node.OwnerDocument, out projectItem);
			return projectItem;
		}

		public XmlDocument Document
		{
			get
			{
				return _document;
			}
		}

		public IDictionary<XmlNode, XmlNode> SourceMapping
		{
			get
			{
				return _sourceMapping;
			}
		}

		public IDictionary<XmlNode, XmlNode> EnhancmentMapping
		{
			get
			{
				return _enhancmentMapping;
			}
		}

		public IDictionary<XmlDocument, ProjectItem> ProjectItemMapping
		{
			get
			{
				return _projectItemMapping;
			}
		}
	}
}
