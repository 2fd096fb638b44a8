/*
 * Static helpers for reading, writing, searching and copying System.Xml nodes. Most lookups take a
 * regular-expression name pattern through MatchName, which matches anywhere in the name, so "Name"
 * finds both "Name" and "x:Name". Typed reads pass text through Convert<T>, which handles string,
 * bool, int, float and double, and a failed conversion is wrapped in an XmlException built from
 * ConversionErrorMessage. The Set methods ask IsDefaultValue whether to write the value or remove
 * what is already there. The import methods copy nodes between documents, resolving each prefix
 * through a namespace manager read from the destination root, and can record each copy against its
 * source node.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Text;
using System.Xml;
using System.Text.RegularExpressions;
using System.Diagnostics.Contracts;

namespace XamlEditor
{
    public static class XmlDocumentHelper
    {
        /// <summary>
        /// The greedy class group takes everything up to the last dot. "Grid.ColumnDefinitions"
        /// gives class "Grid" and property "ColumnDefinitions", and "a.b.c" gives class "a.b" and
        /// property "c".
        /// </summary>
        public static Regex regexNodeExpression = new Regex(@"(?<class>.*)\.(?<property>.*)", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant | RegexOptions.IgnorePatternWhitespace | RegexOptions.Compiled);
        /// <summary>
        /// Arguments, in order: node kind, searched name, raw text, and the full name of the target
        /// type.
        /// </summary>
        private const string ConversionErrorMessage = "{0} \"{1}\" conversion error : \"{2}\" to type \"{3}\"";

        /// <summary>
        /// Works on element nodes only, since Attributes is null for other node types, and the node
        /// also needs a parent. The copy keeps the old namespace URI, gets clones of the attributes
        /// and a reparse of the inner XML, and then takes the old node's place. The returned node
        /// is therefore the one to keep using.
        /// </summary>
        public static XmlNode RenameNode(this XmlNode node, string newName)
        {
            // create a replacement node
            XmlNode newNode = node.OwnerDocument.CreateNode(node.NodeType, newName, node.NamespaceURI);

            // copy attributes
            foreach (XmlAttribute attrib in node.Attributes)
                newNode.Attributes.Append((XmlAttribute)attrib.Clone());

            // copy inner node
            newNode.InnerXml = node.InnerXml;

            // replace nodes
            node.ParentNode.ReplaceChild(newNode, node);

			return newNode;
        }

        /// <summary>
        /// Replaces the part before the last dot and keeps the property: "Button.Content" with
        /// "MyButton" becomes "MyButton.Content". A name without a dot returns null and changes
        /// nothing. Match.Result reads a "$" in newClassName as a substitution token.
        /// </summary>
        public static XmlNode RenameNodeClass(this XmlNode node, string newClassName)
        {
            Match match = regexNodeExpression.Match(node.Name);

            if (match.Success)
            {
                // regular expression works with: "class.property"
				return RenameNode(node, match.Result(newClassName + ".${property}"));
            }
			return null;
        }

        /// <summary>
        /// Returns the first attribute, in document order, whose name matches the pattern. Returns
        /// null for nodes that have no attribute collection.
        /// </summary>
        public static XmlAttribute GetAttributeNode(XmlNode node, string namePattern)
        {
            if (node.Attributes != null)
            {
                foreach (XmlAttribute attrib in node.Attributes)
                {
                    if (MatchName(attrib.Name, namePattern))
                        return attrib;
                }
            }
            return null;
        }

        /// <summary>
        /// An attribute that exists with an empty value returns "", not defaultValue.
        /// </summary>
        public static string GetAttributeValue(XmlNode node, string namePattern, string defaultValue)
        {
            XmlNode attNode = GetAttributeNode(node, namePattern);
            if (attNode != null)
                return attNode.Value;
            else
                return defaultValue;
        }
        public static string GetAttributeValue(XmlNode node, string namePattern)
        {
            return GetAttributeValue(node, namePattern, "");
        }

        public static string GetAssertedAttributeValue(XmlNode node, string namePattern)
        {
            XmlNode attNode = GetAttributeNode(node, namePattern);

            // ThrowAttributeNotFound always throws, so the Value read below is never reached with
            // null.
            if (attNode == null)
                ThrowAttributeNotFound(node.Name, namePattern);

            if (attNode.Value == "")
                throw new ArgumentException(string.Format("The attribute \"{0}\" can not be blank.", namePattern));

            return attNode.Value;
        }
        /// <summary>
        /// A missing attribute returns defaultValue, but an empty one goes through Convert. For
        /// example, Width="" read as int with a default of 5 gives 0.
        /// </summary>
        public static T GetAttribute<T>(this XmlNode node, string name, T defaultValue)
        {
            XmlNode attNode = GetAttributeNode(node, name);

            if (attNode != null)
            {
                try
                {
                    // convert attribute to specified type T
                    return Convert<T>(attNode.Value);
                }
                catch (Exception ex)
                { 
                    throw new XmlException(string.Format(ConversionErrorMessage, "Attribute", name, attNode.Value, typeof(T).FullName), ex);
                }
            }
            return defaultValue;
        }
        /// <summary>
        /// Unlike GetAssertedAttributeValue, this accepts a blank value, and numeric types read it
        /// as zero.
        /// </summary>
        public static T GetAssertedAttribute<T>(XmlNode node, string namePattern)
        {
            XmlNode attNode = GetAttributeNode(node, namePattern);

            if (attNode == null)
                ThrowAttributeNotFound(node.Name, namePattern);

            try
            {
                // convert attribute to specified type T
                return Convert<T>(attNode.Value);
            }
            catch (Exception ex)
            {
                throw new XmlException(string.Format(ConversionErrorMessage, "Attribute", namePattern, attNode.Value, typeof(T).FullName), ex);
            }
        }
        public static T GetAttribute<T>(this XmlNode node, string name)
        {
            // The fallback is the zero value for value types and null otherwise: 0 for int, false
            // for bool, null for string.
            return GetAttribute<T>(node, name, (T)(typeof(T).IsValueType ? System.Activator.CreateInstance(typeof(T)) : null));
        }

        /// <summary>
        /// Scans every child, not only elements. Text and comment children carry names such as
        /// "#text", so a pattern like "text" can match one. With assert set, a miss throws an
        /// XmlException instead of returning null.
        /// </summary>
        public static XmlNode GetFirstElement(XmlNode parentNode, string namePattern, bool assert)
        {

            foreach (XmlNode node in parentNode.ChildNodes)
            {
                if (MatchName(node.Name, namePattern))
                    return node;
            }

            if (assert)
                throw new XmlException(string.Format("Node \"{0}\" needs to be defined for node \"{1}\"", namePattern, parentNode.Name));

            return null;
        }
        public static XmlNode GetFirstElement(XmlNode parentNode, string namePattern)
        {
            return GetFirstElement(parentNode, namePattern, false);
        }

		/// <summary>
		/// Returns the first element child, skipping text, comments and other node types; returns
		/// null when there is none.
		/// </summary>
		public static XmlNode GetFirstElement(XmlNode parentNode)
		{
			XmlNode node = parentNode.FirstChild;

			while (node != null && node.NodeType != XmlNodeType.Element)
				node = node.NextSibling;

			return node;
		}

        /// <summary>
        /// Looks only at later siblings, of any node type, and returns the first one whose name
        /// matches.
        /// </summary>
        public static XmlNode GetNextElement(XmlNode node, string namePattern)
        {
            XmlNode next = node.NextSibling;
            while (next != null)
            {
                if (MatchName(next.Name, namePattern))
                    return next;

                next = next.NextSibling;
            }
            return null;
        }

        /// <summary>
        /// InnerText joins the text of all descendants, so nested elements are flattened into one
        /// string.
        /// </summary>
        public static string GetElementValue(XmlNode node, string namePattern, string defaultValue)
        {
            XmlNode elemNode = GetFirstElement(node, namePattern);
            if (elemNode != null)
                return elemNode.InnerText;
            else
                return defaultValue;
        }

        public static XmlNode GetNextElement(XmlNode node)
        {
            XmlNode next = node.NextSibling;
            while (next != null && next.NodeType != XmlNodeType.Element)
                next = next.NextSibling;

            return next;
        }
        /// <summary>
        /// Follows the same rules as GetAttribute&lt;T&gt;, applied to the inner text of the first
        /// matching child.
        /// </summary>
        public static T GetElementValue<T>(XmlNode node, string namePattern, T defaultValue)
        {
            XmlNode elemNode = GetFirstElement(node, namePattern);
            if (elemNode != null)
            {
                try
                {
                    // convert attribute to specified type T
                    return Convert<T>(elemNode.InnerText);
                }
                catch (Exception ex)
                {
                    throw new XmlException(string.Format(ConversionErrorMessage, "Element", namePattern, elemNode.InnerText, typeof(T).FullName), ex);
                }
            }
            return defaultValue;
        }

        /// <summary>
        /// Sets the given attribute.
        /// </summary>
        /// <param name="node">The node.</param>
        /// <param name="name">The name of the attribute.</param>
        /// <param name="value">The value of the attribute.</param>
        /// <param name="ingoreIfDefaultValue">If value is of default, ignore the set and removes if attribute exisits.</param>
        /// <returns>Returns true if the element is added or already exists, else returns false;</returns>
        public static bool SetAttribute(XmlNode node, string name, object value, object ingoreIfDefaultValue)
        {
            // A null value counts as default even when no default is given, so null removes the
            // attribute, and any other value is written when the default is null.
            bool ingoreDefaultValue = IsDefaultValue(value, ingoreIfDefaultValue);
            // The attribute is found by its whole name, the one it is created with.
            XmlAttribute attNode = node.Attributes[name];

            // A null value never reaches this branch, because IsDefaultValue treats null as
            // default.
            if (!ingoreDefaultValue)
            {
                if (attNode == null)
                    attNode = node.Attributes.Append(node.OwnerDocument.CreateAttribute(name));

                attNode.Value = value.ToString();
                return true;
            }
            else if (attNode != null)
            {
                // False is returned both when a default value removes the attribute and when there
                // was nothing to remove. For example, a value of 0.0 with a default of 0 compares
                // as "0" and removes the attribute.
                node.Attributes.Remove(attNode);
                return false;
            }
            return false;
        }
        /// <summary>
        /// The element is looked up by treating name as a pattern but is created with name as a
        /// literal, unlike SetAttribute, which looks up the exact name. Returns true only when text
        /// was written.
        /// </summary>
        public static bool SetElement(XmlNode node, string name, object value, object ignoreIfDefaultValue)
        {
            bool ingoreDefaultValue = IsDefaultValue(value, ignoreIfDefaultValue);
            XmlNode elementNode = GetFirstElement(node, name);

            if (!ingoreDefaultValue)
            {
                if (elementNode == null)
                    elementNode = node.AppendChild(node.OwnerDocument.CreateElement(name));

                elementNode.InnerText = value.ToString();
                return true;
            }
            else if (elementNode != null)
            {
                elementNode.ParentNode.RemoveChild(elementNode);
                return false;
            }
            return false;
        }
        /// <summary>
        /// An existing matching child element takes priority over an attribute. A new attribute is
        /// created under createNewAttributeName, not under the pattern. The return value is the
        /// node touched, which is detached from the tree after a removal, or null when neither
        /// existed and the value was default.
        /// </summary>
        public static XmlNode SetAttributeOrElement(XmlNode node, string namePattern, string createNewAttributeName, object value, object ingoreIfDefaultValue)
        {
            bool ingoreDefaultValue = IsDefaultValue(value, ingoreIfDefaultValue);

            // check for element and modify, ignore or remove it
            XmlNode elementNode = GetFirstElement(node, namePattern);
            if (elementNode != null)
            {
                if (!ingoreDefaultValue)
                    elementNode.InnerText = value.ToString();
                else
                    elementNode.ParentNode.RemoveChild(elementNode);

                return elementNode;
            }
            else
            {
                // check for attribute and modify, ignore or create new one
                XmlAttribute attNode = GetAttributeNode(node, namePattern);

                if (!ingoreDefaultValue)
                {
                    if (attNode == null)
                        attNode = node.Attributes.Append(node.OwnerDocument.CreateAttribute(createNewAttributeName));

                    attNode.Value = value.ToString();
                }
                else if (attNode != null)
                    node.Attributes.Remove(attNode);

                return attNode;
            }


        }

        /// <summary>
        /// Splits on double quotes, single quotes and equals signs, drops pieces that are blank
        /// after trimming, and pairs the rest as key then value: a="1" b='x' gives {a: 1, b: x}. A
        /// trailing key with no value is dropped, and a repeated key makes Dictionary.Add throw.
        /// </summary>
        public static Dictionary<string, string> ParseAttributes(string attributeList)
        {
            var attributes = new Dictionary<string, string>();
            string key = null;

            string[] strItems = attributeList.Split('\"', '\'', '=');
            var enumerator = strItems.GetEnumerator();
            while (enumerator.MoveNext())
            {
                string strItem = (string)enumerator.Current;
                strItem = strItem.Trim();
                if (strItem != "")
                {
                    if (key == null)
                        key = strItem;
                    else
                    {
                        attributes.Add(key, strItem);
                        key = null;
                    }
                }
            }
            return attributes;
        }


        /// <summary>
        /// The copy is created through destDoc with the namespace that the destination manager
        /// binds to the source prefix, not the source node's own URI, so each prefix needs a
        /// declaration on the destination root. Attributes keep their own namespace URIs. The
        /// copies are not attached to destDoc's tree.
        /// </summary>
        public static XmlNode ImportNodeMappingNamespace(IDictionary<XmlNode, XmlNode> nodeMapping, XmlDocument destDoc, XmlNode sourceNode, bool deep, XmlNamespaceManager nsManager)
        {
            if (nsManager == null)
                nsManager = CreateNamespaceManager(destDoc);

            // Create source node in destination document
            XmlNode destNode = destDoc.CreateNode(sourceNode.NodeType, sourceNode.Name, nsManager.LookupNamespace(sourceNode.Prefix));
            // Text, comment and CDATA nodes carry their content in Value; elements have none.
            if (sourceNode.Value != null)
                destNode.Value = sourceNode.Value;

            // Import target attributes
            if (sourceNode.Attributes != null)
            {
                foreach (XmlAttribute attr in sourceNode.Attributes)
                {
                    var attrDest = destDoc.CreateAttribute(attr.Name, attr.NamespaceURI);
                    attrDest.Value = attr.Value;
                    destNode.Attributes.Append(attrDest);
                }
            }

            // Import target child nodes
            if (deep)
            {
                XmlNode subNode;
                foreach (XmlNode childNode in sourceNode.ChildNodes)
                {
                    subNode = ImportNodeMappingNamespace(nodeMapping, destDoc, childNode, deep, nsManager);

                    // Each child copy is recorded against its source child. The top node is
                    // recorded by the caller, ImportNodesMappingNamespace, so a direct call leaves
                    // it out of the mapping.
                    if (nodeMapping != null)
                        nodeMapping.Add(subNode, childNode);

                    destNode.AppendChild(subNode);
                }
            }

            return destNode;
        }

        /// <summary>
        /// Builds the namespace manager once and shares it with every recursive copy. Returns the
        /// copies in input order, each mapped to its source when a mapping is given.
        /// </summary>
        public static IList<XmlNode> ImportNodesMappingNamespace(IDictionary<XmlNode, XmlNode> nodeMapping, XmlDocument destDoc, IEnumerable nodes, bool deep, XmlNamespaceManager nsManager)
        {
            if (nsManager == null)
                nsManager = CreateNamespaceManager(destDoc);

            IList<XmlNode> destNodes = new List<XmlNode>();
            XmlNode destNode;
            foreach (XmlNode sourceNode in nodes)
            {
                destNode = ImportNodeMappingNamespace(nodeMapping, destDoc, sourceNode, deep, nsManager);
                if (nodeMapping != null)
                    nodeMapping.Add(destNode, sourceNode);

                destNodes.Add(destNode);
            }

            return destNodes;
        }

        public static IList<XmlNode> ImportNodesMappingNamespace(IDictionary<XmlNode, XmlNode> nodeMapping, XmlDocument destDoc, IEnumerable nodes, bool deep)
        {
            return ImportNodesMappingNamespace(nodeMapping, destDoc, nodes, deep, null);
        }

        /// <summary>
        /// Reads namespace declarations from the root element only, not from nested elements:
        /// "xmlns:x" binds prefix x, and a bare "xmlns" binds the empty prefix, the default
        /// namespace. When defaultName is not null and a default namespace exists, that namespace
        /// is also bound under the literal prefix "default", which gives XPath queries a prefix for
        /// it. The text of defaultName itself is not used.
        /// </summary>
        public static XmlNamespaceManager CreateNamespaceManager(this XmlDocument doc, string defaultName)
        {
            var mgr = new XmlNamespaceManager(doc.NameTable);

            if (doc.DocumentElement != null)
            {
                foreach (XmlAttribute attr in doc.DocumentElement.Attributes)
                {
                    if (attr.Prefix == "xmlns" || attr.LocalName == "xmlns")
                    {
                        // add the namespace
                        string nsName = attr.Prefix == "xmlns" ? attr.LocalName : "";
                        mgr.AddNamespace(nsName, attr.Value);
                    }
                }
            }

            // add default namespace (xmlns=)
            if (defaultName != null && mgr.DefaultNamespace != "")
                mgr.AddNamespace("default", mgr.DefaultNamespace);

            return mgr;
        }

        public static XmlNamespaceManager CreateNamespaceManager(this XmlDocument doc)
        {
            return CreateNamespaceManager(doc, null);
        }

        /// <summary>
        /// Writes the node indented, with the XML declaration only when asked. With
        /// removeOuterNode, the text up to the first '&gt;' and from the last closing tag of the
        /// node's name onward is cut. "&lt;a x="1"&gt;&lt;b /&gt;&lt;/a&gt;" gives "&lt;b /&gt;",
        /// and a self-closing "&lt;a /&gt;" gives an empty string.
        /// </summary>
        public static string GetNodeAsText(this XmlNode node, bool includeXmlDeclaration, bool removeOuterNode)
        {
            var settings = new XmlWriterSettings();
            settings.Indent = true;
            settings.OmitXmlDeclaration = !includeXmlDeclaration;

            var stringBuilder = new StringBuilder();

            using (var xmlWriter = XmlWriter.Create(stringBuilder, settings))
            {
                node.WriteTo(xmlWriter);
            }

            if (removeOuterNode)
            {
                // remove outer XML from document
                string xmlText = stringBuilder.ToString();

                int openTagPos = xmlText.IndexOf(">");
                if (openTagPos >= 0)
                    xmlText = xmlText.Remove(0, openTagPos + 1);

                int closeTagPos = xmlText.LastIndexOf("</" + node.Name + ">");
                if (closeTagPos >= 0)
                    xmlText = xmlText.Remove(closeTagPos);

                return xmlText.Trim();
            }
            else
                return stringBuilder.ToString();
        }

        /// <summary>
        /// Checks the node's own name, then its attributes, then, when recurse is set, its children
        /// depth first and in order, returning the first hit.
        /// </summary>
        public static XmlNode FindElementOrAttribute(XmlNode startingNode, bool recurse, string namePattern)
        {
            if ( MatchName(startingNode.Name, namePattern ) )
                return startingNode;

            // attribute search
            XmlAttribute attNode = GetAttributeNode(startingNode, namePattern);
            if (attNode != null)
                return attNode;
            
            // node search
            if (recurse)
                return FindElementOrAttribute(startingNode.ChildNodes, true, namePattern);

            return null;
        }
        public static XmlNode FindElementOrAttribute(XmlNodeList nodes, bool recurse, string namePattern)
        {
            XmlNode node;
            foreach (XmlNode parentNode in nodes)
            {
                node = FindElementOrAttribute(parentNode, recurse, namePattern);
                if (node != null)
                    return node;
            }
            return null;
        }

        /// <summary>
        /// Each pattern is searched from the previous hit, so ("Grid", "Row") finds Grid first and
        /// then Row within it. Returns null at the first miss, and an empty pattern list also gives
        /// null.
        /// </summary>
        public static XmlNode FindElementOrAttribute(XmlNode startingNode, bool recurse, params string[] namePatterns)
        {
            if (namePatterns.Length > 0)
            {
                XmlNode node = startingNode;
                foreach (string namePattern in namePatterns)
                {
                    node = FindElementOrAttribute(node, recurse, namePattern);
                    if (node == null)
                        break;
                }
                return node;
            }
            else
                return null;
        }

        /// <summary>
        /// The attribute is appended before its value is set, and a null value leaves it empty.
        /// </summary>
        public static XmlAttribute AddAttribute(this XmlNode node, string qualifiedName, string namespaceURI, string value)
        {
            XmlAttribute attribute = node.OwnerDocument.CreateAttribute(qualifiedName, namespaceURI);
            node.Attributes.Append(attribute);
            if (value != null)
                attribute.Value = value;
            return attribute;
        }

        public static XmlAttribute AddAttribute(this XmlNode node, string name, string value)
        {
            XmlAttribute attribute = node.OwnerDocument.CreateAttribute(name);
            node.Attributes.Append(attribute);
            if (value != null)
                attribute.Value = value;
            return attribute;
        }

        public static XmlAttribute AddAttribute(this XmlNode node, string name)
        {
            return AddAttribute(node, name, null);
        }

        /// <summary>
        /// Copies the namespace declarations of sourceDoc's root onto destDoc's root, overwriting
        /// any with the same name.
        /// </summary>
        public static void ImportNamespaces(this XmlDocument destDoc, XmlDocument sourceDoc)
        {
            var sourceNsMgr = CreateNamespaceManager(sourceDoc);

            ImportNamespaces(destDoc, sourceNsMgr);
        }

        /// <summary>
        /// The manager also lists the built-in prefixes; the empty one is skipped here because the
        /// default namespace is written in the step above, and "xmlns" and "xml" because XML binds
        /// them itself.
        /// </summary>
        public static void ImportNamespaces(this XmlDocument destDoc, XmlNamespaceManager nsSourceManager)
        {
            // set default namespace (xmlns=)
            if (nsSourceManager.DefaultNamespace != "")
                SetAttribute(destDoc.DocumentElement, "xmlns", nsSourceManager.DefaultNamespace, null);

            foreach (string ns in nsSourceManager)
            {
                // skip default namepsace and the built-in prefixes
                if (ns != "xmlns" && ns != "xml" && ns != "")
                {
                    // A null default makes SetAttribute always write, so every prefix becomes an
                    // "xmlns:prefix" attribute.
                    string attribName = "xmlns" + (ns != "" ? ":" + ns : "");
                    SetAttribute(destDoc.DocumentElement, attribName, nsSourceManager.LookupNamespace(ns), null);
                }
            }
        }

        /// <summary>
        /// Removes namespace declarations from this node only, not from its descendants. The loop
        /// runs backwards so that a removal does not shift indexes still to be visited.
        /// </summary>
        public static void RemoveNamespaces(XmlNode node)
        {
            if (node.Attributes != null)
            {
                for (int a = node.Attributes.Count - 1; a >= 0; a--)
                {
                    if (node.Attributes[a].Prefix == "xmlns" || node.Attributes[a].Name == "xmlns")
                        node.Attributes.RemoveAt(a);
                }
            }
        }

        /// <summary>
        /// Branches are tried in order, and IsAssignableFrom lets a broader T take the first fit,
        /// so object or IComparable get the raw string. Bool is true only for "true" in any case or
        /// for "1", and never fails. Int, float and double parse with the current culture, and an
        /// empty string gives default(T). Any other T throws ArgumentException.
        /// </summary>
        private static T Convert<T>(string value)
        {
            object convValue = null;

            if (typeof(T).IsAssignableFrom(typeof(string)))
                convValue = value;
            else if (typeof(T).IsAssignableFrom(typeof(bool)))
                convValue = (value.ToLower() == "true" || value == "1");
            else if (typeof(T).IsAssignableFrom(typeof(int)))
            {
                if (value == "") return default(T);
                convValue = int.Parse(value);
            }
            else if (typeof(T).IsAssignableFrom(typeof(float)))
            {
                if (value == "") return default(T);
                convValue = float.Parse(value);
            }
            else if (typeof(T).IsAssignableFrom(typeof(double)))
            {
                if (value == "") return default(T);
                convValue = double.Parse(value);
            }
            else
                throw new ArgumentException(string.Format("The generic type \"{0}\" not supported.", typeof(T)), "T");

            return (T)convValue;
        }

        /// <summary>
        /// Always throws, so callers treat the call as the end of their path.
        /// </summary>
        private static void ThrowAttributeNotFound(string parentName, string name)
        {
            throw new XmlException(string.Format("Attribute \"{0}\" not found in node \"{1}\".", name, parentName));
        }

        /// <summary>
        /// A null value, or the same reference, counts as default. Otherwise the text forms are
        /// compared, so 0.0 and 0 match as "0".
        /// </summary>
        private static bool IsDefaultValue(object value, object defaultValue)
        {
            if (value == null || object.ReferenceEquals(value, defaultValue))
                return true;
            else if (defaultValue == null)
                return false;
            else
            {
                string valueText = value.ToString();
                return (valueText == defaultValue.ToString());
            }
        }

        /// <summary>
        /// Builds a new Regex on each call, and the pattern is unanchored. An invalid pattern
        /// throws ArgumentException.
        /// </summary>
        private static bool MatchName(string name, string searchPattern)
        {
            Regex regex = new Regex(searchPattern);
            return regex.Match(name).Success;
        }

        /// <summary>
        /// newParentNode takes replaceNode's place, and replaceNode then becomes its last child.
        /// The swap comes first so that replaceNode is detached before AppendChild moves it. Both
        /// nodes must belong to the same document.
        /// </summary>
        public static void InsertAsParent(XmlNode newParentNode, XmlNode replaceNode)
        {
            XmlNode parentNode = replaceNode.ParentNode;

            // swap node with parent node to move first node into parent node
            parentNode.ReplaceChild(newParentNode, replaceNode);

            // then add it back again which is now is replacement node
            newParentNode.AppendChild(replaceNode);
        }
    
    }
}
