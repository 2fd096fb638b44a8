// Stand-in for the text editor library that XmlEditorControl uses: the strip of a text area that
// shows a box at the first line of each fold, [-] when open and [+] when folded; a click on it
// folds or unfolds.
using System.Drawing;

namespace ICSharpCode.TextEditor
{
    public class FoldMargin
    {
        internal const int Width = 14;
        readonly TextArea _textArea;

        internal FoldMargin(TextArea textArea)
        {
            _textArea = textArea;
        }

        internal Rectangle DrawingPosition
        {
            get { return new Rectangle(_textArea.IconBarWidth, 0, Width, _textArea.ClientSize.Height); }
        }
    }
}
