/*
 * Tests how project items, which hold override XML for nodes of a XAML source document, are
 * addressed and written back. A node path starts from the nearest ancestor with an x:Name, written
 * in brackets. When there is no such ancestor, it starts from the root element's name. Find
 * matches a node to the item with that path. CreateDocument turns an item's text into an editable
 * document, and XmlMergeDocument links that document back to its item so an update rewrites the
 * item's text and marks the project modified.
 */
using System.Collections.Generic;
using System.Xml;
using Xunit;

namespace XamlEditor.Tests
{
    public class ProjectItemTests
    {
        /// <summary>
        /// A clr-namespace URI that the project declares under the newton prefix, so an attribute
        /// in it is written back as newton:World.Body.
        /// </summary>
        private const string Newton = "clr-namespace:System.Physics.RidgedBody.NewtonDynamics;assembly=System.Physics.RidgedBody.NewtonDynamics";

        private static readonly XmlDocument Source = XmlDocumentHelperTests.Load(
            "<Grid xmlns='" + XmlDocumentHelperTests.Presentation + "' xmlns:x='" + XmlDocumentHelperTests.Xaml + "'>" +
            "<ModelVisual3D x:Name='car'><ModelVisual3D.Content><GeometryModel3D /></ModelVisual3D.Content></ModelVisual3D>" +
            "<ModelVisual3D /></Grid>");

        [Fact]
        public void GetNodePathAndFind_NameTheNodeFromItsNearestNamedAncestor()
        {
            XmlNode car = Source.DocumentElement.FirstChild;
            XmlNode geometry = car.FirstChild.FirstChild;
            var project = new Project();
            // The path is written by hand in the form GetNodePath produces, so Find can match the
            // GeometryModel3D through this string.
            var item = new ProjectItem { Path = "[car]/ModelVisual3D.Content/GeometryModel3D" };
            project.ProjectItems.Add(item);

            Assert.Equal("[car]", ProjectItems.GetNodePath(car));
            Assert.Equal(item.Path, ProjectItems.GetNodePath(geometry));
            // The last ModelVisual3D has no name and no named ancestor, so its path starts at the
            // root element Grid.
            Assert.Equal("Grid/ModelVisual3D", ProjectItems.GetNodePath(Source.DocumentElement.LastChild));
            Assert.Same(item, project.ProjectItems.Find(geometry));
            // car has the path [car] but no item carries that path, so Find gives null.
            Assert.Null(project.ProjectItems.Find(car));
        }

        [Fact]
        public void CreateDocument_OverrideEditedAndWrittenBackThroughTheMergeDocument()
        {
            // Dynamics › Xml › Add ...: the override document carries the project's namespaces.
            var project = new Project();
            project.NameSpaces.Add(new Namespace("", XmlDocumentHelperTests.Presentation));
            project.NameSpaces.Add(new Namespace("x", XmlDocumentHelperTests.Xaml));
            project.NameSpaces.Add(new Namespace("newton", Newton));
            var item = new ProjectItem { Path = "[car]", XmlText = "<current Opacity=\"1\" />" };
            project.ProjectItems.Add(item);

            XmlDocument doc = item.CreateDocument(Source);
            // The override's elements are in the default namespace, which XPath reaches only
            // through the prefix default that the manager binds to it.
            XmlNode current = doc.SelectSingleNode("//default:current", XmlDocumentHelper.CreateNamespaceManager(Source, "default"));
            XmlDocumentHelper.AddAttribute(current, "newton:World.Body", Newton, "null");
            var mergeDocument = new XmlMergeDocument(new XmlDocument(), new Dictionary<XmlNode, XmlNode>());
            // The mapping is keyed by the override document itself, which links it to the item
            // that UpdateProjectItem and GetProjectItem use.
            mergeDocument.ProjectItemMapping[doc] = item;
            mergeDocument.UpdateProjectItem(doc);

            // The text runs from the override's first element up to the closing </xml>.
            Assert.Equal("<current Opacity=\"1\" newton:World.Body=\"null\" />" + System.Environment.NewLine, item.XmlText);
            Assert.True(project.Modified);
            // A node of the source document has no override, so the designer finds no item to write into.
            Assert.Same(item, mergeDocument.GetProjectItem(current));
            Assert.Null(mergeDocument.GetProjectItem(Source.DocumentElement));
        }
    }
}
