/*
 * Tests XmlDocumentHelper against small XAML documents. It writes nodes as indented text and
 * renames the class part of an element name. It runs XPath over the default namespace through a
 * chosen prefix and moves namespace declarations to a new root. It copies nodes into another
 * document while recording each copy's source, and it reads and writes values held as child
 * elements or attributes. Load and the two namespace constants are shared with ProjectItemTests,
 * which builds its source document from them.
 */
using System.Collections.Generic;
using System.Xml;
using Xunit;

namespace XamlEditor.Tests
{
    public class XmlDocumentHelperTests
    {
        /// <summary>
        /// The WPF presentation and XAML language namespace URIs, internal so that ProjectItemTests
        /// declares the same namespaces.
        /// </summary>
        internal const string Presentation = "http://schemas.microsoft.com/winfx/2006/xaml/presentation";
        internal const string Xaml = "http://schemas.microsoft.com/winfx/2006/xaml";

        /// <summary>
        /// A malformed literal makes LoadXml throw XmlException, which fails whichever test or
        /// static field called this.
        /// </summary>
        internal static XmlDocument Load(string xml)
        {
            var doc = new XmlDocument();
            doc.LoadXml(xml);
            return doc;
        }

        [Fact]
        public void GetNodeAsText_WritesTheNodeWithOrWithoutItsOuterTags()
        {
            // Built as File › Import › Ogre xml mesh does: the elements are in the namespace that
            // the root then declares.
            var doc = new XmlDocument();
            XmlNode group = doc.AppendChild(doc.CreateElement("Model3DGroup", Presentation));
            group.AppendChild(doc.CreateElement("GeometryModel3D", Presentation));
            // The expected text shows this declaration once on the root and none on the child,
            // which shares the root's namespace.
            XmlDocumentHelper.AddAttribute(group, "xmlns", Presentation);

            string nl = System.Environment.NewLine;
            // The whole document comes out indented by two spaces with Environment.NewLine line
            // ends, while true as the third argument drops the outer tags, as the next assertion
            // shows.
            Assert.Equal("<Model3DGroup xmlns=\"" + Presentation + "\">" + nl + "  <GeometryModel3D />" + nl + "</Model3DGroup>",
                XmlDocumentHelper.GetNodeAsText(doc, false, false));
            Assert.Equal("<GeometryModel3D />", XmlDocumentHelper.GetNodeAsText(group, false, true));
        }

        [Fact]
        public void RenameNodeClass_KeepsPropertyNamespaceAttributesAndChildren()
        {
            // Conversion › Convert to Model3D
            XmlDocument doc = Load("<ModelVisual3D xmlns='" + Presentation + "'><ModelVisual3D.Transform a='1'><TranslateTransform3D /></ModelVisual3D.Transform></ModelVisual3D>");

            // The first child is the property element ModelVisual3D.Transform, so only the part
            // before the dot changes, giving Model3DGroup.Transform.
            XmlNode renamed = XmlDocumentHelper.RenameNodeClass(doc.DocumentElement.FirstChild, "Model3DGroup");

            // The renamed element takes the old one's place, so the parent still finds it as its
            // first child.
            Assert.Same(renamed, doc.DocumentElement.FirstChild);
            Assert.Equal("Model3DGroup.Transform", renamed.Name);
            Assert.Equal(Presentation, renamed.NamespaceURI);
            Assert.Equal("1", renamed.Attributes["a"].Value);
            Assert.Equal(Presentation, renamed.FirstChild.NamespaceURI);
            // For the root, whose name has no dot part, the call returns null.
            Assert.Null(XmlDocumentHelper.RenameNodeClass(doc.DocumentElement, "Model3DGroup"));
        }

        [Fact]
        public void CreateNamespaceManager_ReachesTheDefaultNamespaceThroughItsPrefix()
        {
            // Edit › Remove Viewport and the root test of Edit › Wrap In Control
            XmlDocument doc = Load("<Grid xmlns='" + Presentation + "' xmlns:x='" + Xaml + "'><Viewport3D><ModelVisual3D /><ModelVisual3D /></Viewport3D></Grid>");

            // XPath 1.0 has no default namespace, so the default namespace is bound to the prefix
            // default for queries.
            XmlNamespaceManager nsManager = XmlDocumentHelper.CreateNamespaceManager(doc, "default");

            Assert.Equal(2, doc.SelectNodes("//default:Viewport3D/default:ModelVisual3D", nsManager).Count);
            Assert.Same(doc.DocumentElement, doc.SelectSingleNode("/default:Grid", nsManager));
            Assert.Equal(Xaml, nsManager.LookupNamespace("x"));
            // Without the prefix argument, the manager binds no default prefix.
            Assert.False(XmlDocumentHelper.CreateNamespaceManager(doc).HasNamespace("default"));
        }

