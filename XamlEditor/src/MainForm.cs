using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.IO;
using System.Text;
using System.Globalization;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Serialization;
using System.Drawing;
using System.Windows.Media.Media3D;

using System.Reflection;

using ICSharpCode.TextEditor.Document;
using ICSharpCode.XmlEditor;
using System.Threading;

using System.Physics.RidgedBody.NewtonDynamics;

namespace XamlEditor
{
	/// <summary>
	/// Every handler here reads or rewrites the shared state held in the fields further down. Any
	/// code that changes _doc directly must raise _sourceVersion and _docVersion together, so the
	/// change is neither lost to a reparse nor hidden from the save prompt.
	/// </summary>
	public class MainForm : Form
	{
		private const string XAML_EXT = ".xaml";
		private const string ALL_FILES_FILTER = "All Files(*.*)|*.*";
		private const string XAML_PROJECT_EXT = ".xaml-project";
		private const string XAML_PROJECT_FILTER = "XAML Project Files (*.xaml-project)|*.xaml-project";
		private const string XAML_FILTER = "XAML Files (*.xaml)|*.xaml";
		/// <summary>
		/// The first entry matches both project files and plain XAML files, so Open accepts either;
		/// LoadDocument(string) then tells them apart by extension.
		/// </summary>
		private const string FILTER = "XAML Project Files (*.xaml-project)|*.xaml-project;*.xaml" + "|" +
			XAML_FILTER + "|" +
			ALL_FILES_FILTER;
		/// <summary>
		/// These element names are compared with XML names for tree icons, Model3D conversion,
		/// viewport removal and the check that a body or joint goes onto a ModelVisual3D.
		/// </summary>
		public const string MODEL_3D_GROUP = "Model3DGroup";
		public const string MODEL_VISUAL_3D = "ModelVisual3D";
		
		
		/// <summary>
		/// Declared under the prefix "newton" in the project's namespaces by
		/// menuDynamicsXmlAddNewtonNamespace_Click, which every body and joint command calls first.
		/// </summary>
		private const string NEWTON_NAMESPACE_URI = "clr-namespace:System.Physics.RidgedBody.NewtonDynamics;assembly=System.Physics.RidgedBody.NewtonDynamics";
		/// <summary>
		/// Namespace given to every element built by the Ogre mesh import, so the generated
		/// elements match the default namespace declared on the imported root.
		/// </summary>
		private const string PRESENTATION_NAMESPACE_URI = "http://schemas.microsoft.com/winfx/2006/xaml/presentation";

