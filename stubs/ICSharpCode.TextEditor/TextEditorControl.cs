// Stand-in for the text editor library that XmlEditorControl uses: a plain Windows Forms text
// editor with syntax colours and folds. Typing, Backspace, Delete, Enter, Tab, the arrow keys,
// Home, End, Page Up, Page Down, Ctrl+V and clicks edit and move the caret; there is no selection.
using System.Windows.Forms;
using ICSharpCode.TextEditor.Document;

namespace ICSharpCode.TextEditor
{
    public class TextEditorControl : UserControl
    {
        public TextEditorControl()
        {
            Document = new TextDocument();
            ActiveTextAreaControl = new TextAreaControl(this);
            ActiveTextAreaControl.Dock = DockStyle.Fill;
            Controls.Add(ActiveTextAreaControl);
        }

        public TextDocument Document { get; }

        public TextAreaControl ActiveTextAreaControl { get; }

        /// <summary>A blank strip left of the fold margin.</summary>
        public bool IsIconBarVisible { get; set; }

        /// <summary>Shows ¶ at the end of each line.</summary>
        public bool ShowEOLMarkers { get; set; }

        /// <summary>Shows ~ on the rows below the last line.</summary>
        public bool ShowInvalidLines { get; set; }

        /// <summary>Shows spaces as ·.</summary>
        public bool ShowSpaces { get; set; }

        /// <summary>Shows tabs as ».</summary>
        public bool ShowTabs { get; set; }

        /// <summary>Draws a line after column 80.</summary>
        public bool ShowVRuler { get; set; }
    }

    public class TextAreaControl : Panel
    {
        public TextAreaControl(TextEditorControl editor)
        {
            TextArea = new TextArea(editor);
            TextArea.Dock = DockStyle.Fill;
            Controls.Add(TextArea);
        }

        public TextArea TextArea { get; }

        public Caret Caret
        {
            get { return TextArea.Caret; }
        }
    }
}
