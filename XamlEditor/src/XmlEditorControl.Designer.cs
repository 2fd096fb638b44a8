namespace XamlEditor
{
    partial class XmlEditorControl
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(XmlEditorControl));
            this.tableLayoutRoot = new System.Windows.Forms.TableLayoutPanel();
            this.edText = new ICSharpCode.TextEditor.TextEditorControl();
            this.tableBottomInfo = new System.Windows.Forms.TableLayoutPanel();
            this.picError = new System.Windows.Forms.PictureBox();
            this.lblNodes = new System.Windows.Forms.Label();
            this.timerDocumentChangeTimer = new System.Windows.Forms.Timer(this.components);
            this.timerCaretChangeTimer = new System.Windows.Forms.Timer(this.components);
            this.tableLayoutRoot.SuspendLayout();
            this.tableBottomInfo.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picError)).BeginInit();
            this.SuspendLayout();
            // 
            // tableLayoutRoot
            // 
            this.tableLayoutRoot.ColumnCount = 1;
            this.tableLayoutRoot.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutRoot.Controls.Add(this.edText, 0, 0);
            this.tableLayoutRoot.Controls.Add(this.tableBottomInfo, 0, 1);
            this.tableLayoutRoot.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutRoot.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutRoot.Margin = new System.Windows.Forms.Padding(0);
            this.tableLayoutRoot.Name = "tableLayoutRoot";
            this.tableLayoutRoot.RowCount = 2;
            this.tableLayoutRoot.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutRoot.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutRoot.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutRoot.Size = new System.Drawing.Size(150, 150);
            this.tableLayoutRoot.TabIndex = 8;
            // 
            // edText
            // 
            this.edText.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.edText.Dock = System.Windows.Forms.DockStyle.Fill;
            this.edText.IsIconBarVisible = false;
            this.edText.Location = new System.Drawing.Point(3, 3);
            this.edText.Name = "edText";
            this.edText.ShowEOLMarkers = true;
            this.edText.ShowInvalidLines = false;
            this.edText.ShowSpaces = true;
            this.edText.ShowTabs = true;
            this.edText.ShowVRuler = true;
            this.edText.Size = new System.Drawing.Size(144, 124);
            this.edText.TabIndex = 6;
            // 
            // tableBottomInfo
            // 
            this.tableBottomInfo.ColumnCount = 2;
            this.tableBottomInfo.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableBottomInfo.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableBottomInfo.Controls.Add(this.picError, 0, 0);
            this.tableBottomInfo.Controls.Add(this.lblNodes, 1, 0);
            this.tableBottomInfo.Location = new System.Drawing.Point(1, 131);
            this.tableBottomInfo.Margin = new System.Windows.Forms.Padding(1);
            this.tableBottomInfo.Name = "tableBottomInfo";
            this.tableBottomInfo.RowCount = 1;
            this.tableBottomInfo.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableBottomInfo.Size = new System.Drawing.Size(148, 18);
            this.tableBottomInfo.TabIndex = 8;
            // 
            // picError
            // 
            this.picError.Image = ((System.Drawing.Image)(resources.GetObject("picError.Image")));
            this.picError.Location = new System.Drawing.Point(0, 2);
            this.picError.Margin = new System.Windows.Forms.Padding(0, 2, 0, 0);
            this.picError.Name = "picError";
            this.picError.Size = new System.Drawing.Size(14, 14);
            this.picError.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.picError.TabIndex = 0;
            this.picError.TabStop = false;
            this.picError.Visible = false;
            // 
            // lblNodes
            // 
            this.lblNodes.AutoSize = true;
            this.lblNodes.Location = new System.Drawing.Point(14, 3);
            this.lblNodes.Margin = new System.Windows.Forms.Padding(0, 3, 0, 0);
            this.lblNodes.Name = "lblNodes";
            this.lblNodes.Size = new System.Drawing.Size(16, 13);
            this.lblNodes.TabIndex = 7;
            this.lblNodes.Text = "...";
            // 
            // timerDocumentChangeTimer
            // 
            this.timerDocumentChangeTimer.Tick += new System.EventHandler(this.timerDocumentChangeTimer_Tick);
            // 
            // timerCaretChangeTimer
            // 
            this.timerCaretChangeTimer.Tick += new System.EventHandler(this.timerCaretChangeTimer_Tick);
            // 
            // XmlEditorControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tableLayoutRoot);
            this.Margin = new System.Windows.Forms.Padding(0);
            this.Name = "XmlEditorControl";
            this.Load += new System.EventHandler(this.XmlEditorControl_Load);
            this.tableLayoutRoot.ResumeLayout(false);
            this.tableBottomInfo.ResumeLayout(false);
            this.tableBottomInfo.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picError)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.TableLayoutPanel tableLayoutRoot;
        private ICSharpCode.TextEditor.TextEditorControl edText;
        private System.Windows.Forms.Label lblNodes;
        private System.Windows.Forms.Timer timerDocumentChangeTimer;
        private System.Windows.Forms.Timer timerCaretChangeTimer;
        private System.Windows.Forms.TableLayoutPanel tableBottomInfo;
        private System.Windows.Forms.PictureBox picError;
    }
}