		private System.Windows.Forms.ToolStripContainer toolStripContainer1;
		private System.Windows.Forms.MenuStrip menuStrip1;
		private System.Windows.Forms.ToolStripMenuItem fileToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem menuFileOpen;
		private System.Windows.Forms.ToolStripMenuItem menuFileSaveAs;
		private System.Windows.Forms.ToolStripSeparator toolStripMenuItem1;
		private System.Windows.Forms.ToolStripMenuItem exitToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem editToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem menuEditRemoveViewport;
		private System.Windows.Forms.ToolStripMenuItem menuConversionConvertModel3D;
		private System.Windows.Forms.ToolStripMenuItem menuView;
		private System.Windows.Forms.ToolStripMenuItem menuViewExpandAll;
		private System.Windows.Forms.ToolStripSeparator toolStripMenuItem2;
		private System.Windows.Forms.ToolStripMenuItem menuEditCopy;
		private System.Windows.Forms.ToolStripMenuItem importToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem menuFileImportOgreXmlMesh;
		private System.Windows.Forms.ToolStripSeparator toolStripMenuItem3;
		private System.Windows.Forms.ToolStripMenuItem menuEditCleanRedundentNodes;
		private System.Windows.Forms.ToolStripMenuItem menuEditConvertToFinalOutput;
		private System.Windows.Forms.ToolStripMenuItem menuVoewCollapseAll;
		/// <summary>
		/// Shows _project itself, so grid edits change the project directly and are followed up in
		/// propProperties_PropertyValueChanged.
		/// </summary>
		private System.Windows.Forms.PropertyGrid propProperties;
		private System.Windows.Forms.TabControl tabsMain;
		private System.Windows.Forms.TabPage tabXml;
		private System.Windows.Forms.TreeView treeXmlDoc;
		private System.Windows.Forms.TabPage tabView;
		private System.Windows.Forms.ToolStripMenuItem menuEditResetXmlOverride;
		private System.Windows.Forms.ImageList imageList1;
		private System.Windows.Forms.ToolStripMenuItem menuViewExpandObjects;
        /// <summary>
        /// Receives the merged copy built by ConvertXml while the View tab is selected, and reports
        /// picks back through SelectionChanged.
        /// </summary>
        private Designer3DForm designer3D;
		private System.Windows.Forms.ContextMenuStrip contextMenuStrip1;
		private System.Windows.Forms.ToolStripMenuItem menuCopyXml;
		private System.Windows.Forms.TabPage tabSource;
		/// <summary>
		/// Holds the master text; any change it reports raises _sourceVersion so _doc is reparsed
		/// on next use.
		/// </summary>
		private XmlEditorControl edSource;
		private System.Windows.Forms.ToolStripMenuItem menuFileNew;
		private System.Windows.Forms.ToolStripSeparator toolStripMenuItem4;
		private System.Windows.Forms.ToolStripSeparator toolStripMenuItem5;
		private System.Windows.Forms.ToolStripMenuItem menuFileSave;
		private System.Windows.Forms.ToolStripMenuItem menuProject;
		private System.Windows.Forms.ToolStripMenuItem menuProjectImportNamespacesFromXmlDocument;
		/// <summary>
		/// These two strips stay hidden; tabsMain_Selected merges their items into menuStrip1 while
		/// their tab is active and reverts the merge when it is left.
		/// </summary>
		private System.Windows.Forms.MenuStrip sourceMenu;
		private System.Windows.Forms.MenuStrip treeMenu;
		private System.Windows.Forms.ToolStripMenuItem treeMenuViewMenu;
        private System.Windows.Forms.ToolStripMenuItem menuEditMakePathsRelative;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem6;
		private System.Windows.Forms.SplitContainer splitContainer2;
		private System.Windows.Forms.SplitContainer splitContainer1;
		private System.Windows.Forms.Panel pnlEnhance;
		private System.Windows.Forms.Label lblPath;
		/// <summary>
		/// Holds the override XML of the node selected in the tree; each change is stored in that
		/// node's project item by edEnhance_TextContentChanged.
		/// </summary>
		private XmlEditorControl edEnhance;
		private System.Windows.Forms.ToolStripMenuItem menuConversion;
		private System.Windows.Forms.ToolStripMenuItem menuDynamics;
		private System.Windows.Forms.ToolStripMenuItem menuDynamicsXml;
        private System.Windows.Forms.ToolStripMenuItem menuDynamicsXmlAddBodyNode;
        private System.Windows.Forms.ToolStripMenuItem menuDynamicsXmlAddNewtonNamespace;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem7;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem8;
        private System.Windows.Forms.ToolStripMenuItem menuDynamicsXmlAddSliderJoint;
        private System.Windows.Forms.ToolStripMenuItem menuDynamicsXmlAddHindgeJoint;
        private System.Windows.Forms.ToolStripMenuItem menuDynamicsXmlAddBallSocketJoint;
		private System.Windows.Forms.ToolStripMenuItem menuEditWrapInControl;
        private System.Windows.Forms.ToolStripMenuItem menuDynamicsXmlAddNullBody;
		private System.Windows.Forms.ToolStripMenuItem menuDynamicsXmlUserJoint;
		private System.Windows.Forms.ToolStripMenuItem menuDynamicsXmlUserJoint_AddUserJoint;
        private System.Windows.Forms.ToolStripMenuItem menuDynamicsXmlUserJoint_AddFixedLinearConstraint;
		private System.Windows.Forms.ToolStripSeparator toolStripMenuItem9;
		private System.Windows.Forms.ToolStripMenuItem menuDynamicsXmlUserJoint_AddFixedAngularConstraint;
		private System.Windows.Forms.ToolStripMenuItem menuDynamicsXmlUserJoint_AddFixedConstraint;
		private System.Windows.Forms.ToolStripSeparator toolStripMenuItem10;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem11;
        private System.Windows.Forms.ToolStripMenuItem menuDynamicsXmlUserJoint_AddLinearConstraint;
		private System.Windows.Forms.ToolStripMenuItem menuDynamicsXmlUserJoint_AddAngularConstraint;
		/// <summary>
		/// Filled with one entry per remembered file by UpdateResentFilesMenu.
		/// </summary>
		private System.Windows.Forms.ToolStripMenuItem menuFileResentFiles;
		private System.Windows.Forms.ToolStripSeparator toolStripMenuItem12;
		private System.Windows.Forms.ToolStripMenuItem menuFileExport;
		private System.Windows.Forms.ToolStripMenuItem menuHelp;
		private System.Windows.Forms.ToolStripMenuItem menuHelpAbout;
		private System.Windows.Forms.TableLayoutPanel tableEnhance;
		private System.Windows.Forms.Button btnClearEnhance;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// The components container owns the context menu and image list created with it in
			// InitializeComponent.
			if(disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() 
		{
            this.components = new System.ComponentModel.Container();
            this.toolStripContainer1 = new System.Windows.Forms.ToolStripContainer();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.tabsMain = new System.Windows.Forms.TabControl();
            this.tabSource = new System.Windows.Forms.TabPage();
            this.edSource = new XamlEditor.XmlEditorControl();
            this.sourceMenu = new System.Windows.Forms.MenuStrip();
            this.tabXml = new System.Windows.Forms.TabPage();
            this.splitContainer2 = new System.Windows.Forms.SplitContainer();
            this.treeXmlDoc = new System.Windows.Forms.TreeView();
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.menuCopyXml = new System.Windows.Forms.ToolStripMenuItem();
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.pnlEnhance = new System.Windows.Forms.Panel();
            this.tableEnhance = new System.Windows.Forms.TableLayoutPanel();
            this.lblPath = new System.Windows.Forms.Label();
            this.btnClearEnhance = new System.Windows.Forms.Button();
            this.edEnhance = new XamlEditor.XmlEditorControl();
            this.treeMenu = new System.Windows.Forms.MenuStrip();
            this.tabView = new System.Windows.Forms.TabPage();
            this.designer3D = new Designer3DForm();
            this.propProperties = new System.Windows.Forms.PropertyGrid();
            this.menuStrip1 = new System.Windows.Forms.MenuStrip();
            this.fileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.menuFileNew = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem4 = new System.Windows.Forms.ToolStripSeparator();
            this.menuFileOpen = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem5 = new System.Windows.Forms.ToolStripSeparator();
            this.menuFileSave = new System.Windows.Forms.ToolStripMenuItem();
            this.menuFileSaveAs = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripSeparator();
            this.importToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.menuFileImportOgreXmlMesh = new System.Windows.Forms.ToolStripMenuItem();
            this.menuFileExport = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem3 = new System.Windows.Forms.ToolStripSeparator();
            this.menuFileResentFiles = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem12 = new System.Windows.Forms.ToolStripSeparator();
            this.exitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.editToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.menuEditRemoveViewport = new System.Windows.Forms.ToolStripMenuItem();
            this.menuEditWrapInControl = new System.Windows.Forms.ToolStripMenuItem();
            this.menuEditCleanRedundentNodes = new System.Windows.Forms.ToolStripMenuItem();
            this.menuEditMakePathsRelative = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem6 = new System.Windows.Forms.ToolStripSeparator();
            this.menuEditConvertToFinalOutput = new System.Windows.Forms.ToolStripMenuItem();
            this.menuEditCopy = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem2 = new System.Windows.Forms.ToolStripSeparator();
            this.menuEditResetXmlOverride = new System.Windows.Forms.ToolStripMenuItem();
            this.menuView = new System.Windows.Forms.ToolStripMenuItem();
            this.menuProject = new System.Windows.Forms.ToolStripMenuItem();
            this.menuProjectImportNamespacesFromXmlDocument = new System.Windows.Forms.ToolStripMenuItem();
            this.menuConversion = new System.Windows.Forms.ToolStripMenuItem();
            this.menuConversionConvertModel3D = new System.Windows.Forms.ToolStripMenuItem();
            this.menuDynamics = new System.Windows.Forms.ToolStripMenuItem();
            this.menuDynamicsXml = new System.Windows.Forms.ToolStripMenuItem();
            this.menuDynamicsXmlAddNewtonNamespace = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem7 = new System.Windows.Forms.ToolStripSeparator();
            this.menuDynamicsXmlAddBodyNode = new System.Windows.Forms.ToolStripMenuItem();
            this.menuDynamicsXmlAddNullBody = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem8 = new System.Windows.Forms.ToolStripSeparator();
            this.menuDynamicsXmlAddSliderJoint = new System.Windows.Forms.ToolStripMenuItem();
            this.menuDynamicsXmlAddHindgeJoint = new System.Windows.Forms.ToolStripMenuItem();
            this.menuDynamicsXmlAddBallSocketJoint = new System.Windows.Forms.ToolStripMenuItem();
            this.menuDynamicsXmlUserJoint = new System.Windows.Forms.ToolStripMenuItem();
            this.menuDynamicsXmlUserJoint_AddUserJoint = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem9 = new System.Windows.Forms.ToolStripSeparator();
            this.menuDynamicsXmlUserJoint_AddFixedLinearConstraint = new System.Windows.Forms.ToolStripMenuItem();
            this.menuDynamicsXmlUserJoint_AddFixedAngularConstraint = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem10 = new System.Windows.Forms.ToolStripSeparator();
            this.menuDynamicsXmlUserJoint_AddFixedConstraint = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem11 = new System.Windows.Forms.ToolStripSeparator();
            this.menuDynamicsXmlUserJoint_AddLinearConstraint = new System.Windows.Forms.ToolStripMenuItem();
            this.menuDynamicsXmlUserJoint_AddAngularConstraint = new System.Windows.Forms.ToolStripMenuItem();
            this.menuHelp = new System.Windows.Forms.ToolStripMenuItem();
            this.menuHelpAbout = new System.Windows.Forms.ToolStripMenuItem();
            this.treeMenuViewMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.menuViewExpandObjects = new System.Windows.Forms.ToolStripMenuItem();
            this.menuViewExpandAll = new System.Windows.Forms.ToolStripMenuItem();
            this.menuVoewCollapseAll = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripContainer1.ContentPanel.SuspendLayout();
            this.toolStripContainer1.TopToolStripPanel.SuspendLayout();
            this.toolStripContainer1.SuspendLayout();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.tabsMain.SuspendLayout();
            this.tabSource.SuspendLayout();
            this.tabXml.SuspendLayout();
            this.splitContainer2.Panel1.SuspendLayout();
            this.splitContainer2.Panel2.SuspendLayout();
            this.splitContainer2.SuspendLayout();
            this.contextMenuStrip1.SuspendLayout();
            this.pnlEnhance.SuspendLayout();
            this.tableEnhance.SuspendLayout();
            this.tabView.SuspendLayout();
            this.menuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // toolStripContainer1
            // 
            // 
            // toolStripContainer1.ContentPanel
            // 
            this.toolStripContainer1.ContentPanel.AutoScroll = true;
            this.toolStripContainer1.ContentPanel.Controls.Add(this.splitContainer1);
            this.toolStripContainer1.ContentPanel.Size = new System.Drawing.Size(854, 584);
            this.toolStripContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.toolStripContainer1.Location = new System.Drawing.Point(0, 0);
            this.toolStripContainer1.Name = "toolStripContainer1";
            this.toolStripContainer1.Size = new System.Drawing.Size(854, 608);
            this.toolStripContainer1.TabIndex = 3;
            this.toolStripContainer1.Text = "toolStripContainer1";
            // 
            // toolStripContainer1.TopToolStripPanel
            // 
            this.toolStripContainer1.TopToolStripPanel.Controls.Add(this.menuStrip1);
            // 
            // splitContainer1
            // 
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer1.Location = new System.Drawing.Point(0, 0);
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.tabsMain);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.propProperties);
            this.splitContainer1.Size = new System.Drawing.Size(854, 584);
            this.splitContainer1.SplitterDistance = 616;
            this.splitContainer1.TabIndex = 6;
            // 
            // tabsMain
            // 
            this.tabsMain.Controls.Add(this.tabSource);
            this.tabsMain.Controls.Add(this.tabXml);
            this.tabsMain.Controls.Add(this.tabView);
            this.tabsMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabsMain.Location = new System.Drawing.Point(0, 0);
            this.tabsMain.Name = "tabsMain";
            this.tabsMain.SelectedIndex = 0;
            this.tabsMain.Size = new System.Drawing.Size(616, 584);
            this.tabsMain.TabIndex = 2;
            this.tabsMain.Selecting += new System.Windows.Forms.TabControlCancelEventHandler(this.tabMain_Selecting);
            this.tabsMain.Selected += new System.Windows.Forms.TabControlEventHandler(this.tabsMain_Selected);
            // 
            // tabSource
            // 
            this.tabSource.Controls.Add(this.edSource);
            this.tabSource.Controls.Add(this.sourceMenu);
            this.tabSource.Location = new System.Drawing.Point(4, 22);
            this.tabSource.Name = "tabSource";
            this.tabSource.Padding = new System.Windows.Forms.Padding(3);
            this.tabSource.Size = new System.Drawing.Size(608, 558);
            this.tabSource.TabIndex = 2;
            this.tabSource.Text = "Source";
            this.tabSource.UseVisualStyleBackColor = true;
            // 
            // edSource
            // 
            this.edSource.Dock = System.Windows.Forms.DockStyle.Fill;
            this.edSource.Location = new System.Drawing.Point(3, 27);
            this.edSource.Margin = new System.Windows.Forms.Padding(0);
            this.edSource.Name = "edSource";
            this.edSource.Size = new System.Drawing.Size(602, 528);
            this.edSource.TabIndex = 6;
            this.edSource.TextContentChanged += new System.EventHandler(this.edSource_TextContentChanged);
            // 
            // sourceMenu
            // 
            this.sourceMenu.Location = new System.Drawing.Point(3, 3);
            this.sourceMenu.Name = "sourceMenu";
            this.sourceMenu.Size = new System.Drawing.Size(602, 24);
            this.sourceMenu.TabIndex = 5;
            this.sourceMenu.Text = "menuStrip2";
            // 
            // tabXml
            // 
            this.tabXml.Controls.Add(this.splitContainer2);
            this.tabXml.Controls.Add(this.treeMenu);
            this.tabXml.Location = new System.Drawing.Point(4, 22);
            this.tabXml.Name = "tabXml";
            this.tabXml.Padding = new System.Windows.Forms.Padding(3);
            this.tabXml.Size = new System.Drawing.Size(608, 558);
            this.tabXml.TabIndex = 0;
            this.tabXml.Text = "Xml";
            this.tabXml.UseVisualStyleBackColor = true;
            // 
            // splitContainer2
            // 
            this.splitContainer2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer2.Location = new System.Drawing.Point(3, 3);
            this.splitContainer2.Name = "splitContainer2";
            this.splitContainer2.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // splitContainer2.Panel1
            // 
            this.splitContainer2.Panel1.Controls.Add(this.treeXmlDoc);
            // 
            // splitContainer2.Panel2
            // 
            this.splitContainer2.Panel2.Controls.Add(this.pnlEnhance);
            this.splitContainer2.Size = new System.Drawing.Size(602, 552);
            this.splitContainer2.SplitterDistance = 415;
            this.splitContainer2.TabIndex = 3;
            // 
            // treeXmlDoc
            // 
            this.treeXmlDoc.ContextMenuStrip = this.contextMenuStrip1;
            this.treeXmlDoc.Dock = System.Windows.Forms.DockStyle.Fill;
            this.treeXmlDoc.FullRowSelect = true;
            this.treeXmlDoc.HideSelection = false;
            this.treeXmlDoc.ImageIndex = 0;
            this.treeXmlDoc.ImageList = this.imageList1;
            this.treeXmlDoc.Location = new System.Drawing.Point(0, 0);
            this.treeXmlDoc.Name = "treeXmlDoc";
            this.treeXmlDoc.SelectedImageIndex = 0;
            this.treeXmlDoc.ShowNodeToolTips = true;
            this.treeXmlDoc.Size = new System.Drawing.Size(602, 415);
            this.treeXmlDoc.TabIndex = 1;
            this.treeXmlDoc.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeXmlDoc_AfterSelect);
            this.treeXmlDoc.MouseDown += new System.Windows.Forms.MouseEventHandler(this.treeView1_MouseDown);
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuCopyXml});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.Size = new System.Drawing.Size(133, 26);
            this.contextMenuStrip1.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuStrip1_Opening);
            // 
            // menuCopyXml
            // 
            this.menuCopyXml.Name = "menuCopyXml";
            this.menuCopyXml.Size = new System.Drawing.Size(132, 22);
            this.menuCopyXml.Text = "Copy XML";
            this.menuCopyXml.Click += new System.EventHandler(this.menuCopyXml_Click);
            // 
            // imageList1
            // 
            this.imageList1.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
            this.imageList1.ImageSize = new System.Drawing.Size(20, 20);
            this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // pnlEnhance
            // 
            this.pnlEnhance.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pnlEnhance.Controls.Add(this.tableEnhance);
            this.pnlEnhance.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlEnhance.Location = new System.Drawing.Point(0, 0);
            this.pnlEnhance.Name = "pnlEnhance";
            this.pnlEnhance.Size = new System.Drawing.Size(602, 133);
            this.pnlEnhance.TabIndex = 4;
            // 
            // tableEnhance
            // 
            this.tableEnhance.BackColor = System.Drawing.Color.LightGray;
            this.tableEnhance.ColumnCount = 2;
            this.tableEnhance.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableEnhance.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableEnhance.Controls.Add(this.lblPath, 0, 0);
            this.tableEnhance.Controls.Add(this.btnClearEnhance, 1, 0);
            this.tableEnhance.Controls.Add(this.edEnhance, 0, 1);
            this.tableEnhance.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableEnhance.Location = new System.Drawing.Point(0, 0);
            this.tableEnhance.Margin = new System.Windows.Forms.Padding(0);
            this.tableEnhance.Name = "tableEnhance";
            this.tableEnhance.RowCount = 2;
            this.tableEnhance.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableEnhance.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableEnhance.Size = new System.Drawing.Size(600, 131);
            this.tableEnhance.TabIndex = 4;
            // 
            // lblPath
            // 
            this.lblPath.AutoSize = true;
            this.lblPath.Location = new System.Drawing.Point(3, 5);
            this.lblPath.Margin = new System.Windows.Forms.Padding(3, 5, 0, 0);
            this.lblPath.Name = "lblPath";
            this.lblPath.Size = new System.Drawing.Size(16, 13);
            this.lblPath.TabIndex = 4;
            this.lblPath.Text = "...";
            // 
            // btnClearEnhance
            // 
            this.btnClearEnhance.Image = global::XamlEditor.Properties.Resources.Close;
            this.btnClearEnhance.Location = new System.Drawing.Point(580, 2);
            this.btnClearEnhance.Margin = new System.Windows.Forms.Padding(2);
            this.btnClearEnhance.Name = "btnClearEnhance";
            this.btnClearEnhance.Size = new System.Drawing.Size(18, 18);
            this.btnClearEnhance.TabIndex = 5;
            this.btnClearEnhance.UseVisualStyleBackColor = true;
            this.btnClearEnhance.Click += new System.EventHandler(this.btnClearEnhance_Click);
            // 
            // edEnhance
            // 
            this.tableEnhance.SetColumnSpan(this.edEnhance, 2);
            this.edEnhance.Dock = System.Windows.Forms.DockStyle.Fill;
            this.edEnhance.Location = new System.Drawing.Point(0, 22);
            this.edEnhance.Margin = new System.Windows.Forms.Padding(0);
            this.edEnhance.Name = "edEnhance";
            this.edEnhance.ProcessDom = false;
            this.edEnhance.Size = new System.Drawing.Size(600, 109);
            this.edEnhance.TabIndex = 6;
            this.edEnhance.TextContentChanged += new System.EventHandler(this.edEnhance_TextContentChanged);
            // 
            // treeMenu
            // 
            this.treeMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.treeMenuViewMenu});
            this.treeMenu.Location = new System.Drawing.Point(3, 3);
            this.treeMenu.Name = "treeMenu";
            this.treeMenu.Size = new System.Drawing.Size(602, 24);
            this.treeMenu.TabIndex = 2;
            this.treeMenu.Text = "menuStrip2";
            this.treeMenu.Visible = false;
            // 
            // tabView
            // 
            this.tabView.Controls.Add(this.designer3D);
            this.tabView.Location = new System.Drawing.Point(4, 22);
            this.tabView.Name = "tabView";
            this.tabView.Padding = new System.Windows.Forms.Padding(3);
            this.tabView.Size = new System.Drawing.Size(608, 558);
            this.tabView.TabIndex = 1;
            this.tabView.Text = "View";
            this.tabView.UseVisualStyleBackColor = true;
            // 
            // designer3D
            //
            this.designer3D.Dock = System.Windows.Forms.DockStyle.Fill;
            this.designer3D.Location = new System.Drawing.Point(3, 3);
            this.designer3D.Name = "designer3D";
            this.designer3D.Size = new System.Drawing.Size(602, 552);
            this.designer3D.TabIndex = 0;
            this.designer3D.SelectionChanged += new SelectionChangedEventHandler(this.designer3D_SelectionChanged);
            // 
            // propProperties
            // 
            this.propProperties.Dock = System.Windows.Forms.DockStyle.Fill;
            this.propProperties.Location = new System.Drawing.Point(0, 0);
            this.propProperties.Name = "propProperties";
            this.propProperties.Size = new System.Drawing.Size(234, 584);
            this.propProperties.TabIndex = 3;
            this.propProperties.PropertyValueChanged += new System.Windows.Forms.PropertyValueChangedEventHandler(this.propProperties_PropertyValueChanged);
            // 
            // menuStrip1
            // 
            this.menuStrip1.Dock = System.Windows.Forms.DockStyle.None;
            this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.fileToolStripMenuItem,
            this.editToolStripMenuItem,
            this.menuView,
            this.menuProject,
            this.menuConversion,
            this.menuDynamics,
            this.menuHelp});
            this.menuStrip1.Location = new System.Drawing.Point(0, 0);
            this.menuStrip1.Name = "menuStrip1";
            this.menuStrip1.Size = new System.Drawing.Size(854, 24);
            this.menuStrip1.TabIndex = 1;
            this.menuStrip1.Text = "menuStrip1";
            // 
            // fileToolStripMenuItem
            // 
            this.fileToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuFileNew,
            this.toolStripMenuItem4,
            this.menuFileOpen,
            this.toolStripMenuItem5,
            this.menuFileSave,
            this.menuFileSaveAs,
            this.toolStripMenuItem1,
            this.importToolStripMenuItem,
            this.menuFileExport,
            this.toolStripMenuItem3,
            this.menuFileResentFiles,
            this.toolStripMenuItem12,
            this.exitToolStripMenuItem});
            this.fileToolStripMenuItem.Name = "fileToolStripMenuItem";
            this.fileToolStripMenuItem.Size = new System.Drawing.Size(35, 20);
            this.fileToolStripMenuItem.Text = "&File";
            // 
            // menuFileNew
            // 
            this.menuFileNew.Name = "menuFileNew";
            this.menuFileNew.Size = new System.Drawing.Size(147, 22);
            this.menuFileNew.Text = "New";
            this.menuFileNew.Click += new System.EventHandler(this.menuFileNew_Click);
            // 
            // toolStripMenuItem4
            // 
            this.toolStripMenuItem4.Name = "toolStripMenuItem4";
            this.toolStripMenuItem4.Size = new System.Drawing.Size(144, 6);
            // 
            // menuFileOpen
            // 
            this.menuFileOpen.Name = "menuFileOpen";
            this.menuFileOpen.Size = new System.Drawing.Size(147, 22);
            this.menuFileOpen.Text = "&Open";
            this.menuFileOpen.Click += new System.EventHandler(this.menuFileOpen_Click);
            // 
            // toolStripMenuItem5
            // 
            this.toolStripMenuItem5.Name = "toolStripMenuItem5";
            this.toolStripMenuItem5.Size = new System.Drawing.Size(144, 6);
            // 
            // menuFileSave
            // 
            this.menuFileSave.Name = "menuFileSave";
            this.menuFileSave.ShortcutKeys = System.Windows.Forms.Keys.S | System.Windows.Forms.Keys.Control;
            this.menuFileSave.Size = new System.Drawing.Size(147, 22);
            this.menuFileSave.Text = "Save";
            this.menuFileSave.Click += new System.EventHandler(this.menuFileSave_Click);
            // 
            // menuFileSaveAs
            // 
            this.menuFileSaveAs.Name = "menuFileSaveAs";
            this.menuFileSaveAs.Size = new System.Drawing.Size(147, 22);
            this.menuFileSaveAs.Text = "&Save as...";
            this.menuFileSaveAs.Click += new System.EventHandler(this.menuFileSaveAs_Click);
            // 
            // toolStripMenuItem1
            // 
            this.toolStripMenuItem1.Name = "toolStripMenuItem1";
            this.toolStripMenuItem1.Size = new System.Drawing.Size(144, 6);
            // 
            // importToolStripMenuItem
            // 
            this.importToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuFileImportOgreXmlMesh});
            this.importToolStripMenuItem.Name = "importToolStripMenuItem";
            this.importToolStripMenuItem.Size = new System.Drawing.Size(147, 22);
            this.importToolStripMenuItem.Text = "&Import";
            // 
            // menuFileImportOgreXmlMesh
            // 
            this.menuFileImportOgreXmlMesh.Name = "menuFileImportOgreXmlMesh";
            this.menuFileImportOgreXmlMesh.Size = new System.Drawing.Size(156, 22);
            this.menuFileImportOgreXmlMesh.Text = "Ogre xml mesh";
            this.menuFileImportOgreXmlMesh.Click += new System.EventHandler(this.menuFileImportOgreXmlMesh_Click);
            // 
            // menuFileExport
            // 
            this.menuFileExport.Name = "menuFileExport";
            this.menuFileExport.Size = new System.Drawing.Size(147, 22);
            this.menuFileExport.Text = "Export";
            this.menuFileExport.Click += new System.EventHandler(this.menuFileExport_Click);
            // 
            // toolStripMenuItem3
            // 
            this.toolStripMenuItem3.Name = "toolStripMenuItem3";
            this.toolStripMenuItem3.Size = new System.Drawing.Size(144, 6);
            // 
            // menuFileResentFiles
            // 
            this.menuFileResentFiles.Name = "menuFileResentFiles";
            this.menuFileResentFiles.Size = new System.Drawing.Size(147, 22);
            this.menuFileResentFiles.Text = "Resent Files";
            // 
            // toolStripMenuItem12
            // 
            this.toolStripMenuItem12.Name = "toolStripMenuItem12";
            this.toolStripMenuItem12.Size = new System.Drawing.Size(144, 6);
            // 
            // exitToolStripMenuItem
            // 
            this.exitToolStripMenuItem.Name = "exitToolStripMenuItem";
            this.exitToolStripMenuItem.Size = new System.Drawing.Size(147, 22);
            this.exitToolStripMenuItem.Text = "E&xit";
            this.exitToolStripMenuItem.Click += new System.EventHandler(this.exitToolStripMenuItem_Click);
            // 
            // editToolStripMenuItem
            // 
            this.editToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuEditRemoveViewport,
            this.menuEditWrapInControl,
            this.menuEditCleanRedundentNodes,
            this.menuEditMakePathsRelative,
            this.toolStripMenuItem6,
            this.menuEditConvertToFinalOutput,
            this.menuEditCopy,
            this.toolStripMenuItem2,
            this.menuEditResetXmlOverride});
            this.editToolStripMenuItem.Name = "editToolStripMenuItem";
            this.editToolStripMenuItem.Size = new System.Drawing.Size(37, 20);
            this.editToolStripMenuItem.Text = "&Edit";
            // 
            // menuEditRemoveViewport
            // 
            this.menuEditRemoveViewport.Name = "menuEditRemoveViewport";
            this.menuEditRemoveViewport.Size = new System.Drawing.Size(201, 22);
            this.menuEditRemoveViewport.Text = "Remove Viewport";
            this.menuEditRemoveViewport.Click += new System.EventHandler(this.menuEditRemoveViewport_Click);
            // 
            // menuEditWrapInControl
            // 
            this.menuEditWrapInControl.Name = "menuEditWrapInControl";
            this.menuEditWrapInControl.Size = new System.Drawing.Size(201, 22);
            this.menuEditWrapInControl.Text = "Wrap In Control";
            this.menuEditWrapInControl.Click += new System.EventHandler(this.menuEditWrapInControl_Click);
            // 
            // menuEditCleanRedundentNodes
            // 
            this.menuEditCleanRedundentNodes.Name = "menuEditCleanRedundentNodes";
            this.menuEditCleanRedundentNodes.Size = new System.Drawing.Size(201, 22);
            this.menuEditCleanRedundentNodes.Text = "Clean Redundent Nodes";
            this.menuEditCleanRedundentNodes.Click += new System.EventHandler(this.menuEditCleanRedundentNodes_Click);
            // 
            // menuEditMakePathsRelative
            // 
            this.menuEditMakePathsRelative.Name = "menuEditMakePathsRelative";
            this.menuEditMakePathsRelative.Size = new System.Drawing.Size(201, 22);
            this.menuEditMakePathsRelative.Text = "Make Paths Relative";
            this.menuEditMakePathsRelative.Click += new System.EventHandler(this.menuEditMakePathsRelative_Click);
            // 
            // toolStripMenuItem6
            // 
            this.toolStripMenuItem6.Name = "toolStripMenuItem6";
            this.toolStripMenuItem6.Size = new System.Drawing.Size(198, 6);
            // 
            // menuEditConvertToFinalOutput
            // 
            this.menuEditConvertToFinalOutput.Name = "menuEditConvertToFinalOutput";
            this.menuEditConvertToFinalOutput.Size = new System.Drawing.Size(201, 22);
            this.menuEditConvertToFinalOutput.Text = "Convert to Final Output";
            this.menuEditConvertToFinalOutput.Click += new System.EventHandler(this.menuEditConvertToFinalOutput_Click);
            // 
            // menuEditCopy
            // 
            this.menuEditCopy.Name = "menuEditCopy";
            this.menuEditCopy.Size = new System.Drawing.Size(201, 22);
            this.menuEditCopy.Text = "Copy";
            this.menuEditCopy.Click += new System.EventHandler(this.menuEditCopy_Click);
            // 
            // toolStripMenuItem2
            // 
            this.toolStripMenuItem2.Name = "toolStripMenuItem2";
            this.toolStripMenuItem2.Size = new System.Drawing.Size(198, 6);
            // 
            // menuEditResetXmlOverride
            // 
            this.menuEditResetXmlOverride.Name = "menuEditResetXmlOverride";
            this.menuEditResetXmlOverride.Size = new System.Drawing.Size(201, 22);
            this.menuEditResetXmlOverride.Text = "Reset Xml Override";
            this.menuEditResetXmlOverride.Click += new System.EventHandler(this.menuEditResetXmlOverride_Click);
            // 
            // menuView
            // 
            this.menuView.Name = "menuView";
            this.menuView.Size = new System.Drawing.Size(41, 20);
            this.menuView.Text = "&View";
            // 
            // menuProject
            // 
            this.menuProject.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuProjectImportNamespacesFromXmlDocument});
            this.menuProject.Name = "menuProject";
            this.menuProject.Size = new System.Drawing.Size(53, 20);
            this.menuProject.Text = "Project";
            // 
            // menuProjectImportNamespacesFromXmlDocument
            // 
            this.menuProjectImportNamespacesFromXmlDocument.Name = "menuProjectImportNamespacesFromXmlDocument";
            this.menuProjectImportNamespacesFromXmlDocument.Size = new System.Drawing.Size(275, 22);
            this.menuProjectImportNamespacesFromXmlDocument.Text = "Import Namespaces from Xml Document";
            this.menuProjectImportNamespacesFromXmlDocument.Click += new System.EventHandler(this.menuProjectImportNamespacesFromXmlDocument_Click);
            // 
            // menuConversion
            // 
            this.menuConversion.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuConversionConvertModel3D});
            this.menuConversion.Name = "menuConversion";
            this.menuConversion.Size = new System.Drawing.Size(73, 20);
            this.menuConversion.Text = "Con&version";
            // 
            // menuConversionConvertModel3D
            // 
            this.menuConversionConvertModel3D.Name = "menuConversionConvertModel3D";
            this.menuConversionConvertModel3D.Size = new System.Drawing.Size(181, 22);
            this.menuConversionConvertModel3D.Text = "Convert to Model3D";
            this.menuConversionConvertModel3D.Click += new System.EventHandler(this.menuConversionConvertModel3D_Click);
            // 
            // menuDynamics
            // 
            this.menuDynamics.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuDynamicsXml});
            this.menuDynamics.Name = "menuDynamics";
            this.menuDynamics.Size = new System.Drawing.Size(64, 20);
            this.menuDynamics.Text = "&Dynamics";
            // 
            // menuDynamicsXml
            // 
            this.menuDynamicsXml.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuDynamicsXmlAddNewtonNamespace,
            this.toolStripMenuItem7,
            this.menuDynamicsXmlAddBodyNode,
            this.menuDynamicsXmlAddNullBody,
            this.toolStripMenuItem8,
            this.menuDynamicsXmlAddSliderJoint,
            this.menuDynamicsXmlAddHindgeJoint,
            this.menuDynamicsXmlAddBallSocketJoint,
            this.menuDynamicsXmlUserJoint});
            this.menuDynamicsXml.MergeIndex = 100;
            this.menuDynamicsXml.Name = "menuDynamicsXml";
            this.menuDynamicsXml.Size = new System.Drawing.Size(101, 22);
            this.menuDynamicsXml.Text = "Xml";
            // 
            // menuDynamicsXmlAddNewtonNamespace
            // 
            this.menuDynamicsXmlAddNewtonNamespace.Name = "menuDynamicsXmlAddNewtonNamespace";
            this.menuDynamicsXmlAddNewtonNamespace.Size = new System.Drawing.Size(202, 22);
            this.menuDynamicsXmlAddNewtonNamespace.Text = "Add Newton Namespace";
            this.menuDynamicsXmlAddNewtonNamespace.Click += new System.EventHandler(this.menuDynamicsXmlAddNewtonNamespace_Click);
            // 
            // toolStripMenuItem7
            // 
            this.toolStripMenuItem7.Name = "toolStripMenuItem7";
            this.toolStripMenuItem7.Size = new System.Drawing.Size(199, 6);
            // 
            // menuDynamicsXmlAddBodyNode
            // 
            this.menuDynamicsXmlAddBodyNode.Name = "menuDynamicsXmlAddBodyNode";
            this.menuDynamicsXmlAddBodyNode.Size = new System.Drawing.Size(202, 22);
            this.menuDynamicsXmlAddBodyNode.Text = "Add Body Node";
            this.menuDynamicsXmlAddBodyNode.Click += new System.EventHandler(this.menuDynamicsXmlAddBodyNode_Click);
            // 
            // menuDynamicsXmlAddNullBody
            // 
            this.menuDynamicsXmlAddNullBody.Name = "menuDynamicsXmlAddNullBody";
            this.menuDynamicsXmlAddNullBody.Size = new System.Drawing.Size(202, 22);
            this.menuDynamicsXmlAddNullBody.Text = "Add Null Body";
            this.menuDynamicsXmlAddNullBody.Click += new System.EventHandler(this.menuDynamicsXmlAddNullBody_Click);
            // 
            // toolStripMenuItem8
            // 
            this.toolStripMenuItem8.Name = "toolStripMenuItem8";
            this.toolStripMenuItem8.Size = new System.Drawing.Size(199, 6);
            // 
            // menuDynamicsXmlAddSliderJoint
            // 
            this.menuDynamicsXmlAddSliderJoint.Name = "menuDynamicsXmlAddSliderJoint";
            this.menuDynamicsXmlAddSliderJoint.Size = new System.Drawing.Size(202, 22);
            this.menuDynamicsXmlAddSliderJoint.Text = "Add Slider Joint";
            this.menuDynamicsXmlAddSliderJoint.Click += new System.EventHandler(this.menuDynamicsXmlAddSliderJoint_Click);
            // 
            // menuDynamicsXmlAddHindgeJoint
            // 
            this.menuDynamicsXmlAddHindgeJoint.Name = "menuDynamicsXmlAddHindgeJoint";
            this.menuDynamicsXmlAddHindgeJoint.Size = new System.Drawing.Size(202, 22);
            this.menuDynamicsXmlAddHindgeJoint.Text = "Add Hindge Joint";
            this.menuDynamicsXmlAddHindgeJoint.Click += new System.EventHandler(this.menuDynamicsXmlAddHindgeJoint_Click);
            // 
            // menuDynamicsXmlAddBallSocketJoint
            // 
            this.menuDynamicsXmlAddBallSocketJoint.Name = "menuDynamicsXmlAddBallSocketJoint";
            this.menuDynamicsXmlAddBallSocketJoint.Size = new System.Drawing.Size(202, 22);
            this.menuDynamicsXmlAddBallSocketJoint.Text = "Add Ball Socket Joint";
            this.menuDynamicsXmlAddBallSocketJoint.Click += new System.EventHandler(this.menuDynamicsXmlAddBallSocketJoint_Click);
            // 
            // menuDynamicsXmlUserJoint
            // 
            this.menuDynamicsXmlUserJoint.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuDynamicsXmlUserJoint_AddUserJoint,
            this.toolStripMenuItem9,
            this.menuDynamicsXmlUserJoint_AddFixedLinearConstraint,
            this.menuDynamicsXmlUserJoint_AddFixedAngularConstraint,
            this.toolStripMenuItem10,
            this.menuDynamicsXmlUserJoint_AddFixedConstraint,
            this.toolStripMenuItem11,
            this.menuDynamicsXmlUserJoint_AddLinearConstraint,
            this.menuDynamicsXmlUserJoint_AddAngularConstraint});
            this.menuDynamicsXmlUserJoint.Name = "menuDynamicsXmlUserJoint";
            this.menuDynamicsXmlUserJoint.Size = new System.Drawing.Size(202, 22);
            this.menuDynamicsXmlUserJoint.Text = "User Joint";
            // 
            // menuDynamicsXmlUserJoint_AddUserJoint
            // 
            this.menuDynamicsXmlUserJoint_AddUserJoint.Name = "menuDynamicsXmlUserJoint_AddUserJoint";
            this.menuDynamicsXmlUserJoint_AddUserJoint.Size = new System.Drawing.Size(277, 22);
            this.menuDynamicsXmlUserJoint_AddUserJoint.Text = "Add User Joint";
            this.menuDynamicsXmlUserJoint_AddUserJoint.Click += new System.EventHandler(this.menuDynamicsXmlUserJoint_AddUserJoint_Click);
            // 
            // toolStripMenuItem9
            // 
            this.toolStripMenuItem9.Name = "toolStripMenuItem9";
            this.toolStripMenuItem9.Size = new System.Drawing.Size(274, 6);
            // 
            // menuDynamicsXmlUserJoint_AddFixedLinearConstraint
            // 
            this.menuDynamicsXmlUserJoint_AddFixedLinearConstraint.Name = "menuDynamicsXmlUserJoint_AddFixedLinearConstraint";
            this.menuDynamicsXmlUserJoint_AddFixedLinearConstraint.Size = new System.Drawing.Size(277, 22);
            this.menuDynamicsXmlUserJoint_AddFixedLinearConstraint.Text = "Add Fixed Linear Constraint";
            this.menuDynamicsXmlUserJoint_AddFixedLinearConstraint.Click += new System.EventHandler(this.menuDynamicsXmlUserJoint_AddUserConstraint_Click);
            // 
            // menuDynamicsXmlUserJoint_AddFixedAngularConstraint
            // 
            this.menuDynamicsXmlUserJoint_AddFixedAngularConstraint.Name = "menuDynamicsXmlUserJoint_AddFixedAngularConstraint";
            this.menuDynamicsXmlUserJoint_AddFixedAngularConstraint.Size = new System.Drawing.Size(277, 22);
            this.menuDynamicsXmlUserJoint_AddFixedAngularConstraint.Text = "Add Fixed Angular Constraint";
            this.menuDynamicsXmlUserJoint_AddFixedAngularConstraint.Click += new System.EventHandler(this.menuDynamicsXmlUserJoint_AddUserConstraint_Click);
            // 
            // toolStripMenuItem10
            // 
            this.toolStripMenuItem10.Name = "toolStripMenuItem10";
            this.toolStripMenuItem10.Size = new System.Drawing.Size(274, 6);
            // 
            // menuDynamicsXmlUserJoint_AddFixedConstraint
            // 
            this.menuDynamicsXmlUserJoint_AddFixedConstraint.Name = "menuDynamicsXmlUserJoint_AddFixedConstraint";
            this.menuDynamicsXmlUserJoint_AddFixedConstraint.Size = new System.Drawing.Size(277, 22);
            this.menuDynamicsXmlUserJoint_AddFixedConstraint.Text = "Add Fixed Constraint (Linear + Angular)";
            this.menuDynamicsXmlUserJoint_AddFixedConstraint.Click += new System.EventHandler(this.menuDynamicsXmlUserJoint_AddUserConstraint_Click);
            // 
            // toolStripMenuItem11
            // 
            this.toolStripMenuItem11.Name = "toolStripMenuItem11";
            this.toolStripMenuItem11.Size = new System.Drawing.Size(274, 6);
            // 
            // menuDynamicsXmlUserJoint_AddLinearConstraint
            // 
            this.menuDynamicsXmlUserJoint_AddLinearConstraint.Name = "menuDynamicsXmlUserJoint_AddLinearConstraint";
            this.menuDynamicsXmlUserJoint_AddLinearConstraint.Size = new System.Drawing.Size(277, 22);
            this.menuDynamicsXmlUserJoint_AddLinearConstraint.Text = "Add Linear Constraint";
            this.menuDynamicsXmlUserJoint_AddLinearConstraint.Click += new System.EventHandler(this.menuDynamicsXmlUserJoint_AddLinearConstraint_Click);
            // 
            // menuDynamicsXmlUserJoint_AddAngularConstraint
            // 
            this.menuDynamicsXmlUserJoint_AddAngularConstraint.Name = "menuDynamicsXmlUserJoint_AddAngularConstraint";
            this.menuDynamicsXmlUserJoint_AddAngularConstraint.Size = new System.Drawing.Size(277, 22);
            this.menuDynamicsXmlUserJoint_AddAngularConstraint.Text = "Add Angular Constraint";
            this.menuDynamicsXmlUserJoint_AddAngularConstraint.Click += new System.EventHandler(this.menuDynamicsXmlUserJoint_AddAngularConstraint_Click);
            // 
            // menuHelp
            // 
            this.menuHelp.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuHelpAbout});
            this.menuHelp.Name = "menuHelp";
            this.menuHelp.Size = new System.Drawing.Size(40, 20);
            this.menuHelp.Text = "Help";
            // 
            // menuHelpAbout
            // 
            this.menuHelpAbout.Name = "menuHelpAbout";
            this.menuHelpAbout.Size = new System.Drawing.Size(114, 22);
            this.menuHelpAbout.Text = "About";
            this.menuHelpAbout.Click += new System.EventHandler(this.menuHelpAbout_Click);
            // 
            // treeMenuViewMenu
            // 
            this.treeMenuViewMenu.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuViewExpandObjects,
            this.menuViewExpandAll,
            this.menuVoewCollapseAll});
            this.treeMenuViewMenu.MergeAction = System.Windows.Forms.MergeAction.MatchOnly;
            this.treeMenuViewMenu.Name = "treeMenuViewMenu";
            this.treeMenuViewMenu.Size = new System.Drawing.Size(41, 20);
            this.treeMenuViewMenu.Text = "&View";
            // 
            // menuViewExpandObjects
            // 
            this.menuViewExpandObjects.Name = "menuViewExpandObjects";
            this.menuViewExpandObjects.Size = new System.Drawing.Size(161, 22);
            this.menuViewExpandObjects.Text = "Expand Objects";
            this.menuViewExpandObjects.Click += new System.EventHandler(this.menuViewExpandObjects_Click);
            // 
            // menuViewExpandAll
            // 
            this.menuViewExpandAll.Name = "menuViewExpandAll";
            this.menuViewExpandAll.Size = new System.Drawing.Size(161, 22);
            this.menuViewExpandAll.Text = "Expand All";
            this.menuViewExpandAll.Click += new System.EventHandler(this.menuViewExpandAll_Click);
            // 
            // menuVoewCollapseAll
            // 
            this.menuVoewCollapseAll.Name = "menuVoewCollapseAll";
            this.menuVoewCollapseAll.Size = new System.Drawing.Size(161, 22);
            this.menuVoewCollapseAll.Text = "Collapse All";
            this.menuVoewCollapseAll.Click += new System.EventHandler(this.menuVoewCollapseAll_Click);
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(854, 608);
            this.Controls.Add(this.toolStripContainer1);
            this.KeyPreview = true;
            this.MainMenuStrip = this.menuStrip1;
            this.Name = "MainForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Form1";
            this.Load += new System.EventHandler(this.Form1_Load);
            this.Shown += new System.EventHandler(this.MainForm_Shown);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.MainForm_FormClosed);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.Form1_FormClosing);
            this.Resize += new System.EventHandler(this.MainForm_Resize);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.Form1_KeyDown);
            this.toolStripContainer1.ContentPanel.ResumeLayout(false);
            this.toolStripContainer1.TopToolStripPanel.ResumeLayout(false);
            this.toolStripContainer1.TopToolStripPanel.PerformLayout();
            this.toolStripContainer1.ResumeLayout(false);
            this.toolStripContainer1.PerformLayout();
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            this.splitContainer1.ResumeLayout(false);
            this.tabsMain.ResumeLayout(false);
            this.tabSource.ResumeLayout(false);
            this.tabSource.PerformLayout();
            this.tabXml.ResumeLayout(false);
            this.tabXml.PerformLayout();
            this.splitContainer2.Panel1.ResumeLayout(false);
            this.splitContainer2.Panel2.ResumeLayout(false);
            this.splitContainer2.ResumeLayout(false);
            this.contextMenuStrip1.ResumeLayout(false);
            this.pnlEnhance.ResumeLayout(false);
            this.tableEnhance.ResumeLayout(false);
            this.tableEnhance.PerformLayout();
            this.tabView.ResumeLayout(false);
            this.menuStrip1.ResumeLayout(false);
            this.menuStrip1.PerformLayout();
            this.ResumeLayout(false);

        }
		#endregion

		/// <summary>
		/// Parsed working DOM: project rewrites are applied to it in place, and it may lag edSource
		/// until UpdateDoc runs.
		/// </summary>
		private XmlDocument _doc;
		private Project _project;
		/// <summary>
		/// Set while code writes edEnhance, so the change handler does not take a programmatic
		/// refresh for a user edit.
		/// </summary>
		private bool _changing;
		/// <summary>
		/// Counts source changes since load or save; any value above zero means unsaved work to the
		/// save prompt and the title bar.
		/// </summary>
		private int _sourceVersion;
		/// <summary>
		/// Value of _sourceVersion when the tree was last built; -1 forces a rebuild even when
		/// _sourceVersion is still 0.
		/// </summary>
		private int _treeViewVersion;
		/// <summary>
		/// Value of _sourceVersion that _doc was last parsed from; rewrites raise both counters so
		/// they stay equal.
		/// </summary>
		private int _docVersion;
		private ProjectUser _user;
		/// <summary>
		/// Empty while the document has no project file; in that case SaveUser writes nothing and
		/// Save asks for a name.
		/// </summary>
		private string _projectFilename = "";
		private readonly XmlDomLoader _sourceDom = new XmlDomLoader();
		/// <summary>
		/// Set after Convert to Final Output, so the next plain save asks before overwriting the
		/// input file with the converted text.
		/// </summary>
		private bool _confirmConvert;
        /// <summary>
        /// Most recent first, without repeats; kept in application settings.
        /// </summary>
        private StringCollection _resentFiles;
        private FileSystemWatcher _inputFileWatcher;

        /// <summary>
        /// While true, property grid edits are ignored.
        /// </summary>
        bool _loading;

        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Order matters here: the menu strips must exist before they are hidden, and NewDocument
        /// must run last so that _project and _user are non-null before the first Application_Idle
        /// call reads them.
        /// </summary>
        public MainForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

            Application.Idle += new EventHandler(Application_Idle);
            Application.ApplicationExit += new EventHandler(Application_ApplicationExit);

			// These strips only serve as merge sources for menuStrip1.
			sourceMenu.Visible = false;
			treeMenu.Visible = false;

		    _resentFiles = Properties.Settings.Default.ResentFiles;
		    UpdateResentFilesMenu();

            // Syntax highlighting definitions are read from a Themes folder next to the
            // executable.
            HighlightingManager.Manager.AddSyntaxModeFileProvider(new FileSyntaxModeProvider(Path.Combine(Application.StartupPath, "Themes")));

			// At this point _project is still null, so QueryCloseDocument lets the call through
			// without prompting.
			NewDocument();

		}



        /// <summary>
        /// Persists window size, camera and current tab when the application exits, if they
        /// changed.
        /// </summary>
        void Application_ApplicationExit(object sender, EventArgs e)
        {
            SaveUser();
        }

        /// <summary>
        /// Refreshes menu and title state on every idle cycle, since the flags it reads change in
        /// many places.
        /// </summary>
        void Application_Idle(object sender, EventArgs e)
        {
            // Save also turns on for user-only changes such as a resize, though the title's
            // asterisk ignores those.
            menuFileSave.Enabled = _sourceVersion > 0 || _project.Modified || _user.Modified;

            // Puts the View tab back if it was ever removed from the tab control.
            if (!tabsMain.TabPages.Contains(tabView)) tabsMain.TabPages.Add(tabView);

			// The check marks mirror the project's rewrite flags, which can also change by loading
			// a project or editing it in the grid.
			if (_project != null) {
				menuEditRemoveViewport.Checked = _project.RemoveViewport;
				menuEditCleanRedundentNodes.Checked = _project.CleanRedundentNodes;
                menuEditMakePathsRelative.Checked = _project.MakePathsRelative;
                menuEditWrapInControl.Checked = _project.WrapInControl;
			}

        	// A top menu with no items is disabled. The View menu has none of its own, so it is
        	// enabled only while the tree menu's items are merged into it.
        	foreach (ToolStripMenuItem item in menuStrip1.Items) {
				item.Enabled = item.DropDownItems.Count > 0;
        	}
        	
            // Shows the project file's name, else the input file path, else "(Untitled)", plus an
            // asterisk for unsaved source or project changes; for example "3D Xaml Editor
            // (Tweaker) - robot.xaml-project *".
            this.Text = string.Format("3D Xaml Editor (Tweaker) {0} {1}",
        		_projectFilename != "" ? "- " + Path.GetFileName(_projectFilename)
					: _project.InputFilename != "" ? _project.InputFilename
					: "(Untitled)",
				_sourceVersion > 0 || _project.Modified ? "*" : "");
        }

		/// <summary>
		/// Opens either a project file or a plain XAML file, builds the Project and ProjectUser for
		/// it, loads the text, applies the project's rewrites and marks everything unmodified.
		/// </summary>
		private void LoadDocument(string filename) {
            // NewDocument asks about unsaved work first; if the user cancels, nothing is loaded.
            if (!NewDocument()) return;

            bool createdNew = false;

            string dir = Path.GetDirectoryName(filename);
            // The current directory becomes the file's folder, so the Path.GetFullPath calls below
            // resolve relative names stored in the project against it.
            if (!Directory.Exists(dir)) return;
            Environment.CurrentDirectory = dir;

            Project project;
            // A project file that does not exist yet gives a new project. For
            // "C:\m\robot.xaml-project" that means OutputName "robot.model.xaml" and, from the
            // default below, InputFilename "C:\m\robot.xaml".
            if (Path.GetExtension(filename).Equals(XAML_PROJECT_EXT, StringComparison.OrdinalIgnoreCase)) {
                if (filename != null && File.Exists(filename)) {
                    using (FileStream fileStream = new FileStream(filename, FileMode.Open, FileAccess.Read)) {
                        XmlSerializer xmlSerializer = new XmlSerializer(typeof(Project));
                        project = (Project)xmlSerializer.Deserialize(fileStream);
                    }
                } else {
                    project = new Project();
                    project.OutputName = Path.GetFileNameWithoutExtension(filename) + ".model.xaml";
                    createdNew = true;
                }

                // A project without an input name takes the XAML file beside it with the same base
                // name.
                if (project.InputFilename == "") {
                    project.InputFilename = Path.Combine(Path.GetDirectoryName(filename), Path.GetFileNameWithoutExtension(filename)) + XAML_EXT;
                }

                // Only project files set _projectFilename here; a plain XAML file stays untitled
                // until it is saved.
                _projectFilename = filename;
            } else {
                // If the project file does not exist then a new one is created
                project = new Project();

                project.InputFilename = filename;

                // For "C:\m\robot.xaml" the name becomes "C:\m\robot.xaml-project", which is then
                // used for the recent-files list, and OutputName becomes "robot.model.xaml".
                filename = Path.Combine(Path.GetDirectoryName(filename), Path.GetFileNameWithoutExtension(filename)) + XAML_PROJECT_EXT;
                project.OutputName = Path.GetFileNameWithoutExtension(filename) + ".model.xaml";

                createdNew = true;
            }

            // Makes both paths absolute against the directory set above, which is what the file
            // watcher and export compare against.
            if (project.InputFilename != "") project.InputFilename = Path.GetFullPath(project.InputFilename);
			if (project.OutputName != "") project.OutputName = Path.GetFullPath(project.OutputName);

			string source = null;
			XmlDocument doc = null;

            if (project.InputFilename != "")
            {
                // A missing input file is not an error; the built-in default document is edited
                // instead and is written to that path on save.
                if (File.Exists(project.InputFilename)) {
                    source = File.ReadAllText(project.InputFilename);
                } else {
                    source = Properties.Resources.DefaultDocument;
                }
                doc = new XmlDocument();
                // With no resolver, external resources such as DTDs are not fetched while parsing.
                doc.XmlResolver = null;
                doc.LoadXml(source);
                // The editor shows the reformatted text of the parsed document rather than the
                // file's exact bytes.
                source = doc.GetNodeAsText(false, false);
            }

            // ProjectUserFilename is built from _projectFilename, which at this point is set only
            // for project files.
            if (filename != null && File.Exists(ProjectUserFilename)) {
				using (FileStream fileStream = new FileStream(ProjectUserFilename, FileMode.Open, FileAccess.Read)) {
					XmlSerializer xmlSerializer = new XmlSerializer(typeof(ProjectUser));
					_user = (ProjectUser)xmlSerializer.Deserialize(fileStream);

					// A zero position or direction is replaced by the designer defaults, since a
					// zero look or up vector gives no usable camera.
					if (_user.Camera.Position == new Point3D(0.0, 0.0, 0.0)) _user.Camera.Position = Designer3DLib.Designer3D.DefaultPosition;
                    if (_user.Camera.LookDirection == new Vector3D(0.0, 0.0, 0.0)) _user.Camera.LookDirection = Designer3DLib.Designer3D.DefaultLookDirection;
                    if (_user.Camera.UpDirection == new Vector3D(0.0, 0.0, 0.0)) _user.Camera.UpDirection = Designer3DLib.Designer3D.DefaultUpDirection;
                    // The stored window size is applied only when one was recorded.
                    if (_user.WindowSize != Size.Empty) Size = _user.WindowSize;
				}
			} else _user = new ProjectUser();

        	// The project must be in place before the text is loaded, because loading reloads the
        	// tabs, which read _project.
        	LoadProject(project, doc);

			// If the text cannot be loaded, the form falls back to an empty new document.
			if (!LoadDocument(source, doc))
            {
                NewDocument();
            }
			else
            {
                // A newly created project takes its namespaces from the loaded document's root.
                if (createdNew) InitialiseProject();
    			// Rewrites run on the freshly loaded _doc. The counters are reset afterwards, so
    			// these automatic rewrites do not count as unsaved work, and -1 forces the next
    			// tree view to rebuild.
    			ApplyProject(true);
                ApplyUser();

    			_project.Modified = false;
    			_user.Modified = false;
                _sourceVersion = 0;
                _docVersion = 0;
                _treeViewVersion = -1;

                // Records the file (for a plain XAML file, its derived project name) as the most
                // recent one and the one reopened at next start.
                SetLastOpenedFile(filename);
                RebuildFileWatcher();
            }
        }

        /// <summary>
        /// Reloads the text when another program changes the input file; only Changed events for
        /// the exact input path are acted on.
        /// </summary>
        void _inputFileWatcher_Changed(object sender, FileSystemEventArgs e)
        {
            if (e.ChangeType == WatcherChangeTypes.Changed)
            {
                if (e.FullPath == _project.InputFilename)
                {
                    // The writer may still hold the file open, so the reload is retried every 50
                    // ms while it fails with IOException, for at most about 5000 ms of TickCount
                    // time.
                    MethodInvoker invoker = delegate
                    {
                        Thread.Sleep(50);
                        int start = Environment.TickCount;
                        bool succeeded = false;
                        while (!succeeded && Environment.TickCount - start < 5000)
                        {
                            try
                            {
                                ReLoadInputFile(true);
                                succeeded = true;
                            } catch (IOException)
                            {
                                Thread.Sleep(50);
                            }
                        }
                    };
                    // FileSystemWatcher raises its events on a worker thread; Invoke runs the
                    // reload on the UI thread, which owns the editor controls.
                    Invoke(invoker);
                }
            }
        }

        /// <summary>
        /// Reads the input file from disk, reformats it and puts it into the source editor; _doc
        /// itself is refreshed later by UpdateDoc.
        /// </summary>
        void ReLoadInputFile(bool refresh)
        {
            if (File.Exists(_project.InputFilename))
		    {
                using (Stream fileStream = new FileStream(_project.InputFilename, FileMode.Open, FileAccess.Read)) {
                    XmlDocument doc = new XmlDocument();
                    doc.XmlResolver = null;
                    doc.Load(fileStream);
                    string source = doc.GetNodeAsText(false, false);
                    // Raising the counter makes the next UpdateDoc reparse the new text and marks
                    // the document as changed.
                    if (refresh) _sourceVersion++;
                    LoadDocument(source, this._doc);
                }
		    }
        }


        /// <summary>
        /// Makes the given project current and shows it in the property grid. It is marked modified
        /// here, so callers that load from disk reset the flag afterwards.
        /// </summary>
        private void LoadProject(Project project, XmlDocument doc)
        {
            _project = project;
            propProperties.SelectedObject = _project;
            this._project.Modified = true;
            // ApplyProject reads RotateModel.IsEmpty and the rotation code reads its axis and
            // angle, so it must never be null.
            if (_project.RotateModel == null) _project.RotateModel = new ModelRotation();

            if (doc != null && doc.DocumentElement != null)
            {
                // The attribute is looked up by its qualified name, so x:Class is found only when
                // the prefix "x" is used.
                XmlAttribute classAttribue = doc.DocumentElement.Attributes["x:Class"];
                if (classAttribue != null) _project.Class = classAttribue.Value;
            }
        }

        /// <summary>
        /// Reacts to grid edits that need the document rebuilt: a rotation change reparses and
        /// reapplies every rewrite, and a new input file name reloads the text.
        /// </summary>
        private void propProperties_PropertyValueChanged(object s, PropertyValueChangedEventArgs e)
        {
            if (_loading) return;
            this._project.Modified = true;

            // Editing a field of RotateModel, such as its angle, reports that field, whose
            // parent's descriptor has type ModelRotation; both forms are caught here.
            if (e.ChangedItem.PropertyDescriptor.PropertyType == typeof(ModelRotation) ||
                (e.ChangedItem.Parent.PropertyDescriptor != null &&
                 e.ChangedItem.Parent.PropertyDescriptor.PropertyType == typeof(ModelRotation)))
            {
                _sourceVersion++;
                ReloadTabs();
            }
            else if (e.ChangedItem.PropertyDescriptor.Name.Equals("InputFileName", StringComparison.OrdinalIgnoreCase)) {
                ReLoadInputFile(true);
            }
        }

		/// <summary>
		/// Makes doc the current _doc and shows xml, or the doc's own text when xml is null, in the
		/// source editor. It returns false and reports the message if this fails.
		/// </summary>
		private bool LoadDocument(string xml, XmlDocument doc) {
			try {
				// With no document given, the built-in default document is parsed.
				if (doc == null) {
					doc = new XmlDocument();
					doc.LoadXml(Properties.Resources.DefaultDocument);
				}

				this._doc = doc;

				if (xml == null) xml = doc.GetNodeAsText(false, false);

                // The editor is only rewritten when its text differs.
                if (xml != edSource.TextContent)
                {
                    edSource.SetContent(xml, true);
                }
			}
            catch (Exception exception)
            {
                MessageBox.Show(exception.Message);
				return false;
			}

			// Runs only on success, so the tabs never redisplay from a document that failed to
			// load.
			ReloadTabs();

			return true;
		}

		/// <summary>
		/// Writes the editor text to the input file and the serialised project to filename, keeping
		/// a ".backup" copy of each previous file, then saves user settings and updates recent
		/// files. It returns false after showing the message on any error.
		/// </summary>
		private bool Save(string filename) {
            // The watcher is paused so this method's own write to the input file does not trigger
            // a reload.
            if (_inputFileWatcher != null) _inputFileWatcher.EnableRaisingEvents = false;

            // Relative paths are turned back into absolute ones below with Path.GetFullPath, which
            // depends on this directory being the project's folder.
            Environment.CurrentDirectory = Path.GetDirectoryName(filename);
            try {
                // As on load, a project without an input file takes the XAML file next to it with
                // the same base name, and an empty output name stays empty.
                if (_project.InputFilename == "") _project.InputFilename = Path.Combine(Path.GetDirectoryName(filename), Path.GetFileNameWithoutExtension(filename)) + XAML_EXT;
                // The third argument lets the copy overwrite an earlier backup.
                if (File.Exists(_project.InputFilename)) File.Copy(_project.InputFilename, _project.InputFilename + ".backup", true);
                File.WriteAllText(_project.InputFilename, edSource.TextContent);

                // Reparses if needed, so _doc matches what was just written before the counters
                // are reset.
                UpdateDoc(true);

                _sourceVersion = 0;
                _docVersion = 0;
                _treeViewVersion = -1;

                if (File.Exists(filename)) File.Copy(filename, filename + ".backup", true);
                XmlSerializer xmlSerializer = new XmlSerializer(typeof(Project));
                using (FileStream fileStream = new FileStream(filename, FileMode.Create)) {
                    // Both paths are written relative to the project's folder and restored to
                    // absolute form right after serialising, so the in-memory project keeps
                    // absolute paths.
                    _project.InputFilename = XamlEditor.IO.Path.GetRelativePath(_project.InputFilename, Path.GetDirectoryName(filename));
                    if (_project.OutputName != "") _project.OutputName = XamlEditor.IO.Path.GetRelativePath(_project.OutputName, Path.GetDirectoryName(filename));
                    xmlSerializer.Serialize(fileStream, _project);
                    _project.InputFilename = Path.GetFullPath(_project.InputFilename);
                    if (_project.OutputName != "") _project.OutputName = Path.GetFullPath(_project.OutputName);
                }

                _project.Modified = false;
                _projectFilename = filename;

                SaveUser();
                _user.Modified = false;
                SetLastOpenedFile(filename);

                RebuildFileWatcher();
                return true;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                return false;
            } finally {
                // Runs even after a failure; after success the watcher was already replaced by
                // RebuildFileWatcher.
                if (_inputFileWatcher != null) _inputFileWatcher.EnableRaisingEvents = true;
            }
        }

        /// <summary>
        /// Replaces the watcher with one on the input file's name in its folder; nothing new is
        /// created when that folder does not exist.
        /// </summary>
        private void RebuildFileWatcher()
        {
            if (_inputFileWatcher != null) _inputFileWatcher.Dispose();

            string dir = Path.GetDirectoryName(_project.InputFilename);

            if (Directory.Exists(dir))
            {
                _inputFileWatcher = new FileSystemWatcher(dir, Path.GetFileName(_project.InputFilename));
                _inputFileWatcher.Changed += _inputFileWatcher_Changed;
                _inputFileWatcher.EnableRaisingEvents = true;

            }
        }

	    /// <summary>
	    /// Writes user settings to "&lt;project file&gt;.user", but only when the document has a
	    /// project file and the settings changed.
	    /// </summary>
	    private void SaveUser()
        {
            if (!string.IsNullOrEmpty(_projectFilename) && _user.Modified) {
                XmlSerializer xmlSerializer = new XmlSerializer(typeof(ProjectUser));
                using (FileStream fileStream = new FileStream(ProjectUserFilename, FileMode.Create)) {
                    xmlSerializer.Serialize(fileStream, _user);
                }
            }
        }

        /// <summary>
        /// Asks about unsaved work, stops watching the old input file and resets to the default
        /// document with an empty project and default user settings. It returns false only if the
        /// user cancels.
        /// </summary>
        private bool NewDocument()
        {
            if (!QueryCloseDocument()) return false;

            if (_inputFileWatcher != null)
            {
                _inputFileWatcher.Dispose();
                _inputFileWatcher = null;
            }

            // The previous project's user settings are saved while _user and _projectFilename
            // still belong to it.
            SaveUser();
            _projectFilename = "";
			// Passing null for both arguments loads the built-in default document into _doc and
			// the editor.
			LoadDocument(null, null);
			LoadProject(new Project(), _doc);
			_user = new ProjectUser();
			// An event argument with no node clears and disables the override editor.
			treeXmlDoc_AfterSelect(null, new TreeViewEventArgs(null));

			// Applies the new project's rewrites to the default document before the counters are
			// reset.
			ApplyProject(false);
			ApplyUser();
			_user.Modified = false;
            _project.Modified = false;
            _sourceVersion = 0;
            _docVersion = 0;
            _treeViewVersion = -1;
            return true;
        }

        /// <summary>
        /// Adds a tree node for xmlElement and, recursively, for all of its child nodes, text and
        /// comments included. The XML node goes in Tag, which selection and overrides read back.
        /// </summary>
        private void AddNode(TreeNode node, XmlNode xmlElement)
        {
            TreeNode treeNode;
            if (node == null) treeNode = treeXmlDoc.Nodes.Add("");
            else treeNode = node.Nodes.Add("");
			
			string attributeValues = "";
			XmlAttributeCollection attributes = xmlElement.Attributes;
			if (attributes != null) {
				foreach (XmlAttribute attribute in attributes) {
					// Each attribute adds ` name ="value"`, so <TranslateTransform3D OffsetX="1"/>
					// becomes the text `TranslateTransform3D OffsetX ="1"`.
					attributeValues += string.Format(" {0} =\"{1}\"", attribute.Name, attribute.Value);
				}
			}
			treeNode.Text = xmlElement.Name + attributeValues;
			
			treeNode.Tag = xmlElement;
			
			// Keys refer to images added to imageList1 in Form1_Load; any other name uses image 0.
			switch (xmlElement.Name) {
				case MODEL_VISUAL_3D:
				case "ModelVisual3D.Content":
				case MODEL_3D_GROUP:
					treeNode.ImageKey = "group";
					treeNode.SelectedImageKey = "group";
					break;
				case "GeometryModel3D":
					treeNode.ImageKey = "geometry";
					treeNode.SelectedImageKey = "geometry";
					break;
				case "TranslateTransform3D":
					treeNode.ImageKey = "translation";
					treeNode.SelectedImageKey = "translation";
					break;
				case "ScaleTransform3D":
					treeNode.ImageKey = "scale";
					treeNode.SelectedImageKey = "scale";
					break;
				case "RotateTransform3D":
					treeNode.ImageKey = "rotation";
					treeNode.SelectedImageKey = "rotation";
					break;
				default:
					treeNode.ImageIndex = 0;
					treeNode.SelectedImageIndex = 0;
					break;
			}

            foreach(XmlNode childNode in xmlElement.ChildNodes) AddNode(treeNode, childNode);
        }

		/// <summary>
		/// Colours a node blue when its path has an override in the project and resets it to the
		/// tree colour otherwise, then does the same for all descendants. Passing null starts from
		/// the root nodes.
		/// </summary>
		private void UpdateTreeNodeColor(TreeNode n)
		{
			if (n != null) {
	            XmlNode node = (XmlNode)n.Tag;
	            string path = ProjectItems.GetNodePath(node);
	            // Nodes without a path keep their current colour.
	            if (path != null)
	            {
	                ProjectItem projectItem = _project.ProjectItems.Find(path);
	                if (projectItem != null)
	                {
	                    if (n.ForeColor != Color.Blue)
	                    {
	                        n.ForeColor = Color.Blue;
	                    }
	                } else {
	                    if (n.ForeColor != treeXmlDoc.ForeColor)
	                    {
	                        n.ForeColor = treeXmlDoc.ForeColor;
	                    }
	                }
				}
			}
			foreach(TreeNode node in n != null ? n.Nodes : treeXmlDoc.Nodes)
			{
				UpdateTreeNodeColor(node);
			}
		}

        /// <summary>
        /// Sets the whole subtree to the tree's colour when enabling or to silver when disabling.
        /// </summary>
        private void EnableNodes(TreeNodeCollection nodes, bool enable)
        {
            foreach(TreeNode node in nodes)
            {
                if (enable) node.ForeColor = treeXmlDoc.ForeColor;
                else node.ForeColor = Color.Silver;

                EnableNodes(node.Nodes, enable);
            }
        }

        private void exitToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Application.Exit();
        }

        private void menuFileOpen_Click(object sender, EventArgs e)
        {
            using (OpenFileDialog openFileDialog = new OpenFileDialog()) {
                openFileDialog.Filter = FILTER;
                if (openFileDialog.ShowDialog() == DialogResult.OK) {
                    LoadDocument(openFileDialog.FileName);
                }
            }
        }

		/// <summary>
		/// Turning the option on rewrites _doc at once. Turning it off forces a reparse of the
		/// untouched source, which reapplies only the rewrites still enabled.
		/// </summary>
		private void menuEditRemoveViewport_Click(object sender, EventArgs e) {
			_project.RemoveViewport = !_project.RemoveViewport;
			if (_project.RemoveViewport) RemoveViewport(true);
			else {
				_sourceVersion++;
				ReloadTabs();
			}
		}

		/// <summary>
		/// Replaces the document with the ModelVisual3D elements found directly under any
		/// Viewport3D, keeping the old root's namespace declarations. Nothing changes when none are
		/// found.
		/// </summary>
		private void RemoveViewport(bool reload) {
			UpdateDoc(reload);

			bool updated = false;

            // The XPath uses the prefix "default" supplied by CreateNamespaceManager, since XPath
            // cannot name the default namespace without one.
            XmlNamespaceManager nsManager = _doc.CreateNamespaceManager("default");
		    XmlNodeList childModelVisuals = _doc.SelectNodes("//default:Viewport3D/default:ModelVisual3D", nsManager);
			if (childModelVisuals != null && childModelVisuals.Count > 0) {
				updated = true;

				XmlNode newModelVisual3D;
				XmlNode docElement = _doc.DocumentElement;

				// RemoveAll drops the old root, but the selected visuals and docElement stay
				// referenced in memory.
				_doc.RemoveAll();

				// A single visual becomes the new root as an imported copy.
				if (childModelVisuals.Count == 1) {
					newModelVisual3D = _doc.AppendChild(_doc.ImportNode(childModelVisuals[0], true));
				} else {
					// With several visuals, a new ModelVisual3D root is created to hold them,
					// because an XML document can have only one root element. It is created in the
					// default namespace that the copied declarations below give it.
					newModelVisual3D = _doc.CreateNode(XmlNodeType.Element, MODEL_VISUAL_3D, nsManager.DefaultNamespace);
					_doc.AppendChild(newModelVisual3D);
					foreach(XmlNode node in childModelVisuals) {
						newModelVisual3D.AppendChild(node);
					}
				}

				// Only xmlns declarations are copied over, so prefixes used inside the visuals
				// still resolve.
				foreach(XmlAttribute attribute in docElement.Attributes) {
					if (attribute.Name.StartsWith("xmlns")) newModelVisual3D.Attributes.Append((XmlAttribute)attribute.Clone());
				}

				if (updated) {
					// Both counters rise together, so _doc counts as changed without being
					// reparsed over.
					_sourceVersion++;
					_docVersion++;
					if (reload) ReloadTabs();
				}
			}
		}

		/// <summary>
		/// Turns the root ModelVisual3D tree into nested Model3DGroup elements. Unlike the toggle
		/// options, it writes the result back into the source editor.
		/// </summary>
		private void menuConversionConvertModel3D_Click(object sender, EventArgs e)
		{
            UpdateDoc(true);

            XmlNamespaceManager nsManager = _doc.CreateNamespaceManager("default");

            // The absolute path matches only a ModelVisual3D that is the document root; otherwise
            // nothing happens.
            XmlNode root = _doc.DocumentElement.SelectSingleNode("/default:" + MODEL_VISUAL_3D, nsManager);
			if (root != null) {
                ConvertToModel3DGroup(root);
				LoadDocument(null, _doc);
			}
		}

		/// <summary>
		/// Rewrites modelVisual3D and its nested visuals into Model3DGroup elements. For example,
		/// &lt;ModelVisual3D&gt;&lt;ModelVisual3D.Content&gt;&lt;Model3DGroup&gt;…&lt;/Model3DGroup&gt;&lt;/ModelVisual3D.Content&gt;&lt;/ModelVisual3D&gt;
		/// ends as a Model3DGroup holding the inner group in place of the Content element.
		/// </summary>
		private void ConvertToModel3DGroup(XmlNode modelVisual3D) {
			// Children are copied to a list first because the loop replaces and removes them.
			List<XmlNode> subNodes = new List<XmlNode>();
			foreach(XmlNode child in modelVisual3D.ChildNodes) {
				subNodes.Add(child);
			}

			foreach(XmlNode child in subNodes) {
				XmlNode childNode;
				if (child.Name.EndsWith(".Content")) {
					// Only a content element whose first child is a Model3DGroup is changed: that
					// group takes its place, or the content element is dropped when the group is
					// empty.
					if (child.HasChildNodes) {
						childNode = child.ChildNodes[0];
						if (childNode.LocalName == MODEL_3D_GROUP) {
							child.RemoveChild(childNode);
							if (childNode.HasChildNodes) child.ParentNode.ReplaceChild(childNode, child);
							else child.ParentNode.RemoveChild(child);
						}
					}
				} else if (child.LocalName == MODEL_VISUAL_3D) {
					ConvertToModel3DGroup(child);
				} else {
					// Any other child, such as a property element, goes through RenameNodeClass
					// with the new class name.
					child.RenameNodeClass(MODEL_3D_GROUP);
				}
			}

			modelVisual3D.RenameNode(MODEL_3D_GROUP);
        }
		
		/// <summary>
		/// Always asks for a file name.
		/// </summary>
		private void menuFileSaveAs_Click(object sender, EventArgs e)
        {
            Save(true);
		}

		private void menuViewExpandAll_Click(object sender, EventArgs e)
        {
            // The tree is hidden while expanding, in addition to BeginUpdate.
            treeXmlDoc.BeginUpdate();
            treeXmlDoc.Visible = false;
            treeXmlDoc.ExpandAll();
            treeXmlDoc.Visible = true;
            treeXmlDoc.EndUpdate();
		}

        /// <summary>
        /// Copies the merged output, with overrides applied and x:Class taken from the project, to
        /// the clipboard; malformed XML is reported instead.
        /// </summary>
        private void menuEditCopy_Click(object sender, EventArgs e)
        {
	        try
	        {
		        UpdateDoc(true);
		        XmlMergeDocument mergeDoc = ConvertXml(_doc, true);
		        string text = mergeDoc.Document.GetNodeAsText(false, false);
                // Nothing is placed on the clipboard for empty text.
                if (text.Length > 0) Clipboard.SetText(text, TextDataFormat.Text);
	        } catch (XmlException exception)
	        {
	            MessageBox.Show(exception.Message);
            }
        }

		/// <summary>
		/// Builds a new document from an Ogre XML mesh file: one GeometryModel3D per submesh, each
		/// with a white opaque diffuse material and a MeshGeometry3D. The document then replaces
		/// the current one in the editor.
		/// </summary>
		private void menuFileImportOgreXmlMesh_Click(object sender, EventArgs e)
        {
            using (OpenFileDialog openFileDialog = new OpenFileDialog()) {
                openFileDialog.Filter = "Orge Xml Mesh (*.xml)|*.xml";

                if (openFileDialog.ShowDialog() == DialogResult.OK) {
					// Starts from an empty project; no document is passed, so no x:Class is read.
					LoadProject(new Project(), null);
					XmlDocument ogreDoc = new XmlDocument();
					ogreDoc.XmlResolver = null;
					// The file is parsed without a resolver, as elsewhere.
					ogreDoc.Load(openFileDialog.FileName);
					XmlDocument doc = new XmlDocument();

					// The elements are created in the WPF presentation namespace, which AddNamespaces
					// declares as the default one on the root; an element outside the declared default
					// namespace cannot be written.
					XmlNode importModel3DGroup = doc.CreateElement("Model3DGroup", PRESENTATION_NAMESPACE_URI);
					doc.AppendChild(importModel3DGroup);

					// Declares the project's namespaces and those on the current _doc's root on
					// the new root.
					AddNamespaces(doc);
					// The Ogre XPath has no prefixes because the mesh file's elements are in no
					// namespace.
					foreach (XmlNode subMesh in ogreDoc.SelectNodes("mesh/submeshes/submesh")) {
						XmlNode geometryModel3D = doc.CreateElement("GeometryModel3D", PRESENTATION_NAMESPACE_URI);
						importModel3DGroup.AppendChild(geometryModel3D);
						XmlNode materialNode = doc.CreateElement("GeometryModel3D.Material", PRESENTATION_NAMESPACE_URI);
						geometryModel3D.AppendChild(materialNode);
                        XmlNode materialChild = doc.CreateElement("DiffuseMaterial", PRESENTATION_NAMESPACE_URI);
						materialNode.AppendChild(materialChild);
						materialNode = materialChild;
                        materialChild = doc.CreateElement("DiffuseMaterial.Brush", PRESENTATION_NAMESPACE_URI);
						materialNode.AppendChild(materialChild);
						materialNode = materialChild;
                        materialChild = doc.CreateElement("SolidColorBrush", PRESENTATION_NAMESPACE_URI);
						materialNode.AppendChild(materialChild);
						materialNode = materialChild;
						XmlAttribute attributeColor = doc.CreateAttribute("Color");
						attributeColor.Value = "White";
						materialNode.Attributes.Append(attributeColor);
						attributeColor = doc.CreateAttribute("Opacity");
						attributeColor.Value = "1";
						materialNode.Attributes.Append(attributeColor);

                        XmlNode geometry3DNode = doc.CreateElement("GeometryModel3D.Geometry", PRESENTATION_NAMESPACE_URI);
                        geometryModel3D.AppendChild(geometry3DNode);
						XmlNode meshGeometry3D = doc.CreateElement("MeshGeometry3D", PRESENTATION_NAMESPACE_URI);
                        geometry3DNode.AppendChild(meshGeometry3D);


						StringBuilder triangleIndices = new StringBuilder();
						// Every face needs v1, v2 and v3. Faces (0,1,2) and (2,1,3) give
						// "0,1,2,2,1,3," before the trailing comma is trimmed.
						foreach (XmlNode face in subMesh.SelectNodes("faces/face")) {
							triangleIndices.AppendFormat("{0},{1},{2},",
								face.Attributes["v1"].Value,
								face.Attributes["v2"].Value,
								face.Attributes["v3"].Value);
						}
						
						// remove last ','
						if (triangleIndices.Length > 0) triangleIndices.Remove(triangleIndices.Length - 1, 1);
						
						XmlAttribute attribute = doc.CreateAttribute("TriangleIndices");
						attribute.Value = triangleIndices.ToString();
						triangleIndices = null;
						meshGeometry3D.Attributes.Append(attribute);

						StringBuilder positions, normals, texturecoords;
						positions = new StringBuilder();
						normals = new StringBuilder();
						texturecoords = new StringBuilder();

						// Each vertex adds "x,y,z " to Positions, and when present to Normals, and
						// "u,v " to TextureCoordinates, so the lists are space separated with a
						// trailing space.
						foreach (XmlNode vertex in subMesh.SelectNodes("geometry/vertexbuffer/vertex")) {
							XmlNode position = vertex.SelectSingleNode("position");
							if (position != null) positions.AppendFormat("{0},{1},{2} ",
								position.Attributes["x"].Value, position.Attributes["y"].Value, position.Attributes["z"].Value);
							XmlNode normal = vertex.SelectSingleNode("normal");
							if (normal != null) normals.AppendFormat("{0},{1},{2} ",
								normal.Attributes["x"].Value, normal.Attributes["y"].Value, normal.Attributes["z"].Value);
							XmlNode texturecoord = vertex.SelectSingleNode("texcoord");
							if (texturecoord != null) texturecoords.AppendFormat("{0},{1} ",
								texturecoord.Attributes["u"].Value, texturecoord.Attributes["v"].Value);
						}

						XmlAttribute positionsAttribute = doc.CreateAttribute("Positions");
						positionsAttribute.Value = positions.ToString();
						meshGeometry3D.Attributes.Append(positionsAttribute);
						// Normals and texture coordinates are written only if some vertex had
						// them; Positions is always written, even when empty.
						if (normals.Length > 0) {
							XmlAttribute normalsAttribute = doc.CreateAttribute("Normals");
							normalsAttribute.Value = normals.ToString();
							meshGeometry3D.Attributes.Append(normalsAttribute);
						}
						if (texturecoords.Length > 0) {
							XmlAttribute texturecoordsAttribute = doc.CreateAttribute("TextureCoordinates");
							texturecoordsAttribute.Value = texturecoords.ToString();
							meshGeometry3D.Attributes.Append(texturecoordsAttribute);
						}
                    }
					// Makes the built document current and writes its text into the editor, then
					// applies the new project and shows the user's tab.
					LoadDocument(null, doc);
					ApplyProject(true);
					ApplyUser();
				}
			}
        }

        /// <summary>
        /// Same pattern as the viewport toggle: turning it on cleans _doc now, and turning it off
        /// reparses the unchanged source.
        /// </summary>
        private void menuEditCleanRedundentNodes_Click(object sender, EventArgs e)
        {
			_project.CleanRedundentNodes = !_project.CleanRedundentNodes;
			if (_project.CleanRedundentNodes) CleanRedundentNodes(true);
			else {
				_sourceVersion++;
				ReloadTabs();
			}
        }

        /// <summary>
        /// Removes transforms that do nothing and then the containers they leave empty. The passes
        /// run innermost first, so a zero-angle rotation empties its Rotation element, which
        /// empties its RotateTransform3D, and so on up to Transform3DGroup, the .Transform
        /// property, Model3DGroup and ModelVisual3D.Content.
        /// </summary>
        private void CleanRedundentNodes(bool reload)
        {
			bool updated = false;

			UpdateDoc(reload);

            XmlNamespaceManager nsManager = _doc.CreateNamespaceManager("default");
            foreach (XmlElement translateNode in _doc.SelectNodes("//default:TranslateTransform3D", nsManager)) {
				// A translation is dropped only when it has no Name and all three offsets equal 0,
				// the same value passed as the fallback.
				if (!translateNode.HasAttribute("Name")
					&& translateNode.GetAttribute<double>("OffsetX", 0) == 0
					&& translateNode.GetAttribute<double>("OffsetY", 0) == 0
					&& translateNode.GetAttribute<double>("OffsetZ", 0) == 0) {
					translateNode.ParentNode.RemoveChild(translateNode);
					updated = true;
				}
			}

            foreach (XmlElement scaleNode in _doc.SelectNodes("//default:ScaleTransform3D", nsManager)) {
				// A scale is dropped when all three factors equal 1, the value passed as the
				// fallback.
				if (scaleNode.GetAttribute<double>("ScaleX", 1) == 1
					&& scaleNode.GetAttribute<double>("ScaleY", 1) == 1
					&& scaleNode.GetAttribute<double>("ScaleZ", 1) == 1) {
					scaleNode.ParentNode.RemoveChild(scaleNode);
					updated = true;
				}
			}

            foreach (XmlElement axisAngleNode in _doc.SelectNodes("//default:AxisAngleRotation3D", nsManager)) {
				if (axisAngleNode.GetAttribute<double>("Angle", 0) == 0) {
					axisAngleNode.ParentNode.RemoveChild(axisAngleNode);
					updated = true;
				}
			}

            foreach (XmlElement rotationNode in _doc.SelectNodes("//default:RotateTransform3D.Rotation", nsManager)) {
				if (!rotationNode.HasChildNodes) {
					rotationNode.ParentNode.RemoveChild(rotationNode);
					updated = true;
				}
			}

            foreach (XmlElement rotationNode in _doc.SelectNodes("//default:RotateTransform3D", nsManager)) {
				if (!rotationNode.HasChildNodes) {
					rotationNode.ParentNode.RemoveChild(rotationNode);
					updated = true;
				}
			}

            foreach (XmlElement transformGroup in _doc.SelectNodes("//default:Transform3DGroup", nsManager)) {
				if (!transformGroup.HasChildNodes) {
					transformGroup.ParentNode.RemoveChild(transformGroup);
					updated = true;
				}
			}

			// Matches any element whose qualified name contains ".Transform", such as
			// ModelVisual3D.Transform or GeometryModel3D.Transform, whatever its namespace.
			foreach (XmlElement transformProperty in _doc.SelectNodes("//*[contains(name(), '.Transform')]", nsManager)) {
				if (!transformProperty.HasChildNodes) {
					transformProperty.ParentNode.RemoveChild(transformProperty);
					updated = true;
				}
			}

			foreach (XmlElement model3DGroup in _doc.SelectNodes("//default:Model3DGroup", nsManager)) {
				if (!model3DGroup.HasChildNodes) {
					model3DGroup.ParentNode.RemoveChild(model3DGroup);
					updated = true;
				}
			}

            foreach (XmlElement contentNode in _doc.SelectNodes("//default:ModelVisual3D.Content", nsManager)) {
                if (!contentNode.HasChildNodes) {
                    contentNode.ParentNode.RemoveChild(contentNode);
					updated = true;
                }
            }

		    // When the root holds only one child and it is a ModelVisual3D, its children are moved
		    // up into the root and the wrapper is removed.
		    if (_doc.DocumentElement.ChildNodes.Count == 1) {
		        if (_doc.DocumentElement.ChildNodes[0].LocalName == MODEL_VISUAL_3D) {
					XmlNode nodeToReplace = _doc.DocumentElement.RemoveChild(_doc.DocumentElement.ChildNodes[0]);
					// The children are copied to an array first because appending a node moves it
					// out of the live ChildNodes list.
					XmlNode[] modelVisualChildns = new XmlNode[nodeToReplace.ChildNodes.Count];
					for (int i=0; i < nodeToReplace.ChildNodes.Count; i++) {
						modelVisualChildns[i] = nodeToReplace.ChildNodes[i];
					}
					foreach(XmlNode node in modelVisualChildns) {
						_doc.DocumentElement.AppendChild(node);
						updated = true;
					}
		        }
		    }

			if (updated) {
                _sourceVersion++;
                _docVersion++;
                if (reload) ReloadTabs();
			}
		}

		/// <summary>
		/// For example "C:\m\robot.xaml-project.user"; with no project file the name is just
		/// ".user".
		/// </summary>
		private string ProjectUserFilename
        {
            get { return _projectFilename + ".user"; }
        }

		
		/// <summary>
		/// Builds a new document from doc's root with the project's namespaces declared, imports
		/// the children while recording which new node came from which original, and applies every
		/// project override. With everything false, x:Class is always removed, as for the 3D view;
		/// with it true, x:Class is set from the project.
		/// </summary>
		private XmlMergeDocument ConvertXml(XmlDocument doc, bool everything) {
			XmlDocument outputDoc = new XmlDocument();
			// The root is copied without its children, which are imported separately so the
			// mapping can be recorded.
			outputDoc.AppendChild(outputDoc.ImportNode(doc.DocumentElement, false));
			
			AddNamespaces(outputDoc);

		    // Created after AddNamespaces so it sees the declarations just added.
		    XmlNamespaceManager nsManager = outputDoc.CreateNamespaceManager();

		    IDictionary<XmlNode, XmlNode> projectItemMapping = new Dictionary<XmlNode, XmlNode>();
		    foreach (XmlNode childNode in XmlDocumentHelper.ImportNodesMappingNamespace(projectItemMapping, outputDoc, doc.DocumentElement.ChildNodes, true))
		    {
		        outputDoc.DocumentElement.AppendChild(childNode);
		    }

            XmlMergeDocument mergeDocument = new XmlMergeDocument(outputDoc, projectItemMapping);
		    if (everything) {
				XmlAttribute classAttribute = outputDoc.DocumentElement.Attributes["x:Class"];
				// A project class is written into x:Class, creating the attribute only when the
				// "x" prefix is declared; an empty project class removes any x:Class.
				if (_project.Class != "") {
					if (classAttribute == null && nsManager.HasNamespace("x")) {
						classAttribute = outputDoc.CreateAttribute("x", "Class", nsManager.LookupNamespace("x"));
						outputDoc.DocumentElement.Attributes.Append(classAttribute);
					}
					if (classAttribute != null) classAttribute.Value = _project.Class;
				} else if (classAttribute != null) outputDoc.DocumentElement.Attributes.Remove(classAttribute);
			} else {
				XmlAttribute classAttribute = outputDoc.DocumentElement.Attributes["x:Class"];
				if (classAttribute != null) outputDoc.DocumentElement.Attributes.Remove(classAttribute);
			}
            ApplyProjectItemNode(mergeDocument, outputDoc.DocumentElement, nsManager);

            return mergeDocument;
		}

        /// <summary>
        /// Applies the override stored for node, if any, then repeats for each child. An empty
        /// override removes the node. An override whose first element is &lt;current&gt; merges
        /// attributes and children into node; any other element replaces node outright.
        /// </summary>
        private void ApplyProjectItemNode(XmlMergeDocument mergeDocument, XmlNode node, XmlNamespaceManager nsManager)
        {
            ProjectItem projectItem = _project.ProjectItems.Find(node);
            if (projectItem != null)
            {
                if (projectItem.XmlText != "")
                {
                    XmlDocument doc = new XmlDocument();
                    // The override text is parsed inside an <xml> root that carries the same
                    // namespace declarations, so prefixes in the override resolve.
                    XmlNode xmlNode = doc.CreateElement("xml");
                    doc.AppendChild(xmlNode);
                    AddNamespaces(doc);
                    // The empty root serialises as `<xml … />`; replacing " />" with ">" opens it,
                    // so `<xml xmlns="…">` + `<current Opacity="0.5"/>` + `</xml>` is well formed.
                    string xmlText = doc.OuterXml.Replace(" />", ">") + projectItem.XmlText + "</xml>";
                    doc.LoadXml(xmlText);
                    // Records which project item the parsed override came from.
                    mergeDocument.ProjectItemMapping[doc] = projectItem;

                    XmlNode fromNode = doc.DocumentElement.FirstChild;
                    if (fromNode.LocalName == "current")
                    {
                        foreach (XmlAttribute attribute in fromNode.Attributes)
                        {
                            XmlAttribute nodeAttribute = node.Attributes[attribute.Name];
                            // A non-empty value sets or adds the attribute and records where the
                            // value came from; an empty value removes the attribute.
                            if (attribute.Value != "")
                            {
                                if (nodeAttribute == null)
                                {
                                    // An unprefixed attribute has no namespace; the default
                                    // namespace applies to elements only.
                                    nodeAttribute = node.OwnerDocument.CreateAttribute(attribute.Prefix, attribute.LocalName, attribute.Prefix != "" ? nsManager.LookupNamespace(attribute.Prefix) : "");
                                    node.Attributes.Append(nodeAttribute);
                                }
                                nodeAttribute.Value = attribute.Value;
                                mergeDocument.EnhancmentMapping[nodeAttribute] = attribute;
                            }
                            else
                            {
                                if (nodeAttribute != null) node.Attributes.Remove(nodeAttribute);
                            }
                        }

                        // Non-append children are inserted in their own order before node's
                        // original first child. With original children A, B and override children
                        // X, Y the result is X, Y, A, B, because refChild always ends up back on
                        // A.
                        XmlNode refChild = node.FirstChild;

                        foreach (XmlNode currentNode in fromNode.ChildNodes)
                        {
                            // Children of an <append> element go after all existing children.
                            if (currentNode.LocalName == "append")
                            {
                                foreach (XmlNode childNode in currentNode)
                                {
                                    XmlNode newNode = XmlDocumentHelper.ImportNodeMappingNamespace(mergeDocument.EnhancmentMapping, node.OwnerDocument, childNode, true, nsManager);
                                    node.AppendChild(newNode);
                                }
                            } else {
                                XmlNode newNode = XmlDocumentHelper.ImportNodeMappingNamespace(mergeDocument.EnhancmentMapping, node.OwnerDocument, currentNode, true, nsManager);
                                node.InsertBefore(newNode, refChild);
                                refChild = newNode.NextSibling;
                            }

                        }
                    } else {
                        // The imported replacement is mapped back to its source element before it
                        // takes node's place.
                        XmlNode xmlDocNode = XmlDocumentHelper.ImportNodeMappingNamespace(mergeDocument.EnhancmentMapping, node.OwnerDocument, fromNode, true, nsManager);
                        mergeDocument.EnhancmentMapping[xmlDocNode] = fromNode;
                        node.ParentNode.ReplaceChild(xmlDocNode, node);
                    }

                } else node.ParentNode.RemoveChild(node);
            }

            // A copy of the list is walked, because a child's override may remove or replace it.
            foreach (XmlNode child in node.ChildNodes.Cast<XmlNode>().ToList())
            {
                ApplyProjectItemNode(mergeDocument, child, nsManager);
            }
        }

        /// <summary>
        /// Declares on doc's root every namespace in the project plus every namespace declared on
        /// _doc's root whose prefix the project lacks, so project entries win on a clash. With
        /// project {newton} and a root declaring xmlns and xmlns:x, the result has xmlns, xmlns:x
        /// and xmlns:newton.
        /// </summary>
        private void AddNamespaces(XmlDocument doc)
        {
            List<Namespace> nameSpaces = new List<Namespace>(_project.NameSpaces);
            // _doc is brought up to date with the editor first, since its root declarations are
            // read next.
            UpdateDoc(true);
			foreach (XmlAttribute attribute in _doc.DocumentElement.Attributes) {
				if (attribute.Prefix == "xmlns" || attribute.LocalName == "xmlns") {
				    string attributeName = attribute.Prefix == "xmlns" ? attribute.LocalName : "";
				    // An empty name stands for the default namespace declared by a bare xmlns.
				    Namespace foundNamespace = nameSpaces.Find(delegate(Namespace n) { return n.Name == attributeName; });
                    if (foundNamespace == null) nameSpaces.Add(new Namespace(attributeName, attribute.Value));
				}
			}

            foreach (Namespace nameSpace in nameSpaces)
            {
                // Gives "xmlns" for the default namespace and "xmlns:name" otherwise; existing
                // attributes are overwritten with the project's URL.
                string attributeName = "xmlns" + (nameSpace.Name != "" ? ":" + nameSpace.Name : ""); 
                XmlAttribute xmlNamespaceAttribute = doc.DocumentElement.Attributes[attributeName];
                if (xmlNamespaceAttribute == null) {
                    xmlNamespaceAttribute = doc.CreateAttribute(attributeName);
                    doc.DocumentElement.Attributes.Append(xmlNamespaceAttribute);
                }
                xmlNamespaceAttribute.Value = nameSpace.GetUrlString();
            }
		}
		
		/// <summary>
		/// Brings the selected tab up to date. The View tab gets a fresh merged copy and the
		/// designer's menus; leaving it unloads the designer and reverts its menus if it had a
		/// document. The Xml tab rebuilds the tree only when stale.
		/// </summary>
		private void ReloadTabs() {
            if (tabsMain.SelectedTab == tabView) {
				UpdateDoc(true);
				// The false argument removes x:Class from the copy given to the designer.
				designer3D.LoadDocument(_project, _user, ConvertXml(_doc, false), _project.InputFilename);
				designer3D.MergeMenus(menuStrip1);
            } else if (designer3D.UnLoadDocument()) designer3D.UnMergeMenus(menuStrip1);
            if (tabsMain.SelectedTab == tabXml) {
				ReloadTreeXmlView();
            }
		}
		
		/// <summary>
		/// Rebuilds the tree only when the source changed since it was last built.
		/// </summary>
		private void ReloadTreeXmlView() {
			if (_sourceVersion > _treeViewVersion) {
				UpdateDoc(true);
				LoadTreeView();
				_treeViewVersion = _sourceVersion;
			}
		}

		/// <summary>
		/// Rebuilds the tree from _doc, colours override nodes, expands down to the model objects
		/// and clears the override editor, because the old selection no longer exists.
		/// </summary>
		private void LoadTreeView()
        {
            treeXmlDoc.BeginUpdate();
            treeXmlDoc.Nodes.Clear();
            AddNode(null, _doc.DocumentElement);
			UpdateTreeNodeColor(null);
			menuViewExpandObjects_Click(null, null);
            treeXmlDoc.EndUpdate();
            // An event with a null node clears and disables the override editor.
            treeXmlDoc_AfterSelect(treeXmlDoc, new TreeViewEventArgs(null));
		}

        /// <summary>
        /// Merges every override into the document and makes the result the new source. The
        /// overrides are then removed from the project, since the text now contains them.
        /// </summary>
        private void menuEditConvertToFinalOutput_Click(object sender, EventArgs e)
        {
	        try
	        {
		        UpdateDoc(true);
		        _doc = ConvertXml(_doc, true).Document;
		        _project.ProjectItems.Clear();
		        LoadDocument(null, _doc);
		        treeXmlDoc_AfterSelect(null, new TreeViewEventArgs(null));

		        // The next plain save asks first, because it would overwrite the input file with
		        // the converted output.
		        _confirmConvert = true;
	        } catch (XmlException exception)
	        {
	            MessageBox.Show(exception.Message);
            }
        }

		/// <summary>
		/// Runs each enabled rewrite on _doc in a fixed order: remove viewport, clean, wrap,
		/// rotate, then relative image paths. Each rewrite is told not to reload, so the tabs are
		/// refreshed by the caller.
		/// </summary>
		private void ApplyProject(bool applySourceChanges)
		{
			if (_project.RemoveViewport) RemoveViewport(false);
			if (_project.CleanRedundentNodes) CleanRedundentNodes(false);
			if (_project.WrapInControl) WrapInUserControl(false);
            if (!_project.RotateModel.IsEmpty) RotateVisual(false);
            if (_project.MakePathsRelative) MakePathsRelative(_doc, false, false);
        }
		
		/// <summary>
		/// Selects the tab stored in the user settings, adding it back first if it is missing.
		/// </summary>
		private void ApplyUser()
		{
			TabPage tab = null;
			switch (_user.CurrentView) {
				case CurrentView.Source: tab = tabSource; break;
				case CurrentView.Xml: tab = tabXml; break;
				case CurrentView.Model: tab = tabView; break;
			}

            if (!tabsMain.TabPages.Contains(tab)) tabsMain.TabPages.Add(tab);
			
			tabsMain.SelectTab(tab);
		}

        private void menuVoewCollapseAll_Click(object sender, EventArgs e)
        {
			treeXmlDoc.BeginUpdate();
			treeXmlDoc.Visible = false;
            treeXmlDoc.CollapseAll();
			treeXmlDoc.Visible = true;
			treeXmlDoc.EndUpdate();
        }

		/// <summary>
		/// Shows the selected node's path and override text in the panel below the tree. A null
		/// event argument means "use the current selection", and a null node or a node without a
		/// path clears and disables the editor.
		/// </summary>
		private void treeXmlDoc_AfterSelect(object sender, TreeViewEventArgs e)
        {
			TreeNode node;
			if (e == null) node = treeXmlDoc.SelectedNode;
			else node = e.Node;
			
			if (node == null) {
				// Every write to edEnhance here is wrapped in _changing; otherwise the change
				// handler would create a project item for every node merely viewed.
				_changing = true;
				edEnhance.TextContent = "";
				edEnhance.Enabled = false;
				_changing = false;
			} else {
	            XmlNode xmlNode = (XmlNode)node.Tag;
	            string path = ProjectItems.GetNodePath(xmlNode);
	            if (path != null)
	            {
	                lblPath.Text = path;
	                ProjectItem projectItem = _project.ProjectItems.Find(path);
	                if (projectItem == null)
	                {
	                    _changing = true;
	                    // Nodes without an override show an empty <current> template, which
	                    // becomes an override only once the user edits it.
	                    edEnhance.TextContent = "<current></current>";
	                    edEnhance.Enabled = true;
	                    _changing = false;
	                }
	                else
	                {
	                    _changing = true;
	                    edEnhance.TextContent = projectItem.XmlText;
	                    edEnhance.Enabled = true;
	                    _changing = false;
	                }
				} else {
	                lblPath.Text = "";
					_changing = true;
					edEnhance.TextContent = "";
					edEnhance.Enabled = false;
					_changing = false;
				}
			}
		}

		/// <summary>
		/// Stores the user's edit in the selected node's project item, creating the item first if
		/// needed, and marks the project modified.
		/// </summary>
		private void edEnhance_TextContentChanged(object sender, EventArgs e)
		{
			if (_changing) return;
			
			if (treeXmlDoc.SelectedNode == null) return;
			ProjectItem projectItem = GetSelectedProjectItem(true);
			projectItem.XmlText = edEnhance.TextContent;
			
			_project.Modified = true;
		}

		/// <summary>
		/// Looks up the override item for the selected node's path. With create true, a missing
		/// item is added holding the empty &lt;current&gt; template, and the tree node turns blue.
		/// It returns null when nothing is selected or the node has no path.
		/// </summary>
		private ProjectItem GetSelectedProjectItem(bool create)
		{
			XmlNode node = SelectedXmlNode;
			if (node != null)
			{
				string path = ProjectItems.GetNodePath(node);
				if (path != null)
				{
					ProjectItem projectItem = _project.ProjectItems.Find(path);
					if (create && projectItem == null) {
						projectItem = new ProjectItem(_project);
						projectItem.Path = path;
						projectItem.XmlText = "<current></current>";
						_project.ProjectItems.Add(projectItem);
						UpdateTreeNodeColor(treeXmlDoc.SelectedNode);
					}
					return projectItem;
				} else return null;
			} else return null;
		}

		/// <summary>
		/// Deletes the selected node's override, then shows the empty template and resets the
		/// node's colour.
		/// </summary>
		private void menuEditResetXmlOverride_Click(object sender, EventArgs e)
        {
			if (treeXmlDoc.SelectedNode == null) return;
			XmlNode node = (XmlNode)treeXmlDoc.SelectedNode.Tag;
			string path = ProjectItems.GetNodePath(node);
			if (path != null) {
				ProjectItem projectItem = _project.ProjectItems.Find(path);
				if (projectItem != null) {
					_project.ProjectItems.Remove(projectItem);
					_project.Modified = true;
				    treeXmlDoc_AfterSelect(null, new TreeViewEventArgs(treeXmlDoc.SelectedNode));
					UpdateTreeNodeColor(treeXmlDoc.SelectedNode);
	            }
			}
        }

		/// <summary>
		/// Reloading can fail, for example when the source text is not well formed XML, since
		/// UpdateDoc parses it. The message is shown and the tab change is cancelled, so the user
		/// stays where the text can be fixed.
		/// </summary>
		private void tabMain_Selecting(object sender, TabControlCancelEventArgs e)
		{
		    try
		    {
		        ReloadTabs();
		    }
		    catch (Exception exception)
		    {
		        MessageBox.Show(exception.Message);
		        e.Cancel = true;
		    }
		}

		/// <summary>
		/// Fills the image list, then opens the file named on the command line, or else the last
		/// opened file.
		/// </summary>
		private void Form1_Load(object sender, EventArgs e) {
			// The unkeyed arrow is image 0, used by nodes without a specific icon; the keys match
			// those used in AddNode.
			imageList1.Images.Add(Properties.Resources.Arrow);
			imageList1.Images.Add("group", Properties.Resources.Group);
			imageList1.Images.Add("geometry", Properties.Resources.Geometry);
			imageList1.Images.Add("scale", Properties.Resources.Scale);
			imageList1.Images.Add("rotation", Properties.Resources.Rotation);
			imageList1.Images.Add("translation", Properties.Resources.Translation);

		    // Element 0 is the program itself, so a file argument is at index 1.
		    string[] args = Environment.GetCommandLineArgs();
		    if (args.Length > 1)
		    {
                LoadDocument(args[1]);
            }
            else if (!String.IsNullOrEmpty(Properties.Settings.Default.LastOpenFile)) LoadDocument(Properties.Settings.Default.LastOpenFile);

		}

		/// <summary>
		/// Expands just enough of the tree to make each ModelVisual3D and GeometryModel3D node
		/// visible, leaving their contents collapsed.
		/// </summary>
		private void menuViewExpandObjects_Click(object sender, EventArgs e) {
			treeXmlDoc.BeginUpdate();
			ExpandObjects(treeXmlDoc.Nodes);
			treeXmlDoc.EndUpdate();
		}

		private void ExpandObjects(TreeNodeCollection nodes) {
			foreach(TreeNode node in nodes) {
				// AddNode puts a space before each attribute, so only elements carrying at least
				// one attribute match these prefixes.
				if (node.Text.StartsWith("ModelVisual3D ") || node.Text.StartsWith("GeometryModel3D ")) {
					if (node.Parent != null) ExpandNode(node.Parent);
				}
				ExpandObjects(node.Nodes);
			}
		}

		/// <summary>
		/// Expands node and every ancestor up to the root.
		/// </summary>
		private static void ExpandNode(TreeNode node) {
			for (; node != null; node = node.Parent) {
				node.Expand();
			}
		}

		private void Form1_KeyDown(object sender, KeyEventArgs e) {
			// F5 switches to the View tab if it is in the tab control; KeyPreview lets the form
			// see the key first.
			if (e.KeyValue == (int)Keys.F5 /* show view tab */) {
				if (tabView.Parent != null) tabsMain.SelectedTab = tabView;
				e.Handled = true;
			}
		}

		/// <summary>
		/// Copies the raw text of the selected XML node, without overrides.
		/// </summary>
		private void menuCopyXml_Click(object sender, EventArgs e) {
			Clipboard.SetText(((XmlNode)treeXmlDoc.SelectedNode.Tag).GetNodeAsText(false, false), TextDataFormat.Text);
		}

		/// <summary>
		/// The menu is disabled when nothing is selected, for example after a click on empty space.
		/// </summary>
		private void contextMenuStrip1_Opening(object sender, System.ComponentModel.CancelEventArgs e) {
			menuCopyXml.Enabled = treeXmlDoc.SelectedNode != null;
		}

		private void edSource_TextContentChanged(object sender, EventArgs e) {
			if (_changing) return;
			_sourceVersion++;
		}

		/// <summary>
		/// Reparses the editor text into the existing _doc object when it is stale and, if asked,
		/// reapplies the project's rewrites. It returns true when it reparsed. A malformed text
		/// throws before _docVersion is updated, so the next call tries again.
		/// </summary>
		private bool UpdateDoc(bool applyProject) {
			if (_sourceVersion > _docVersion) {
                _doc.LoadXml(edSource.TextContent);
                if (applyProject) ApplyProject(false);
				// Set after the rewrites, which raise both counters themselves, so the two end up
				// equal.
				_docVersion = _sourceVersion;
				return true;
			} else return false;
		}

        /// <summary>
        /// Closing is cancelled if the user cancels the save prompt or the save fails; otherwise
        /// user settings are saved.
        /// </summary>
        private void Form1_FormClosing(object sender, FormClosingEventArgs e)
        {
            e.Cancel = !QueryCloseDocument();
            if (!e.Cancel) SaveUser();
        }

        /// <summary>
        /// Returns whether the current document may be discarded: true with no project yet or no
        /// unsaved work, the save result on Yes, true on No and false on Cancel, which is the
        /// default button.
        /// </summary>
        private bool QueryCloseDocument()
        {
            if (_project == null) return true;
            if (_sourceVersion > 0 || _project.Modified)
            {
                DialogResult result = MessageBox.Show(
                    "Would you like to save the changes made to the project before exiting?", "Confirm Exit",
                    MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button3);
                switch(result) {
                    case DialogResult.Yes:
                        return Save(false);
                    case DialogResult.Cancel:
                        return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Saves to the project file, asking for a name when prompt is set or the document has
        /// none. After Convert to Final Output, a plain save asks first. It returns true only when
        /// a file was written.
        /// </summary>
        private bool Save(bool prompt)
        {
            if (!prompt && _confirmConvert)
            {
                DialogResult result = MessageBox.Show("Are you sure you would like to save the converted out put to it's source ?", "Save converted output ?",
                    MessageBoxButtons.YesNo, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button2);
                if (result == DialogResult.No) return false;
            }

            if (prompt || string.IsNullOrEmpty(_projectFilename))
            {
                using (SaveFileDialog saveFileDialog = new SaveFileDialog())
                {
                    saveFileDialog.Filter = XAML_PROJECT_FILTER;
                    // The dialog starts from the current project path, which is empty for an
                    // untitled document.
                    saveFileDialog.FileName = _projectFilename;
                    if (saveFileDialog.ShowDialog() == DialogResult.OK && Save(saveFileDialog.FileName))
                    {
                        _confirmConvert = false;
                        return true;
                    }
                }
            } else if (Save(_projectFilename))
            {
                _confirmConvert = false;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Also clears the remembered last file, so the next start opens empty, even if the user
        /// cancelled the new document.
        /// </summary>
        private void menuFileNew_Click(object sender, EventArgs e)
        {
            NewDocument();
            Properties.Settings.Default.LastOpenFile = "";
            Properties.Settings.Default.Save();
        }

        private void menuFileSave_Click(object sender, EventArgs e)
        {
            Save(false);
        }

        /// <summary>
        /// Lists the namespaces declared on _doc's root, giving the bare xmlns the name "" and
        /// xmlns:x the name "x".
        /// </summary>
        private List<Namespace> GetDocNamespaces() {
            List<Namespace> docNamespaces = new List<Namespace>();
            if (_doc.DocumentElement != null) {
                foreach (XmlAttribute attribute in _doc.DocumentElement.Attributes) {
                    if (attribute.Prefix == "xmlns" || attribute.LocalName == "xmlns") {
                        docNamespaces.Add(new Namespace(attribute.Prefix == "xmlns" ? attribute.LocalName : "", attribute.Value));
                    }
                }
            }
            return docNamespaces;
        }

        /// <summary>
        /// Adds each root namespace that the project does not already contain.
        /// </summary>
        private void menuProjectImportNamespacesFromXmlDocument_Click(object sender, EventArgs e)
        {
            foreach (Namespace docNamespace in GetDocNamespaces())
            {
                if (!_project.NameSpaces.Contains(docNamespace)) _project.NameSpaces.Add(docNamespace);
            }
        }

		private void InitialiseProject() {
		    menuProjectImportNamespacesFromXmlDocument_Click(null, null);
		}

        /// <summary>
        /// _user.CurrentView still names the tab being left, so its menu is unmerged first; then
        /// the new tab's menu is merged and the view is recorded. The View tab's menus are handled
        /// by ReloadTabs.
        /// </summary>
        private void tabsMain_Selected(object sender, TabControlEventArgs e)
        {
            switch (_user.CurrentView)
            {
                case CurrentView.Source:
                    ToolStripManager.RevertMerge(menuStrip1, sourceMenu) ;
                    break;
                case CurrentView.Xml:
                    ToolStripManager.RevertMerge(menuStrip1, treeMenu) ;
                    break;
                case CurrentView.Model:
                    break;
            }

            if (tabsMain.SelectedTab == tabSource) {
                _user.CurrentView = CurrentView.Source;
                _user.Modified = true;
                ToolStripManager.Merge(sourceMenu, menuStrip1);
            } else if (tabsMain.SelectedTab == tabXml) {
                _user.CurrentView = CurrentView.Xml;
                _user.Modified = true;
				// The override panel is refreshed for the current selection, since the designer
				// may have changed overrides meanwhile.
				if (treeXmlDoc.SelectedNode != null) treeXmlDoc_AfterSelect(treeXmlDoc, new TreeViewEventArgs(treeXmlDoc.SelectedNode, TreeViewAction.Unknown));
                // The tree menu's View item merges with MatchOnly, so its entries join
                // menuStrip1's existing View menu, matched by text.
                ToolStripManager.Merge(treeMenu, menuStrip1);
            } else if (tabsMain.SelectedTab == tabView)
            {
                _user.CurrentView = CurrentView.Model;
                _user.Modified = true;

            }
        }

        /// <summary>
        /// Selects the node under the pointer on any button, so the context menu acts on the
        /// clicked node; clicking empty space clears the selection.
        /// </summary>
        private void treeView1_MouseDown(object sender, MouseEventArgs e)
        {
            TreeNode hitNode = treeXmlDoc.GetNodeAt(e.Location);

            treeXmlDoc.SelectedNode = hitNode;
        }

        private void menuEditMakePathsRelative_Click(object sender, EventArgs e)
        {
            // Only turning the option on rewrites the document.
            _project.MakePathsRelative = !_project.MakePathsRelative;
            if (_project.MakePathsRelative) MakePathsRelative(_doc, true, false);
        }

        private void MakePathsRelative(XmlDocument doc, bool reload, bool applyAsSourceChange) {
            bool updated = false;
            
            XmlNamespaceManager nsManager = doc.CreateNamespaceManager();

            foreach(XmlElement node in doc.SelectNodes("//*[@ImageSource]", nsManager)) {
                XmlAttribute attribute = node.Attributes["ImageSource"];
                Uri uri;
                if (Uri.TryCreate(attribute.Value, UriKind.RelativeOrAbsolute, out uri)) {
                    if (uri.IsAbsoluteUri) {
                        // Forward slashes from the URI are turned into the platform separator
                        // before the relative path is computed.
                        string absoluteUri = uri.LocalPath.Replace(Path.AltDirectorySeparatorChar, Path.DirectorySeparatorChar);
                        attribute.Value = XamlEditor.IO.Path.GetRelativePath(absoluteUri, Path.GetDirectoryName(_project.InputFilename), false);
                        updated = true;
                    } else {
                        string originalString = uri.OriginalString.Replace(Path.AltDirectorySeparatorChar, Path.DirectorySeparatorChar);
                        if (originalString.StartsWith(Path.DirectorySeparatorChar.ToString())) {
                            attribute.Value = Path.GetFileName(originalString);
                            updated = true;
                        }
                    }
                }
            }

			if (updated) {
				if (applyAsSourceChange) {
					LoadDocument(null, doc);
				} else {
                    _sourceVersion++;
                    _docVersion++;
                    if (reload) ReloadTabs();
				}
			}
		}

        private void MainForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            // The designer's document is released when the window closes.
            designer3D.UnLoadDocument();
        }

        /// <summary>
        /// Adds a convex body with mass 1 to the selected ModelVisual3D's override. The override
        /// item is created before the edit, so it keeps its template even if the edit fails.
        /// </summary>
        private void menuDynamicsXmlAddBodyNode_Click(object sender, EventArgs e)
        {
            menuDynamicsXmlAddNewtonNamespace_Click(null, null);
            if (SelectedXmlNode == null || SelectedXmlNode.LocalName != MODEL_VISUAL_3D) {
                MessageBox.Show(string.Format("Can only add a Body to a \"{0}\" node.", MODEL_VISUAL_3D));
                return;
            }

			ProjectItem projectItem = GetSelectedProjectItem(true);
			XmlDocument doc = projectItem.CreateDocument(_doc);

            XmlNamespaceManager nsManager = _doc.CreateNamespaceManager("default");
            try
            {
                // set the body to convex
                XmlNode current = doc.SelectSingleNode("//default:current", nsManager);
                if (current != null)
                {
                    
                    XmlNode xmlNode = XmlSceneDocumentHelper.SetPropertyValue(current, World.BodyProperty, typeof(ConvexBody3D));
                    if (xmlNode != null) XmlSceneDocumentHelper.SetPropertyValue(xmlNode, Body.MassProperty, 1);
                }
            } catch (Exception exception)
            {
                MessageBox.Show(exception.Message);
                return;
            }
            UpdateProjectItem(projectItem, doc);
        }

        /// <summary>
        /// Adds the physics namespace under the prefix "newton" unless the project already contains
        /// it.
        /// </summary>
        private void menuDynamicsXmlAddNewtonNamespace_Click(object sender, EventArgs e)
        {
            Namespace newtonNamespace = new Namespace("newton", NEWTON_NAMESPACE_URI);
            if (!_project.NameSpaces.Contains(newtonNamespace)) _project.NameSpaces.Add(newtonNamespace);
        }

        /// <summary>
        /// The XML node behind the selected tree node, or null when nothing is selected.
        /// </summary>
        private XmlNode SelectedXmlNode {
            get {
                if (treeXmlDoc.SelectedNode != null) return (XmlNode) treeXmlDoc.SelectedNode.Tag;
                return null;
            }
        }

        /// <summary>
        /// Gives the body in the selected node's override a slider joint. When no body has been
        /// added, the lookup finds nothing, and the resulting exception is shown and the override
        /// left as it was.
        /// </summary>
        private void menuDynamicsXmlAddSliderJoint_Click(object sender, EventArgs e)
        {
            menuDynamicsXmlAddNewtonNamespace_Click(null, null);
            if (SelectedXmlNode == null || SelectedXmlNode.LocalName != MODEL_VISUAL_3D)
            {
                MessageBox.Show(string.Format("Can only add a Joint to a \"{0}\" node.", MODEL_VISUAL_3D));
                return;
            }

			ProjectItem projectItem = GetSelectedProjectItem(true);
			XmlDocument doc = projectItem.CreateDocument(_doc);

            XmlNamespaceManager nsManager = doc.CreateNamespaceManager("default");
            try
            {
                // The body property element's name comes from GetPropertyXamlName; its first child
                // is the body object that receives the joint.
                XmlNode current = doc.SelectSingleNode("//default:current//" + XmlSceneDocumentHelper.GetPropertyXamlName(nsManager, World.BodyProperty, "default"), nsManager);
                current = current.FirstChild;
                if (current != null)
                {
                    XmlSceneDocumentHelper.SetPropertyValue(current, Body.JointProperty, typeof(SliderJoint));
                }
            }
            catch (Exception exception)
            {
                MessageBox.Show(exception.Message);
                return;
            }
            UpdateProjectItem(projectItem, doc);
        }

        /// <summary>
        /// Same as the slider joint, but with a hinge joint.
        /// </summary>
        private void menuDynamicsXmlAddHindgeJoint_Click(object sender, EventArgs e)
        {
            menuDynamicsXmlAddNewtonNamespace_Click(null, null);
            if (SelectedXmlNode == null || SelectedXmlNode.LocalName != MODEL_VISUAL_3D)
            {
                MessageBox.Show(string.Format("Can only add a Joint to a \"{0}\" node.", MODEL_VISUAL_3D));
                return;
            }

			ProjectItem projectItem = GetSelectedProjectItem(true);
			XmlDocument doc = projectItem.CreateDocument(_doc);

            XmlNamespaceManager nsManager = doc.CreateNamespaceManager("default");
            try
            {
                XmlNode current = doc.SelectSingleNode("//default:current//" + XmlSceneDocumentHelper.GetPropertyXamlName(nsManager, World.BodyProperty, "default"), nsManager);
                current = current.FirstChild;

                if (current != null)
                {
                    XmlSceneDocumentHelper.SetPropertyValue(current, Body.JointProperty, typeof(HingeJoint));
                }
            }
            catch (Exception exception)
            {
                MessageBox.Show(exception.Message);
                return;
            }
            UpdateProjectItem(projectItem, doc);
		}

        /// <summary>
        /// Same as the slider joint, but with a ball-and-socket joint.
        /// </summary>
        private void menuDynamicsXmlAddBallSocketJoint_Click(object sender, EventArgs e)
        {
            menuDynamicsXmlAddNewtonNamespace_Click(null, null);
            if (SelectedXmlNode == null || SelectedXmlNode.LocalName != MODEL_VISUAL_3D)
            {
                MessageBox.Show(string.Format("Can only add a Joint to a \"{0}\" node.", MODEL_VISUAL_3D));
                return;
            }

			ProjectItem projectItem = GetSelectedProjectItem(true);
			XmlDocument doc = projectItem.CreateDocument(_doc);

            XmlNamespaceManager nsManager = doc.CreateNamespaceManager("default");
            try
            {
                XmlNode current = doc.SelectSingleNode("//default:current//" + XmlSceneDocumentHelper.GetPropertyXamlName(nsManager, World.BodyProperty, "default"), nsManager);
                current = current.FirstChild;

                if (current != null)
                {
                    XmlSceneDocumentHelper.SetPropertyValue(current, Body.JointProperty, typeof(BallSocketJoint));
                }

            }
            catch (Exception exception)
            {
                MessageBox.Show(exception.Message);
                return;
            }
            UpdateProjectItem(projectItem, doc);
        }

        /// <summary>
        /// Puts the document's root inside Grid &gt; Viewport3D, unless the root already is a Grid,
        /// so wrapping twice changes nothing.
        /// </summary>
        private void WrapInUserControl(bool reload)
        {
            UpdateDoc(reload);

            bool updated = false;
        
            // Captured before the old root is detached, so its default namespace and declarations
            // can be moved onto the new Grid root.
            XmlNamespaceManager nsManager = _doc.CreateNamespaceManager();
            // A root Grid is looked for through the "default" prefix, because XPath cannot match
            // the default namespace without one, so a wrapped document is not wrapped again.
            // Otherwise the old root is placed inside Grid > Viewport3D.
            XmlNode gridNode = _doc.SelectSingleNode("/default:Grid", _doc.CreateNamespaceManager("default"));
            if (gridNode == null)
            {
                updated = true;
                XmlNode newNode = _doc.CreateElement("Grid", nsManager.DefaultNamespace);
                XmlNode docElement = _doc.DocumentElement;
                _doc.RemoveAll();
                _doc.AppendChild(newNode);

                _doc.ImportNamespaces(nsManager);
                // The declarations are removed from the old root because they now live on the
                // Grid.
                XmlDocumentHelper.RemoveNamespaces(docElement);

                XmlNode viewPort = _doc.CreateElement("Viewport3D", nsManager.DefaultNamespace);
                viewPort.AppendChild(docElement);

                newNode.AppendChild(viewPort);
            }

            if (updated)
            {

                _sourceVersion++;
                _docVersion++;
                if (reload) ReloadTabs();
            }
        }

		/// <summary>
		/// Same toggle pattern: on wraps _doc now, and off reparses the unwrapped source.
		/// </summary>
		private void menuEditWrapInControl_Click(object sender, EventArgs e)
		{
            _project.WrapInControl = !_project.WrapInControl;
            if (_project.WrapInControl) WrapInUserControl(true);
            else
            {
                _sourceVersion++;
                ReloadTabs();
            }
		}

		/// <summary>
		/// Records every resize in the user settings, which are written with the project's other
		/// user settings.
		/// </summary>
		private void MainForm_Resize(object sender, EventArgs e)
		{
			if (_user != null) {
				_user.WindowSize = Size;
				_user.Modified = true;
			}
		}

        /// <summary>
        /// Sets the body of the selected ModelVisual3D's override to the value "null".
        /// </summary>
        private void menuDynamicsXmlAddNullBody_Click(object sender, EventArgs e)
        {
            menuDynamicsXmlAddNewtonNamespace_Click(null, null);
            if (SelectedXmlNode == null || SelectedXmlNode.LocalName != MODEL_VISUAL_3D)
            {
                MessageBox.Show(string.Format("Can only add a Body to a \"{0}\" node.", MODEL_VISUAL_3D));
                return;
            }

			ProjectItem projectItem = GetSelectedProjectItem(true);
			XmlDocument doc = projectItem.CreateDocument(_doc);

            XmlNamespaceManager nsManager = _doc.CreateNamespaceManager("default");
            try
            {
                XmlNode current = doc.SelectSingleNode("//default:current", nsManager);
                if (current != null)
                {
                    XmlSceneDocumentHelper.SetPropertyValue(current, World.BodyProperty, "null", true);
                }
            }
            catch (Exception exception)
            {
                MessageBox.Show(exception.Message);
                return;
            }
            UpdateProjectItem(projectItem, doc);
        }

        /// <summary>
        /// Gives the body in the override a user joint, which AddUserConstraint then fills with
        /// constraints.
        /// </summary>
        private void menuDynamicsXmlUserJoint_AddUserJoint_Click(object sender, EventArgs e)
        {
            menuDynamicsXmlAddNewtonNamespace_Click(null, null);
            if (SelectedXmlNode == null || SelectedXmlNode.LocalName != MODEL_VISUAL_3D)
            {
                MessageBox.Show(string.Format("Can only add a Joint to a \"{0}\" node.", MODEL_VISUAL_3D));
                return;
            }

			ProjectItem projectItem = GetSelectedProjectItem(true);
			XmlDocument doc = projectItem.CreateDocument(_doc);

            XmlNamespaceManager nsManager = doc.CreateNamespaceManager("default");
            try
            {
                XmlNode current = doc.SelectSingleNode("//default:current//" + XmlSceneDocumentHelper.GetPropertyXamlName(nsManager, World.BodyProperty, "default"), nsManager);
                current = current.FirstChild;
                if (current != null)
                {
                    XmlSceneDocumentHelper.SetPropertyValue(current, Body.JointProperty, typeof(UserJoint));
                }
            }
            catch (Exception exception)
            {
                MessageBox.Show(exception.Message);
                return;
            }
            UpdateProjectItem(projectItem, doc);
        }

        /// <summary>
        /// Adds a constraint of the given type to the user joint in the selected node's override.
        /// Without a joint, a user joint is added and the call is retried once; retrying stops any
        /// further recursion.
        /// </summary>
        private void AddUserConstraint(Type constraintType, bool retrying)
        {
            if (SelectedXmlNode == null || SelectedXmlNode.LocalName != MODEL_VISUAL_3D)
            {
                MessageBox.Show(string.Format("Can only add a Joint to a \"{0}\" node.", MODEL_VISUAL_3D));
                return;
            }


			ProjectItem projectItem = GetSelectedProjectItem(true);
			XmlDocument doc = projectItem.CreateDocument(_doc);

            XmlNamespaceManager nsManager = doc.CreateNamespaceManager("default");
            try
            {
                XmlNode current = doc.SelectSingleNode("//default:current//" + XmlSceneDocumentHelper.GetPropertyXamlName(nsManager, Body.JointProperty, "default"), nsManager);
                if (current != null)
                {
                    current = current.FirstChild;
                    // The constraint goes on the joint object, the first child of the joint
                    // property element.
                    XmlSceneDocumentHelper.SetPropertyDefaultValue(current, typeof(UserJoint), constraintType);
                } else
                {
                    if (!retrying) {
                        menuDynamicsXmlUserJoint_AddUserJoint_Click(null, null);
                        // The outer call returns without saving its copy of the document, which
                        // was made before the joint existed; the retry saves a fresh one.
                        AddUserConstraint(constraintType, true);
                        return;
                    }
                }
            }
            catch (Exception exception)
            {
                MessageBox.Show(exception.Message);
                return;
            }
            UpdateProjectItem(projectItem, doc);
        }

        /// <summary>
        /// Stores an edited override document in its project item. The edit handler is called first
        /// for its effects: the item exists and the project is marked modified. The item's XML is
        /// then replaced with the document's text and the panel is redisplayed.
        /// </summary>
        private void UpdateProjectItem(ProjectItem projectItem, XmlDocument doc)
        {
            edEnhance_TextContentChanged(null, null);
            projectItem.XmlText = doc.DocumentElement.GetNodeAsText(false, true);
            treeXmlDoc_AfterSelect(null, new TreeViewEventArgs(treeXmlDoc.SelectedNode));
        }

        /// <summary>
        /// One handler serves three menu items; the fixed constraint adds both a fixed linear and a
        /// fixed angular constraint.
        /// </summary>
        private void menuDynamicsXmlUserJoint_AddUserConstraint_Click(object sender, EventArgs e)
        {
            if (sender == menuDynamicsXmlUserJoint_AddFixedLinearConstraint) AddUserConstraint(typeof(FixedLinearConstraint), false);
            else if (sender == menuDynamicsXmlUserJoint_AddFixedAngularConstraint) AddUserConstraint(typeof(FixedAngularConstraint), false);
            else if (sender == menuDynamicsXmlUserJoint_AddFixedConstraint) {
                AddUserConstraint(typeof(FixedLinearConstraint), false);
                AddUserConstraint(typeof(FixedAngularConstraint), false);
            }
        }

	    /// <summary>
	    /// Selects, and reveals by expanding its ancestors, the tree node whose path matches the
	    /// item. Selecting the node refreshes the override panel through AfterSelect.
	    /// </summary>
	    public void SetSelectedProjectItem(ProjectItem projectItem)
	    {
            TreeNode node = FindProjectItemNode(projectItem, treeXmlDoc.Nodes);
            if (node != null)
            {
                if (node.Parent != null) ExpandNode(node.Parent);
	            treeXmlDoc.SelectedNode = node;
	        }
	    }

	    /// <summary>
	    /// Depth-first search that returns the first node whose path equals the item's path, or
	    /// null.
	    /// </summary>
	    private TreeNode FindProjectItemNode(ProjectItem projectItem, TreeNodeCollection nodes)
	    {
	        foreach (TreeNode treeNode in nodes)
	        {
                XmlNode node = (XmlNode)treeNode.Tag;
                string path = ProjectItems.GetNodePath(node);
                if (path != null) {
                    if (path == projectItem.Path) return treeNode;
                }
                                
                TreeNode childNode = FindProjectItemNode(projectItem, treeNode.Nodes);
	            if (childNode != null) return childNode;
	        }

            return null;
	    }

        /// <summary>
        /// The tree is brought up to date before searching, so the picked item is matched against
        /// nodes of the current document.
        /// </summary>
        private void designer3D_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.ProjectItem != null)
            {
                ReloadTreeXmlView();
                SetSelectedProjectItem(e.ProjectItem);
            }
        }

        /// <summary>
        /// Adds a linear row constraint to the user joint, creating the joint first if needed.
        /// </summary>
        private void menuDynamicsXmlUserJoint_AddLinearConstraint_Click(object sender, EventArgs e)
        {
            AddUserConstraint(typeof(LinearRowConstraint), false);
        }

        /// <summary>
        /// Adds an angular row constraint to the user joint, creating the joint first if needed.
        /// </summary>
        private void menuDynamicsXmlUserJoint_AddAngularConstraint_Click(object sender, EventArgs e)
        {
            AddUserConstraint(typeof(AngularRowConstraint), false);
        }

        /// <summary>
        /// Rebuilds the recent-files submenu. The first nine entries get keyboard accelerators, so
        /// the third reads "&amp;3 C:\m\robot.xaml-project". Each entry's Tag holds its path, which
        /// the click handler opens.
        /// </summary>
        private void UpdateResentFilesMenu()
        {
            menuFileResentFiles.DropDownItems.Clear();

            if (_resentFiles != null)
            {
                int i = 1;
                foreach(string filename in _resentFiles)
                {
                    ToolStripMenuItem item = new ToolStripMenuItem
                    {
                        Text = (i <= 9 ? "&" + i : "") + " " + filename,
                        Tag = filename
                    };
                    item.Click += delegate(object _sender, EventArgs _e) { LoadDocument((string) ((ToolStripMenuItem) _sender).Tag); };
                    menuFileResentFiles.DropDownItems.Add(item);
                    i++;
                }
            }

            // The submenu is disabled when the list is empty.
            menuFileResentFiles.Enabled = menuFileResentFiles.DropDownItems.Count > 0;
        }

	    /// <summary>
	    /// Moves filename to the top of the recent list, removing an earlier entry for it, then
	    /// saves the list and the last opened file.
	    /// </summary>
	    private void SetLastOpenedFile(string filename)
	    {
            if (_resentFiles == null) _resentFiles = new StringCollection();
	        int index = _resentFiles.IndexOf(filename);
	        if (index >= 0) _resentFiles.RemoveAt(index);
            _resentFiles.Insert(0, filename);

            Properties.Settings.Default.ResentFiles = _resentFiles;
	        Properties.Settings.Default.LastOpenFile = filename;
	        Properties.Settings.Default.Save();
            UpdateResentFilesMenu();
	    }

		/// <summary>
		/// Adds the project's rotation either to the camera, when the root has a perspective or
		/// orthographic camera in its Viewport3D.Camera property, or else to every ModelVisual3D
		/// that shares a parent with the first ModelVisual3D found in the document.
		/// </summary>
		private void RotateVisual(bool reload)
		{
			UpdateDoc(reload);

		    XmlNamespaceManager nsManager = _doc.CreateNamespaceManager("default");

		    // The relative path looks only at the root's own children, so it finds a camera only
		    // when the root is the viewport.
		    XmlNode cameraProperty = _doc.DocumentElement.SelectSingleNode("default:Viewport3D.Camera", nsManager);
			if (cameraProperty != null) {
                XmlNode camera = cameraProperty.SelectSingleNode("default:PerspectiveCamera", nsManager);
                if (camera != null) {
                    XmlNode transform = camera.SelectSingleNode("default:PerspectiveCamera.Transform", nsManager);
                    if (transform == null) {
                        transform = _doc.CreateElement("PerspectiveCamera.Transform", camera.NamespaceURI);
                        camera.AppendChild(transform);
                    }
                    ApplyRotationTransform(transform);
                    // Returns once the camera is rotated, without touching the visuals.
                    return;
                }

                camera = cameraProperty.SelectSingleNode("default:OrthographicCamera", nsManager);
			    if (camera != null) {
                    XmlNode transform = camera.SelectSingleNode("default:OrthographicCamera.Transform", nsManager);
                    if (transform == null) {
                        transform = _doc.CreateElement("OrthographicCamera.Transform", camera.NamespaceURI);
                        camera.AppendChild(transform);
                    }
                    ApplyRotationTransform(transform);
                    return;
                }
			}

            XmlNode modelVisual3D = _doc.DocumentElement.SelectSingleNode("//default:" + MODEL_VISUAL_3D, nsManager);
            if (modelVisual3D != null)
			{
				// Moving to the parent makes every sibling ModelVisual3D at that level rotate, for
				// example both visuals directly inside a Viewport3D.
				modelVisual3D = modelVisual3D.ParentNode;
			    string modelVisual3DXamlName = MODEL_VISUAL_3D;
			    string propName = MODEL_VISUAL_3D + ".Transform";
                foreach(XmlElement node in modelVisual3D.SelectNodes("default:" + modelVisual3DXamlName, nsManager)) {
                    XmlNode transform = node.SelectSingleNode("default:" + propName, nsManager);
					if (transform == null) {
						transform = _doc.CreateElement(propName, node.NamespaceURI);
						node.AppendChild(transform);
					}
					ApplyRotationTransform(transform);
				}
			}

            _sourceVersion++;
            _docVersion++;
            if (reload) ReloadTabs();

        }

        /// <summary>
        /// Appends a RotateTransform3D with the project's axis and angle to transformNode. An empty
        /// property receives it directly; an existing Transform3DGroup receives it at its end; any
        /// other single transform, such as a TranslateTransform3D, is first wrapped in a new group
        /// with the rotation following it.
        /// </summary>
        private void ApplyRotationTransform(XmlNode transformNode) {
			// An existing transform is moved into a Transform3DGroup, so the rotation is added
			// after it rather than replacing it. The new elements take the namespace of the
			// transform property, so they are not written with xmlns="".
			if (transformNode.ChildNodes.Count > 0) {
                string transform3DGroupXamlName = "Transform3DGroup";
				if (transformNode.ChildNodes[0].Name == transform3DGroupXamlName) {
					transformNode = transformNode.ChildNodes[0];
				} else {
					XmlNode group = _doc.CreateElement(transform3DGroupXamlName, transformNode.NamespaceURI);
					// Only the first child is moved into the group, since a property element holds
					// one value.
					XmlDocumentHelper.InsertAsParent(group, transformNode.ChildNodes[0]);
					transformNode = group;
				}
			}

            string rotateTransform3DXamlName = "RotateTransform3D";
            XmlElement rotateTransformNode = _doc.CreateElement(rotateTransform3DXamlName, transformNode.NamespaceURI);
            string rotationXamlName = rotateTransform3DXamlName + ".Rotation";
			XmlElement rotateNode = _doc.CreateElement(rotationXamlName, transformNode.NamespaceURI);
			rotateTransformNode.AppendChild(rotateNode);
            string axisAngleRotation3DXamlName = "AxisAngleRotation3D";
            XmlElement axisAngleRotation3DNode = _doc.CreateElement(axisAngleRotation3DXamlName, transformNode.NamespaceURI);
			rotateNode.AppendChild(axisAngleRotation3DNode);
            // The axis and angle come from the project's RotateModel, written in the invariant
            // culture that XAML reads.
            axisAngleRotation3DNode.AddAttribute("Axis").Value = _project.RotateModel.Axis.ToString(CultureInfo.InvariantCulture);
			axisAngleRotation3DNode.AddAttribute("Angle").Value = _project.RotateModel.Angle.ToString(CultureInfo.InvariantCulture);

			transformNode.AppendChild(rotateTransformNode);
		}

        /// <summary>
        /// Saves the merged output, with overrides applied and x:Class set, under a name the user
        /// picks, starting from the project's output name. The chosen path is then stored as the
        /// output name.
        /// </summary>
        private void menuFileExport_Click(object sender, EventArgs e)
        {
            using (SaveFileDialog saveFileDialog = new SaveFileDialog()) {
                saveFileDialog.FileName = _project.OutputName;
                saveFileDialog.DefaultExt = XAML_EXT;
                saveFileDialog.Filter = XAML_FILTER + "|" + ALL_FILES_FILTER;
                if (saveFileDialog.ShowDialog() != DialogResult.OK) return; else {
                    UpdateDoc(true);
                    XmlMergeDocument doc = ConvertXml(_doc, true);
                    // Writing the model over the source file is refused with an exception.
                    if (saveFileDialog.FileName == _project.InputFilename) throw new InvalidOperationException("The model filename can't be the same as the source filename.");
                    doc.Document.Save(saveFileDialog.FileName);
                    _project.OutputName = saveFileDialog.FileName;
                    // The grid is refreshed so the new output name shows.
                    _project.Modified = true;
                    propProperties.Refresh();
                }
            }
        }

        private void menuHelpAbout_Click(object sender, EventArgs e)
        {
            using (AboutBox about = new AboutBox())
                about.ShowDialog();
        }

        /// <summary>
        /// Shows the About box once for each new program version and remembers the version it was
        /// shown for.
        /// </summary>
        private void MainForm_Shown(object sender, EventArgs e)
        {
            if (AboutBox.AssemblyVersion != Properties.Settings.Default.LastShownAboutBoxVersion)
            {
                menuHelpAbout_Click(this, EventArgs.Empty);

                Properties.Settings.Default.LastShownAboutBoxVersion = AboutBox.AssemblyVersion;
                Properties.Settings.Default.Save();
            }
        }

        /// <summary>
        /// Deletes the override of the selected node and redisplays the panel; a null event
        /// argument makes AfterSelect use the current selection.
        /// </summary>
        private void btnClearEnhance_Click(object sender, EventArgs e)
        {
            if (treeXmlDoc.SelectedNode != null && treeXmlDoc.SelectedNode.Tag != null) {
                ProjectItem itemToRemove = _project.ProjectItems.Find((XmlNode) treeXmlDoc.SelectedNode.Tag);
                if (itemToRemove != null)
                {
                    _project.ProjectItems.Remove(itemToRemove);
                    _project.Modified = true;

                    treeXmlDoc_AfterSelect(null, null);
                }
            }
        }
	}
}
