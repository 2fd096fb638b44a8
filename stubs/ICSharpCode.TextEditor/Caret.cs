// Stand-in for the text editor library that XmlEditorControl uses: the caret of a text area.
using System;
using System.Drawing;

namespace ICSharpCode.TextEditor
{
    public class Caret
    {
        readonly TextArea _textArea;
        Point _position;

        internal Caret(TextArea textArea)
        {
            _textArea = textArea;
        }

        /// <summary>
        /// X is the column and Y the line, both from 0. A position past the text is moved to the
        /// nearest place in it.
        /// </summary>
        public Point Position
        {
            get { return _position; }
            set
            {
                Document.TextDocument document = _textArea.Document;
                int line = Math.Max(0, Math.Min(value.Y, document.TotalNumberOfLines - 1));
                int column = Math.Max(0, Math.Min(value.X, document.GetLineText(line).Length));
                Point position = new Point(column, line);
                if (position != _position)
                {
                    _position = position;
                    if (PositionChanged != null)
                        PositionChanged(this, EventArgs.Empty);
                }
                _textArea.ScrollToCaret();
            }
        }

        public event EventHandler PositionChanged;
    }
}
