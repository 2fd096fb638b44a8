using System.Windows.Forms;

namespace XamlEditor
{
    /// <summary>
    /// Shows the program's name and version. MainForm compares AssemblyVersion with the version it
    /// last showed, so the box comes up once after each new version.
    /// </summary>
    public class AboutBox : Form
    {
        private Label lblProduct;
        private Button btnOk;

        public AboutBox()
        {
            InitializeComponent();

            // ProductName is read from the assembly attributes of the running application.
            this.Text = "About " + Application.ProductName;
            this.lblProduct.Text = Application.ProductName + " " + AssemblyVersion;
        }

        public static string AssemblyVersion
        {
            get { return typeof(AboutBox).Assembly.GetName().Version.ToString(); }
        }

        private void InitializeComponent()
        {
            this.lblProduct = new System.Windows.Forms.Label();
            this.btnOk = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lblProduct
            // 
            this.lblProduct.AutoSize = true;
            this.lblProduct.Location = new System.Drawing.Point(12, 15);
            this.lblProduct.Name = "lblProduct";
            // 
            // btnOk
            // 
            this.btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOk.Location = new System.Drawing.Point(177, 45);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new System.Drawing.Size(75, 23);
            this.btnOk.Text = "OK";
            // 
            // AboutBox
            // 
            this.AcceptButton = this.btnOk;
            this.CancelButton = this.btnOk;
            this.ClientSize = new System.Drawing.Size(264, 80);
            this.Controls.Add(this.lblProduct);
            this.Controls.Add(this.btnOk);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AboutBox";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
