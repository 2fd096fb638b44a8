/*
 * Hosts an XML text editor with highlighting and folding, and a bottom bar that shows either the
 * element path at the caret or the latest parse error. Edits and caret moves only switch timers
 * on. The document timer's tick reparses the text into _dom, refreshes folding and then runs the
 * caret update at once. The caret timer's tick only recomputes the path. Parsing and path building
 * therefore happen on timer ticks, never inside the edit or caret event itself.
 */
using System;
using System.Windows.Forms;
using System.Xml;
using ICSharpCode.TextEditor.Document;
using System.ComponentModel;
using ICSharpCode.TextEditor;
using ICSharpCode.XmlEditor;

namespace XamlEditor
{
    public partial class XmlEditorControl : UserControl
    {
        /// <summary>
        /// Parsed form of the editor text, rebuilt on each document-timer tick and queried by
        /// UpdateDom for the element at the caret.
        /// </summary>
        readonly XmlDomLoader _dom = new XmlDomLoader();
        bool _processDom = true;

        public XmlEditorControl()
        {
            InitializeComponent();
        }

        private void XmlEditorControl_Load(object sender, EventArgs e)
        {
            tableBottomInfo.Visible = _processDom;

            edText.Document.HighlightingStrategy = HighlightingManager.Manager.FindHighlighter("XML");
            edText.Document.FoldingManager.FoldingStrategy = new XmlFoldingStrategy();

            edText.Document.DocumentChanged += edText_Document_TextChanged;
            edText.ActiveTextAreaControl.Caret.PositionChanged += edText_Caret_PositionChanged;
        }

        private void edText_Document_TextChanged(object sender, DocumentEventArgs e)
        {
            // Disabling the caret timer leaves the document tick as the single pending update,
            // because that tick runs the caret update itself.
            timerDocumentChangeTimer.Enabled = true;
            timerCaretChangeTimer.Enabled = false;
            if (TextContentChanged != null)
                TextContentChanged(this, EventArgs.Empty);
        }

        private void timerDocumentChangeTimer_Tick(object sender, EventArgs e)
        {
            timerDocumentChangeTimer.Enabled = false;
            try
            {
                _dom.LoadFromText(edText.Document.TextContent);
                picError.Visible = false;
            }
            catch (XmlException ex)
            {
                // The label keeps this message because the caret update that follows returns early
                // while _dom reports an error.
                lblNodes.Text = ex.Message;
                picError.Visible = true;
            }

            UpdateFolding();
            timerCaretChangeTimer_Tick(null, null);
        }

        private void edText_Caret_PositionChanged(object sender, EventArgs e)
        {
            // While a reparse is pending the caret timer is not started, since the document tick
            // refreshes the path anyway.
            if (!timerDocumentChangeTimer.Enabled)
                timerCaretChangeTimer.Enabled = true;
        }

        private void timerCaretChangeTimer_Tick(object sender, EventArgs e)
        {
            timerCaretChangeTimer.Enabled = false;
            UpdateDom();
        }

        protected void UpdateDom()
        {
            if (!ProcessDom)
                return;

            if (_dom.HasError) return;

            XmlNode node = _dom.GetNode(edText.ActiveTextAreaControl.Caret.Position, typeof(XmlElement));
            if (node != null)
            {
                string path = "";
                // Walks from the innermost element up to, but not including, the document node,
                // prepending each name. For a caret inside <Grid><Button/></Grid>, Button gives
                // "Button > " and then Grid gives "Grid > Button > ", trailing separator included.
                while (node != null && !(node is XmlDocument))
                {
                    path = node.Name + " > " + path;
                    node = node.ParentNode;
                }

                lblNodes.Text = path;
            }
            else
                lblNodes.Text = "";
         }

        protected void UpdateFolding()
        {
            edText.Document.FoldingManager.UpdateFoldings(string.Empty, null);
            TextArea textArea = edText.ActiveTextAreaControl.TextArea;
            // Repaints the fold margin so the new fold markers show at once.
            textArea.Refresh(textArea.FoldMargin);
        }

        public void SetContent(string newTextContent, bool holdCaret)
        {
            // The caret is read before the text is replaced so it can be put back when holdCaret
            // is true.
            System.Drawing.Point caretPosition = edText.ActiveTextAreaControl.Caret.Position;
            TextContent = newTextContent;
            if (holdCaret) edText.ActiveTextAreaControl.Caret.Position = caretPosition;

            edText.Invalidate(true);
        }

        [DefaultValue("")]
        public string TextContent
        {
            get { return edText.Document.TextContent; }
            set 
            {
                // Setting identical text does nothing, so no redraw or reparse is queued. A real
                // change starts the document timer directly so the path and folding refresh.
                if (edText.Document.TextContent != value)
                {
                    edText.Document.TextContent = value;
                    edText.Invalidate(true);
                    timerDocumentChangeTimer.Enabled = true;
                }
            }
        }

        [DefaultValue(true)]
        public bool ProcessDom 
        {
            get 
            {
                return _processDom;
            }
            set
            {
                _processDom = value;
                // The setter also shows or hides the bottom bar. Load applies the stored value
                // again when the control first loads.
                tableBottomInfo.Visible = value;
            }
        }

        public event EventHandler TextContentChanged;
    }
}
