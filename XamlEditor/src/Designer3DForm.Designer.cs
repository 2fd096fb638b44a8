namespace XamlEditor
{
    partial class Designer3DForm
    {
        /// <summary> 
        /// 必需的设计器变量。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// 清理所有正在使用的资源。
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region 组件设计器生成的代码

        /// <summary> 
        /// 设计器支持所需的方法 - 不要修改
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.menuStrip = new System.Windows.Forms.MenuStrip();
            this.menuView = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem4 = new System.Windows.Forms.ToolStripSeparator();
            this.menuViewDissableSceneLights = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripSeparator();
            this.menuViewShowGizmos = new System.Windows.Forms.ToolStripMenuItem();
            this.menuViewShowBodies = new System.Windows.Forms.ToolStripMenuItem();
            this.menuViewShowJoints = new System.Windows.Forms.ToolStripMenuItem();
            this.menuViewShowNames = new System.Windows.Forms.ToolStripMenuItem();
            this.menuViewShowLocators = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem3 = new System.Windows.Forms.ToolStripSeparator();
            this.menuViewResetCamera = new System.Windows.Forms.ToolStripMenuItem();
            this.menuModel = new System.Windows.Forms.ToolStripMenuItem();
            this.menuDynamicsStartStopSimulation = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem2 = new System.Windows.Forms.ToolStripSeparator();
            this.menuDynamicsTerrain = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem5 = new System.Windows.Forms.ToolStripSeparator();
            this.menuDynamicsInputDevice = new System.Windows.Forms.ToolStripMenuItem();
            this.menuTest = new System.Windows.Forms.ToolStripMenuItem();
            this.menuTestTest1 = new System.Windows.Forms.ToolStripMenuItem();
            this.menuViewShowCollisionGeometry = new System.Windows.Forms.ToolStripMenuItem();
            this.menuStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // menuStrip
            // 
            this.menuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuView,
            this.menuModel,
            this.menuTest});
            this.menuStrip.Location = new System.Drawing.Point(0, 0);
            this.menuStrip.Name = "menuStrip";
            this.menuStrip.Size = new System.Drawing.Size(150, 24);
            this.menuStrip.TabIndex = 0;
            this.menuStrip.Text = "menuStrip1";
            // 
            // menuView
            // 
            this.menuView.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuItem4,
            this.menuViewDissableSceneLights,
            this.toolStripMenuItem1,
            this.menuViewShowGizmos,
            this.menuViewShowBodies,
            this.menuViewShowCollisionGeometry,
            this.menuViewShowJoints,
            this.menuViewShowNames,
            this.menuViewShowLocators,
            this.toolStripMenuItem3,
            this.menuViewResetCamera});
            this.menuView.MergeAction = System.Windows.Forms.MergeAction.MatchOnly;
            this.menuView.Name = "menuView";
            this.menuView.Size = new System.Drawing.Size(41, 20);
            this.menuView.Text = "&View";
            // 
            // toolStripMenuItem4
            // 
            this.toolStripMenuItem4.Name = "toolStripMenuItem4";
            this.toolStripMenuItem4.Size = new System.Drawing.Size(199, 6);
            // 
            // menuViewDissableSceneLights
            // 
            this.menuViewDissableSceneLights.Name = "menuViewDissableSceneLights";
            this.menuViewDissableSceneLights.Size = new System.Drawing.Size(202, 22);
            this.menuViewDissableSceneLights.Text = "Disable Scene Lights";
            this.menuViewDissableSceneLights.Click += new System.EventHandler(this.menuViewDissableSceneLights_Click);
            // 
            // toolStripMenuItem1
            // 
            this.toolStripMenuItem1.Name = "toolStripMenuItem1";
            this.toolStripMenuItem1.Size = new System.Drawing.Size(199, 6);
            // 
            // menuViewShowGizmos
            // 
            this.menuViewShowGizmos.Name = "menuViewShowGizmos";
            this.menuViewShowGizmos.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.G)));
            this.menuViewShowGizmos.Size = new System.Drawing.Size(202, 22);
            this.menuViewShowGizmos.Text = "Show Gizmos";
            this.menuViewShowGizmos.Click += new System.EventHandler(this.menuViewShowGizmos_Click);
            // 
            // menuViewShowBodies
            // 
            this.menuViewShowBodies.Name = "menuViewShowBodies";
            this.menuViewShowBodies.Size = new System.Drawing.Size(202, 22);
            this.menuViewShowBodies.Text = "Show Bodies";
            this.menuViewShowBodies.Click += new System.EventHandler(this.menuViewShowBodies_Click);
            // 
            // menuViewShowJoints
            // 
            this.menuViewShowJoints.Name = "menuViewShowJoints";
            this.menuViewShowJoints.Size = new System.Drawing.Size(202, 22);
            this.menuViewShowJoints.Text = "Show Joints";
            this.menuViewShowJoints.Click += new System.EventHandler(this.menuViewShowJoints_Click);
            // 
            // menuViewShowNames
            // 
            this.menuViewShowNames.Name = "menuViewShowNames";
            this.menuViewShowNames.Size = new System.Drawing.Size(202, 22);
            this.menuViewShowNames.Text = "Show NamedNodes";
            this.menuViewShowNames.Click += new System.EventHandler(this.menuViewShowNames_Click);
            // 
            // menuViewShowLocators
            // 
            this.menuViewShowLocators.Name = "menuViewShowLocators";
            this.menuViewShowLocators.Size = new System.Drawing.Size(202, 22);
            this.menuViewShowLocators.Text = "Show Locators";
            this.menuViewShowLocators.Click += new System.EventHandler(this.menuViewShowLocators_Click);
            // 
            // toolStripMenuItem3
            // 
            this.toolStripMenuItem3.Name = "toolStripMenuItem3";
            this.toolStripMenuItem3.Size = new System.Drawing.Size(199, 6);
            // 
            // menuViewResetCamera
            // 
            this.menuViewResetCamera.Name = "menuViewResetCamera";
            this.menuViewResetCamera.Size = new System.Drawing.Size(202, 22);
            this.menuViewResetCamera.Text = "Reset Camera";
            this.menuViewResetCamera.Click += new System.EventHandler(this.menuViewResetCamera_Click);
            // 
            // menuModel
            // 
            this.menuModel.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuDynamicsStartStopSimulation,
            this.toolStripMenuItem2,
            this.menuDynamicsTerrain,
            this.toolStripMenuItem5,
            this.menuDynamicsInputDevice});
            this.menuModel.MergeAction = System.Windows.Forms.MergeAction.MatchOnly;
            this.menuModel.Name = "menuModel";
            this.menuModel.Size = new System.Drawing.Size(64, 20);
            this.menuModel.Text = "&Dynamics";
            // 
            // menuDynamicsStartStopSimulation
            // 
            this.menuDynamicsStartStopSimulation.Name = "menuDynamicsStartStopSimulation";
            this.menuDynamicsStartStopSimulation.ShortcutKeys = System.Windows.Forms.Keys.F6;
            this.menuDynamicsStartStopSimulation.Size = new System.Drawing.Size(205, 22);
            this.menuDynamicsStartStopSimulation.Text = "Start/Stop Simulation";
            this.menuDynamicsStartStopSimulation.Click += new System.EventHandler(this.menuDynamicsStartStopSimulation_Click);
            // 
            // toolStripMenuItem2
            // 
            this.toolStripMenuItem2.Name = "toolStripMenuItem2";
            this.toolStripMenuItem2.Size = new System.Drawing.Size(202, 6);
            // 
            // menuDynamicsTerrain
            // 
            this.menuDynamicsTerrain.Name = "menuDynamicsTerrain";
            this.menuDynamicsTerrain.Size = new System.Drawing.Size(205, 22);
            this.menuDynamicsTerrain.Text = "Terrain";
            this.menuDynamicsTerrain.Click += new System.EventHandler(this.menuDynamicsTerrain_Click);
            // 
            // toolStripMenuItem5
            // 
            this.toolStripMenuItem5.Name = "toolStripMenuItem5";
            this.toolStripMenuItem5.Size = new System.Drawing.Size(202, 6);
            // 
            // menuDynamicsInputDevice
            // 
            this.menuDynamicsInputDevice.Name = "menuDynamicsInputDevice";
            this.menuDynamicsInputDevice.ShortcutKeys = System.Windows.Forms.Keys.F7;
            this.menuDynamicsInputDevice.Size = new System.Drawing.Size(205, 22);
            this.menuDynamicsInputDevice.Text = "Input Device";
            this.menuDynamicsInputDevice.Click += new System.EventHandler(this.menuDynamicsInputDevice_Click);
            // 
            // menuTest
            // 
            this.menuTest.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuTestTest1});
            this.menuTest.Name = "menuTest";
            this.menuTest.Size = new System.Drawing.Size(40, 20);
            this.menuTest.Text = "Test";
            this.menuTest.Visible = false;
            // 
            // menuTestTest1
            // 
            this.menuTestTest1.Name = "menuTestTest1";
            this.menuTestTest1.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.T)));
            this.menuTestTest1.Size = new System.Drawing.Size(153, 22);
            this.menuTestTest1.Text = "Test 1";
            this.menuTestTest1.Click += new System.EventHandler(this.testToolStripMenuItem1_Click);
            // 
            // menuViewShowCollisionGeometry
            // 
            this.menuViewShowCollisionGeometry.Name = "menuViewShowCollisionGeometry";
            this.menuViewShowCollisionGeometry.Size = new System.Drawing.Size(202, 22);
            this.menuViewShowCollisionGeometry.Text = "Show Collision Geometry";
            this.menuViewShowCollisionGeometry.Click += new System.EventHandler(this.menuViewShowCollisionGeometry_Click);
            // 
            // Designer3DForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.menuStrip);
            this.Name = "Designer3DForm";
            this.menuStrip.ResumeLayout(false);
            this.menuStrip.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.MenuStrip menuStrip;
        private System.Windows.Forms.ToolStripMenuItem menuModel;
        private System.Windows.Forms.ToolStripMenuItem menuDynamicsStartStopSimulation;
        private System.Windows.Forms.ToolStripMenuItem menuView;
        private System.Windows.Forms.ToolStripMenuItem menuViewShowGizmos;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem menuViewResetCamera;
        private System.Windows.Forms.ToolStripMenuItem menuTest;
        private System.Windows.Forms.ToolStripMenuItem menuTestTest1;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem2;
        private System.Windows.Forms.ToolStripMenuItem menuDynamicsTerrain;
        private System.Windows.Forms.ToolStripMenuItem menuViewShowNames;
        private System.Windows.Forms.ToolStripMenuItem menuViewShowLocators;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem3;
        private System.Windows.Forms.ToolStripMenuItem menuViewDissableSceneLights;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem4;
        private System.Windows.Forms.ToolStripMenuItem menuViewShowBodies;
        private System.Windows.Forms.ToolStripMenuItem menuViewShowJoints;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem5;
        private System.Windows.Forms.ToolStripMenuItem menuDynamicsInputDevice;
        private System.Windows.Forms.ToolStripMenuItem menuViewShowCollisionGeometry;
    }
}
