/*
 * Holds an editor project's settings, its XAML namespace declarations and a collection of items,
 * each pairing a node path with a fragment of XML text. ProjectItems sets each added item's
 * Project back-reference, which CreateDocument needs for the namespaces. Find matches item paths
 * against the path string that GetNodePath builds for a node.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows;
using System.Windows.Media.Media3D;
using System.Xml.Serialization;
using System.Collections.ObjectModel;

namespace XamlEditor
{
	[Serializable]
	public class Project
	{
		[Browsable(false)]
		[DefaultValue(false)]
		public bool WrapInControl { get; set; }
		readonly List<Namespace> _namespaces = new List<Namespace>();
		public Project()
		{
			OutputName = "";
			HasTerrain = true;
			MakePathsRelative = true;
			Class = "";
			InputFilename = "";

			// Passing this lets ProjectItems set the back-reference on every item it receives.
			ProjectItems = new ProjectItems(this);
		}

		public List<Namespace> NameSpaces
		{
			get { return _namespaces; }
			// Replaces the contents, not the list, so a list reference obtained from the getter
			// stays current; a null value clears the list and then AddRange throws.
			set
			{
				_namespaces.Clear();
				_namespaces.AddRange(value);
			}
		}

		public string Class { get; set; }
		[Editor(typeof(System.Windows.Forms.Design.FileNameEditor), typeof(UITypeEditor))]
		public string InputFilename { get; set; }

		public ProjectItems ProjectItems { get; set; }

		[DefaultValue(true)]
		public bool MakePathsRelative { get; set; }

		[Browsable(false)]
		public bool RemoveViewport { get; set; }

		[Browsable(false)]
		public bool CleanRedundentNodes { get; set; }

		[Browsable(false)]
		public bool ImmediateMakePathsRelative { get; set; }

		[Browsable(false)]
		[DefaultValue(true)]
		public bool HasTerrain { get; set; }

		[XmlIgnore]
		[Browsable(false)]
		public bool Modified { get; set; }

		[DisplayName("Output Name")]
		[Editor(typeof(System.Windows.Forms.Design.FileNameEditor), typeof(UITypeEditor))]
		public string OutputName { get; set; }

		[DisplayName("Model Rotation")]
		public ModelRotation RotateModel { get; set; }
	}

	public class Namespace
	{
		public Namespace()
		{
			Name = "";
			ClrNamespace = "";
			Assembly = "";
			Url = "";
		}

		public Namespace(string name, string url)
		{
			ClrNamespace = "";
			Assembly = "";

			Name = name;
			Url = url;
		}

		[ParenthesizePropertyName(true)]
		public string Name { get; set; }

		[DisplayName("Clr-Namespace")]
		public string ClrNamespace { get; set; }
		public string Assembly { get; set; }
		public string Url { get; set; }

		/// <summary>
		/// Hash and equality use Name alone, so two namespaces with the same prefix but different
		/// URLs count as equal.
		/// </summary>
		public override int GetHashCode()
		{
			return Name.GetHashCode();
		}

		public override bool Equals(object obj)
		{
			if (base.Equals(obj))
				return true;

			Namespace objAsNamespace = obj as Namespace;
			if (objAsNamespace != null)
				return this.Name == objAsNamespace.Name;
			return false;
		}

		public string GetUrlString()
		{
			// A non-empty Url wins; otherwise ClrNamespace "A.B" and Assembly "C" give
			// "clr-namespace:A.B;assembly=C".
			return Url != "" ? Url : "clr-namespace:" + ClrNamespace + ";assembly=" + Assembly;
		}
	}

	public class ProjectItems : ObservableCollection<ProjectItem>
	{
		readonly Project _project;

		/// <summary>
		/// Walks up from the node, prepending each element name, until an ancestor with x:Name is
		/// met, which adds only "[name]". A Button under a StackPanel under a Grid named root gives
		/// "[root]/StackPanel/Button"; the loop ends at the document, whose Attributes is null.
		/// </summary>
		public static string GetNodePath(System.Xml.XmlNode node)
		{
			string path = "";
			while (node != null && node.Attributes != null)
			{
				System.Xml.XmlAttribute nameAtt = node.Attributes["x:Name"];
				if (nameAtt != null)
				{
					path = "[" + nameAtt.Value + "]/" + path;
					return path.Substring(0, path.Length - 1);
				}
				path = node.Name + "/" + path;
				node = node.ParentNode;
			}
			// With no named ancestor the full element chain is returned; a null start node yields
			// null.
			return path != "" ? path.Substring(0, path.Length - 1) : null;
		}

		/// <summary>
		/// Add and Insert both route here; because Project is not serialized, this is what sets the
		/// back-reference on every item added, including by the serializer.
		/// </summary>
		protected override void InsertItem(int index, ProjectItem item)
		{
			base.InsertItem(index, item);
			item.Project = _project;
		}

		public ProjectItems(Project project)
		{
			_project = project;
		}

		public ProjectItem Find(string path)
		{
			foreach (ProjectItem projectItem in this)
			{
				if (projectItem.Path == path)
					return projectItem;
			}
			return null;
		}

		public ProjectItem Find(System.Xml.XmlNode node)
		{
			string path = GetNodePath(node);
			if (path != null)
				return Find(path);
			return null;
		}
	}

	public class ProjectItem
	{
		Project _project;
		public ProjectItem()
		{
		}

		public ProjectItem(Project project)
		{
			_project = project;
		}

		string _path = "";
		string _xmlText = "";

		public override string ToString()
		{
			return _path;
		}

		public System.Xml.XmlDocument CreateDocument(System.Xml.XmlDocument sourceDoc)
		{
			System.Xml.XmlDocument enhancmentDoc = new System.Xml.XmlDocument();
			System.Xml.XmlNode xmlNode = enhancmentDoc.CreateElement("xml");
			enhancmentDoc.AppendChild(xmlNode);
			System.Xml.XmlNamespaceManager nm = XmlDocumentHelper.CreateNamespaceManager(sourceDoc);

			foreach (Namespace nameSpace in _project.NameSpaces)
			{
				// A project namespace replaces any mapping for the same prefix taken from the
				// source document.
				if (nm.HasNamespace(nameSpace.Name))
					nm.RemoveNamespace(nameSpace.Name, nm.LookupNamespace(nameSpace.Name));
				nm.AddNamespace(nameSpace.Name, nameSpace.GetUrlString());
			}

			XmlDocumentHelper.ImportNamespaces(enhancmentDoc, nm);
			// Turning the self-closed root "<xml ... />" into an open tag lets the item's text be
			// appended and closed; text that is not well-formed or uses undeclared prefixes makes
			// LoadXml throw.
			string enhancmentDocText = enhancmentDoc.OuterXml.Replace(" />", ">") + XmlText + "</xml>";
			enhancmentDoc.LoadXml(enhancmentDocText);
			return enhancmentDoc;
		}

		public string Path
		{
			get
			{
				return _path;
			}
			set
			{
				_path = value;
			}
		}

		public string XmlText
		{
			get
			{
				return _xmlText;
			}
			set
			{
				_xmlText = value;
			}
		}

		[XmlIgnore]
		public Project Project
		{
			get
			{
				return _project;
			}
			internal set
			{
				_project = value;
			}
		}
	}
}