        [Fact]
        public void ImportNamespaces_DeclaresTheSourceNamespacesOnTheNewRootOnly()
        {
            // Edit › Wrap In Control: a new Grid root takes over the declarations of the old root.
            XmlDocument doc = Load("<ModelVisual3D xmlns='" + Presentation + "' xmlns:x='" + Xaml + "' x:Name='m' />");
            // The manager is built before the root is removed, so it still holds the old root's
            // declarations.
            XmlNamespaceManager nsManager = XmlDocumentHelper.CreateNamespaceManager(doc);
            XmlNode oldRoot = doc.DocumentElement;
            doc.RemoveAll();
            // DefaultNamespace gives the presentation URI, so the new Grid is in the old root's
            // namespace.
            doc.AppendChild(doc.CreateElement("Grid", nsManager.DefaultNamespace)).AppendChild(oldRoot);

            XmlDocumentHelper.ImportNamespaces(doc, nsManager);
            // This strips the declarations from the moved element. The expected text still shows
            // x:Name because x is now declared on the new root.
            XmlDocumentHelper.RemoveNamespaces(oldRoot);

            // Exactly the two declarations end up on the new Grid, and no other attributes.
            Assert.Equal(2, doc.DocumentElement.Attributes.Count);
            Assert.Equal(Presentation, doc.DocumentElement.GetAttribute("xmlns"));
            Assert.Equal(Xaml, doc.DocumentElement.GetAttribute("xmlns:x"));
            Assert.Equal("<ModelVisual3D x:Name=\"m\" />", XmlDocumentHelper.GetNodeAsText(doc.DocumentElement, false, true));
        }

        [Fact]
        public void ImportNodesMappingNamespace_CopiesTextAndMapsEachCopyToItsSource()
        {
            // ConvertXml, behind Edit › Copy, File › Export and the View tab
            XmlDocument source = Load("<Grid xmlns='" + Presentation + "' xmlns:x='" + Xaml + "'><TextBlock x:Name='t'>hello<!--note--></TextBlock></Grid>");
            var doc = new XmlDocument();
            // Only the root is imported, with deep set to false, and the helper supplies the
            // children so that each copy is recorded in mapping.
            doc.AppendChild(doc.ImportNode(source.DocumentElement, false));
            var mapping = new Dictionary<XmlNode, XmlNode>();

            foreach (XmlNode child in XmlDocumentHelper.ImportNodesMappingNamespace(mapping, doc, source.DocumentElement.ChildNodes, true))
                doc.DocumentElement.AppendChild(child);

            // Equal outer XML shows that each copy keeps its source's namespace without adding any
            // declarations.
            Assert.Equal(source.DocumentElement.OuterXml, doc.DocumentElement.OuterXml);
            // There are three entries, for the TextBlock, its text and its comment, and none for
            // the root copied by ImportNode.
            Assert.Equal(3, mapping.Count);
            Assert.Same(source.DocumentElement.FirstChild, mapping[doc.DocumentElement.FirstChild]);
            Assert.Same(source.DocumentElement.FirstChild.FirstChild, mapping[doc.DocumentElement.FirstChild.FirstChild]);
        }

        [Fact]
        public void ElementValues_AreTheElementText()
        {
            XmlDocument doc = Load("<a><b>1</b></a>");
            XmlNode root = doc.DocumentElement;

            // The name is matched as a regular expression, anchored here so only b fits.
            Assert.Equal("1", XmlDocumentHelper.GetElementValue(root, "^b$", null));
            Assert.Equal(1, XmlDocumentHelper.GetElementValue<int>(root, "^b$", 0));
            // No c exists yet, so SetElement creates one after b and returns true.
            Assert.True(XmlDocumentHelper.SetElement(root, "c", 2, 0));
            Assert.Equal("2", root["c"].InnerText);
            // The pattern finds the existing b, and its text changes from 1 to 3 in place, as the
            // final markup shows.
            XmlDocumentHelper.SetAttributeOrElement(root, "^b$", "b", 3, 0);
            Assert.Equal("<a><b>3</b><c>2</c></a>", root.OuterXml);
        }

        [Fact]
        public void SetAttribute_NullValueRemovesTheAttribute()
        {
            XmlNode root = Load("<a b='1' />").DocumentElement;

            // A null value removes b, and the call returns false.
            Assert.False(XmlDocumentHelper.SetAttribute(root, "b", null, 0));
            Assert.Equal(0, root.Attributes.Count);
        }

        [Fact]
        public void ImportNamespaces_SetsOnlyTheDeclarationOfTheSamePrefix()
        {
            // The xx declaration is kept while the source document's default and x declarations
            // are added beside it.
            XmlDocument doc = Load("<xml xmlns:xx='urn:xx' />");

            XmlDocumentHelper.ImportNamespaces(doc, Load("<Grid xmlns='" + Presentation + "' xmlns:x='" + Xaml + "' />"));

            Assert.Equal(Presentation, doc.DocumentElement.GetAttribute("xmlns"));
            Assert.Equal(Xaml, doc.DocumentElement.GetAttribute("xmlns:x"));
            Assert.Equal("urn:xx", doc.DocumentElement.GetAttribute("xmlns:xx"));
        }
    }
}
