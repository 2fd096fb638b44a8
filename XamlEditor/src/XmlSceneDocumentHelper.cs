/*
 * Connects a XAML XmlDocument to the live WPF scene built from it. The constructor maps each
 * namespace prefix of the document into a type mapper. ProcessDocument then walks the XML and the
 * scene tree together from the root. It resolves each element to a type, checks it against the
 * object at the same position, and stores the node on the object under "XmlNode" in
 * DesignerUserData. Along the way it links bodies, joints and constraints, and names bodies and
 * constraints, gathering those into NamedNodes. The static members work the other way: they write
 * property values into XAML nodes and map CLR types to prefixes and qualified names.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using System.Xml;
using Designer3DLib;
using System.Physics.RidgedBody.NewtonDynamics;

namespace XamlEditor
{
    public class XmlSceneDocumentHelper
    {
        /// <summary>
        /// One listed scene item: its name, the XAML node it came from (an element or an
        /// attribute), and the live object it matches.
        /// </summary>
        public class DocNamedElement
        {
            public string Name { get; set; }
            public XmlNode XmlNode { get; set; }
            public DependencyObject SceneElement { get; set; }
        }

        /// <summary>
        /// Holds the type mapper with one mapping per namespace prefix of the document, used by
        /// SetAttachedProperties to turn element names into CLR types.
        /// </summary>
        readonly ParserContext _context;
        /// <summary>
        /// Filled during ProcessDocument with named bodies and joint constraints. Visuals are named
        /// but not listed here, and a second ProcessDocument call appends without clearing.
        /// </summary>
        public List<DocNamedElement> NamedNodes { get; private set; }

        /// <summary>
        /// Reads a URI such as "clr-namespace:A.B;assembly=C" into CLR namespace "A.B" and assembly
        /// "C". 14 and 9 are the lengths of the two keys, so a key with no value is skipped. A URI
        /// with neither key gives two empty strings, and a repeated key keeps its last value.
        /// </summary>
        public static NamespaceMapEntry CreateNamespaceMapEntry(string xmlNamespace, string namespaceUrl)
        {
            string clrNamespace = "";
            string assemblyName = "";

            string[] parts = namespaceUrl.Split(';');
            foreach (string rawPart in parts)
            {
                string part = rawPart.Trim();
                if (part.Length > 14 && part.StartsWith("clr-namespace:"))
                    clrNamespace = part.Substring(14);
                else if (part.Length > 9 && part.StartsWith("assembly=")) 
                    assemblyName = part.Substring(9);
            }

            return new NamespaceMapEntry(xmlNamespace, assemblyName, clrNamespace);
        }

        public XmlSceneDocumentHelper(XmlDocument doc)
        {
            NamedNodes = new List<DocNamedElement>();

            _context = new ParserContext();
            _context.XamlTypeMapper = XamlTypeMapper.DefaultMapper;

            XmlNamespaceManager nsManager = XmlDocumentHelper.CreateNamespaceManager(doc);
            foreach (string prefix in nsManager) // nsManager pushes default namespace as "" (string.Empty)
            {
                // Every prefix in scope is registered, including those whose URI has no
                // clr-namespace part; they map to an empty namespace and assembly.
                NamespaceMapEntry entry = CreateNamespaceMapEntry(prefix, nsManager.LookupNamespace(prefix));
                _context.XamlTypeMapper.AddMappingProcessingInstruction(entry.XmlNamespace, entry.ClrNamespace, entry.AssemblyName);
            }
        }

        /// <summary>
        /// obj must be the live object built from doc. If its type does not match the root element,
        /// an InvalidOperationException is thrown.
        /// </summary>
        public void ProcessDocument(DependencyObject obj, XmlDocument doc)
        {
            SetAttachedProperties(obj, doc.DocumentElement);
        }

        private bool SetAttachedProperties(DependencyObject obj, XmlNode node)
        {
            Type type = _context.XamlTypeMapper.GetType(node.Prefix, node.LocalName);

            if (type == null)
            {
                // When the mapper finds no type, these four element names are still recognised,
                // whatever namespace they are in.
                switch (node.LocalName)
                {
                    case "Grid": type = typeof(Grid); break;
                    case "UserControl": type = typeof(UserControl); break;
                    case "Viewport3D": type = typeof(Viewport3D); break;
                    case "ModelVisual3D": type = typeof(ModelVisual3D); break;
                }
            }

            if (type != null)
            {
                // The object's type must equal the resolved type exactly, so a subclass also
                // fails. This keeps the parallel walk of XML and scene tree in step.
                if (obj.GetType() != type)
                    throw new InvalidOperationException(
                        string.Format("The Xml document does not match with the expected Visual. Expecting \"{0}\" but found \"{1}\"", node.Name, obj.GetType().Name));

                // Links the live object to its node. Set_Item_Property_Value reads this link back
                // to find where a changed value is written.
                DesignerUserData.SetValue(obj, "XmlNode", node);

                if (obj is ModelVisual3D)
                {
                    ModelVisual3D visual3D = (ModelVisual3D)obj;

                    // Visuals get their x:Name as item name but are not added to NamedNodes.
                    SetName(obj, node, false);

                    string name = Designer3D.GetItemName(visual3D);
                    // A name such as "locStart" marks the visual as a locator, while "local" does
                    // not; see IsLowerCasePrefix.
                    if (name != null)
                        if (IsLowerCasePrefix(name, "loc"))
                        {
                            Designer3D.SetIsLocator(visual3D, true);
                        }

                    Body body = World.GetBody(visual3D);
                    if (body != null)
                    {
                        XmlNode bodyNode = GetBodyNode(node);
                        if (bodyNode != null)
                        {
                            // Without an x:Name, a Visual3DBodyBase borrows its visual's item
                            // name, and any other body takes its type name. A Visual3DBodyBase
                            // whose visual has no name stays unnamed and unlisted. SetName returns
                            // null for an attribute bodyNode, so an attribute always takes this
                            // path.
                            if (SetName(body, bodyNode, true) == null)
                            {
                                if (body is Visual3DBodyBase)
                                {
                                    string visualName = Designer3D.GetItemName(((Visual3DBodyBase)body).Visual);

                                    if (visualName != null)
                                    {
                                        Designer3D.SetItemName(body, visualName);
                                        AddNamedItem(visualName, bodyNode, body);
                                    }
                                }
                                else
                                {
                                    Designer3D.SetItemName(body, body.GetType().Name);
                                    AddNamedItem(body.GetType().Name, bodyNode, body);
                                }
                            }

                            // MUST create the node value even if there is no name
                            DesignerUserData.SetValue(body, "XmlNode", bodyNode);
                        }

                        // The joint node is looked up under the body node. For a UserJoint, its
                        // constraints are then paired with the joint node's children in order.
                        if (body.Joint != null)
                        {
                            XmlNode jointNode = GetJointNode(bodyNode);
                            if (jointNode != null)
                            {
                                DesignerUserData.SetValue(body.Joint, "XmlNode", jointNode);

                                if (body.Joint is UserJoint)
                                {
                                    UserJoint userJoint = (UserJoint)body.Joint;
                                    SetChildrenAttachedProperties(userJoint.Constraints, jointNode.ChildNodes);
                                }
                            }
                        }
                    }
                }
                else if (obj is UserJointConstraint)
                {
                    // Constraints without x:Name are named and listed by type name, so several
                    // unnamed constraints of one type share a name.
                    if (SetName(obj, node, true) == null)
                    {
                        Designer3D.SetItemName(obj, obj.GetType().Name);
                        AddNamedItem(obj.GetType().Name, node, obj);
                    }
                }

                // Viewport3D is tested before FrameworkElement because it is one too. Its 3D
                // Children, not its visual-tree children, are what match its XML children.
                if (obj is Viewport3D)
                    SetChildrenAttachedProperties(((Viewport3D)obj).Children, node.ChildNodes);
                else if (obj is FrameworkElement)
                {
                    // For other framework elements, the direct visual-tree children are copied
                    // into a list to pair with the XML children.
                    List<DependencyObject> children = new List<DependencyObject>();
                    for (int i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
                        children.Add(VisualTreeHelper.GetChild(obj, i));

                    SetChildrenAttachedProperties(children, node.ChildNodes);
                }
                else if (obj is ModelVisual3D)
                    SetChildrenAttachedProperties(((ModelVisual3D)obj).Children, node.ChildNodes);

                return true;
            }

            // False for a node whose name resolves to no type. The caller then tries the same
            // object against the next node.
            return false;
        }

        /// <summary>
        /// Copies the element's x:Name value into the item name and, when addName is true, lists it
        /// in NamedNodes. Returns the attribute's qualified name when a name was found, or null for
        /// a non-element node or a missing x:Name; callers only test for null.
        /// </summary>
        private string SetName(DependencyObject obj, XmlNode node, bool addName)
        {
            if (node is XmlElement)
            {
                XmlAttribute nameAttribute = node.Attributes["x:Name"];
                if (nameAttribute != null && nameAttribute.Name != "")
                {
                    if (addName) AddNamedItem(nameAttribute.Value, node, obj);
                    Designer3D.SetItemName(obj, nameAttribute.Value);
                    return nameAttribute.Name;
                }
            }

            return null;
        }

        /// <summary>
        /// Walks nodes and objects side by side: each matching node consumes the next object, and
        /// unresolved nodes are skipped. For nodes [X, Button, TextBox] where X resolves to no
        /// type, and objects [Button, TextBox], X leaves i at 0, then Button and TextBox take
        /// objects 0 and 1. The walk stops once every object is used.
        /// </summary>
        private void SetChildrenAttachedProperties<T>(IList<T> children, XmlNodeList nodes) where T : DependencyObject
        {
            int i = 0;
            foreach (XmlNode n in nodes)
            {
                if (i >= children.Count)
                    break;
                if (SetAttachedProperties(children[i], n))
                    i++;
            }
        }

        /// <summary>
        /// True only when s is longer than prefix, starts with it and the following character is
        /// upper case: "locStart" passes, "local" and "loc" do not.
        /// </summary>
        static bool IsLowerCasePrefix(string s, string prefix)
        {
            if (s.Length > prefix.Length)
                return s.StartsWith(prefix) && char.IsUpper(s[prefix.Length]);

            return false;
        }

        private void AddNamedItem(string name, XmlNode node, DependencyObject sceneElement)
        {
            NamedNodes.Add(new DocNamedElement() { Name = name, XmlNode = node, SceneElement = sceneElement });
        }


        /// <summary>
        /// Writes a changed property value into the XAML source behind item. Returns false in four
        /// cases: the runtime type has no public settable property of that name, the value's
        /// ToString is just its type's full name, no node is linked, or the source node has no
        /// project item. A linked attribute node throws instead.
        /// </summary>
        public static bool Set_Item_Property_Value(XmlMergeDocument mergeDoc, DependencyObject item, string itemName,
            string propertyName, object newValue, object ignoreIfDefaultValue)
        {
            if (item.GetType().GetProperty(propertyName) != null && item.GetType().GetProperty(propertyName).GetSetMethod() != null)
            {
                if (newValue.ToString() != newValue.GetType().FullName)
                {
                    XmlNode node = (XmlNode)DesignerUserData.GetValue(item, "XmlNode");
                    if (node != null)
                    {
                        if (node is XmlElement)
                        {
                            // FindSource maps the linked node to its source node, and the write
                            // happens there.
                            XmlNode nodeSrc = mergeDoc.FindSource(node);
                            // The designer writes its changes into overrides only.
                            if (nodeSrc != null && mergeDoc.GetProjectItem(nodeSrc) != null)
                            {
                                // The pattern matches any attribute or element name that ends with
                                // the property name, so both "Mass" and "Body.Mass" qualify. The value
                                // is written in the invariant culture that XAML reads.
                                XmlDocumentHelper.SetAttributeOrElement(nodeSrc, ".*" + propertyName + "$", propertyName, Convert.ToString(newValue, System.Globalization.CultureInfo.InvariantCulture), ignoreIfDefaultValue);
                                // The changed source document is handed back to the merge document
                                // before reporting success.
                                mergeDoc.UpdateProjectItem(nodeSrc.OwnerDocument);
                                return true;
                            }
                        }
                        else
                            throw new InvalidOperationException("Changing a property in an attribute value not supported yet.");
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// For a World.Body element the instance is its first child; an empty property element
        /// throws XmlException.
        /// </summary>
        public static XmlNode GetBodyNode(XmlNode visualNode)
        {
            XmlNode node = XmlDocumentHelper.FindElementOrAttribute(visualNode, true, "World.Body");

            if (node is XmlElement)
            {
                VerifyPropertyInstanceExists(node);
                return node.FirstChild;
            }

            // returns attribute or null
            return node;
        }

        static void VerifyPropertyInstanceExists(XmlNode propertyNode)
        {
            if (propertyNode.FirstChild == null)
                throw new XmlException(string.Format("The \"{0}\" Property element does not have an instance node.", propertyNode.Name));
        }

        public static XmlNode GetJointNode(XmlNode bodyNode)
        {
            XmlNode node = XmlDocumentHelper.FindElementOrAttribute(bodyNode, true, "Body.Joint");

            if (node is XmlElement)
            {
                VerifyPropertyInstanceExists(node);
                return node.FirstChild;
            }

            // returns attribute or null
            return node;
        }

        /// <summary>
        /// Returns the created node or attribute. null if no given properties are the same,
        /// or it's an attribute and "shortcutString" is false.
        /// </summary>
        public static XmlNode SetPropertyValue(XmlNode rootNode,
            DependencyProperty property, object value, bool shortcutString)
        {
            // "default" is the fallback prefix for the owner namespace below. XPath has no default
            // namespace, so elements can only be selected through a named prefix.
            XmlNamespaceManager nsManager = XmlDocumentHelper.CreateNamespaceManager(rootNode.OwnerDocument, "default");
            XmlNode node = rootNode;

            // Qualified name such as "p:Owner.Prop", using the owner type's prefix, or "default"
            // when no prefix maps its namespace.
            string propertyXamlName = GetTypeXamlName(nsManager, property.OwnerType, "default") + "." + property.Name;
            // The element created for a Type value takes the prefix of the property's declared
            // type, not of the Type passed in.
            string typePrefix = GetPrefixFromType(nsManager, property.PropertyType);
            string ownerNamespace = nsManager.LookupNamespace(GetPrefixFromType(nsManager, property.OwnerType) ?? "default");

            // Primitives and strings become attributes. An existing attribute is found by the bare
            // property name and overwritten with value.ToString().
            if (value.GetType().IsPrimitive || value is String)
            {
                XmlAttribute theAttribute = null;
                if (node.Attributes != null)
                    theAttribute = node.Attributes[property.Name];

                if (theAttribute == null)
                {
                    // shortcutString adds the qualified Owner.Property attribute in the owner's
                    // namespace; otherwise it adds a bare attribute named after the property.
                    if (shortcutString)
                        theAttribute = XmlDocumentHelper.AddAttribute(node, propertyXamlName, ownerNamespace, value.ToString());
                    else
                        theAttribute = XmlDocumentHelper.AddAttribute(node, property.Name, value.ToString());
                }
                else
                    theAttribute.Value = value.ToString();

                return theAttribute;
            }
            else
            {
                XmlNode xmlNode;
                // The "./" path searches only the children of rootNode, where the element is added.
                String xpath = "./" + propertyXamlName; 
                xmlNode = node.SelectSingleNode(xpath, nsManager);
                // The property element is reused if present, otherwise appended as the last child
                // of rootNode.
                if (xmlNode == null)
                {
                    xmlNode = node.AppendChild(node.OwnerDocument.CreateElement(propertyXamlName, ownerNamespace));
                }

                // Only an empty property element takes a value. For typeof(Foo) the result is a
                // child element named Foo in typePrefix's namespace. Other values throw
                // ArgumentException, and a property element that already has children throws
                // InvalidOperationException.
                if (!xmlNode.HasChildNodes)
                {
                    if (value is Type)
                    {
                        return xmlNode.AppendChild(node.OwnerDocument.CreateElement(
                                    typePrefix, ((Type)value).Name, nsManager.LookupNamespace(typePrefix)));
                    }
                    else
                        throw new ArgumentException("Only \"Type\" values currently supported.");
                }
                else
                    throw new InvalidOperationException(string.Format("The property \"{0}\" already has a value set.", property.Name));
            }
        } 
        /// <summary>
        /// Appends to instanceNode an empty element named after the Type in value, with the prefix
        /// mapped from type; a value that is not a Type makes the cast throw.
        /// </summary>
        public static XmlNode SetPropertyDefaultValue(XmlNode instanceNode, Type type, object value)
        {
            XmlNamespaceManager nsManager = XmlDocumentHelper.CreateNamespaceManager(instanceNode.OwnerDocument, "default");
            string typePrefix = GetPrefixFromType(nsManager, type);
            return instanceNode.AppendChild(instanceNode.OwnerDocument.CreateElement(
                        typePrefix, ((Type)value).Name, nsManager.LookupNamespace(typePrefix)));
        }
        /// <summary>
        /// Returns the created node or attribute. null if no given properties are the same,
        /// or it's an attribute and "shortcutString" is false.
        /// </summary>
        public static XmlNode SetPropertyValue(XmlNode rootNode,
            DependencyProperty property, object value)
        {
            return SetPropertyValue(rootNode, property, value, false);
        }

        /// <summary>
        /// Uses the prefix mapped to the type's CLR namespace, else defaultPrefix, else none. A
        /// type whose namespace maps to "d" gives "d:Body"; an unmapped one with no default gives
        /// "Body".
        /// </summary>
        static String GetTypeXamlName(XmlNamespaceManager nsManager, Type type, string defaultPrefix)
        {
            string prefix = GetPrefixFromType(nsManager, type);
            if (String.IsNullOrEmpty(prefix)) prefix = defaultPrefix;
            if (string.IsNullOrEmpty(prefix)) return type.Name;
            else return prefix + ":" + type.Name;
        }
        static String GetTypeXamlName(XmlNamespaceManager nsManager, Type type)
        {
            return GetTypeXamlName(nsManager, type, null);
        }

        /// <summary>
        /// A prefix whose URI has no clr-namespace part yields an empty CLR namespace, so types
        /// reachable only through standard XAML URIs get null.
        /// </summary>
        public static string GetPrefixFromType(XmlNamespaceManager nsManager, Type type)
        {
            foreach (string prefix in nsManager)
            {
                // The whole CLR namespace must match, so "A.B" does not match a mapping for "A.BC".
                // The first prefix found wins.
                if (CreateNamespaceMapEntry(prefix, nsManager.LookupNamespace(prefix)).ClrNamespace == type.Namespace) return prefix;
            }
            return null;
        }

        /// <summary>
        /// Builds the Owner.Property form used by property elements and attached attributes, with
        /// the prefix rules of GetTypeXamlName.
        /// </summary>
        public static String GetPropertyXamlName(XmlNamespaceManager nsManager, DependencyProperty property, string defaultPrefix)
        {
            return GetTypeXamlName(nsManager, property.OwnerType, defaultPrefix) + "." + property.Name;
        }

        public static String GetPropertyXamlName(XmlNamespaceManager nsManager, DependencyProperty property)
        {
            return GetPropertyXamlName(nsManager, property, null);
        }
    }
}
