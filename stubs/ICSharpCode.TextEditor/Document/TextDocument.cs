// Stand-in for the text editor library that XmlEditorControl uses: the text of the editor, split
// into lines at "\r\n", "\r" or "\n" (the way XmlTextReader counts lines).
using System;
using System.Collections.Generic;
using System.Drawing;

namespace ICSharpCode.TextEditor.Document
{
    public class TextDocument
    {
        string _text = "";
        readonly List<int> _lineStarts = new List<int> { 0 };
        HighlightingStrategy _highlightingStrategy;
        byte[] _rules;

        public TextDocument()
        {
            FoldingManager = new FoldingManager(this);
        }

        public event EventHandler<DocumentEventArgs> DocumentChanged;

        public string TextContent
        {
            get { return _text; }
            set { Replace(value ?? ""); }
        }

        public HighlightingStrategy HighlightingStrategy
        {
            get { return _highlightingStrategy; }
            set
            {
                _highlightingStrategy = value;
                _rules = null;
            }
        }

        public FoldingManager FoldingManager { get; }

        internal int TotalNumberOfLines
        {
            get { return _lineStarts.Count; }
        }

        /// <summary>
        /// The first line break of the text, or the system's when the text has none.
        /// </summary>
        internal string NewLine
        {
            get
            {
                int i = _text.IndexOfAny(new[] { '\r', '\n' });
                if (i < 0)
                    return Environment.NewLine;
                return _text[i] == '\r' && i + 1 < _text.Length && _text[i + 1] == '\n' ? "\r\n" : _text[i].ToString();
            }
        }

        internal int GetLineStart(int line)
        {
            return _lineStarts[line];
        }

        internal string GetLineText(int line)
        {
            int start = _lineStarts[line];
            int end = line + 1 < _lineStarts.Count ? _lineStarts[line + 1] : _text.Length;
            if (end > start && _text[end - 1] == '\n')
                end--;
            if (end > start && _text[end - 1] == '\r')
                end--;
            return _text.Substring(start, end - start);
        }

        internal int PositionToOffset(Point position)
        {
            return _lineStarts[position.Y] + position.X;
        }

        internal Point OffsetToPosition(int offset)
        {
            int line = _lineStarts.BinarySearch(offset);
            if (line < 0)
                line = ~line - 1;
            return new Point(offset - _lineStarts[line], line);
        }

        internal void Insert(int offset, string text)
        {
            Replace(_text.Insert(offset, text));
        }

        internal void Remove(int offset, int length)
        {
            Replace(_text.Remove(offset, length));
        }

        /// <summary>
        /// The colour of each character, from the highlighting strategy; worked out again after
        /// each change.
        /// </summary>
        internal Color GetColor(int offset)
        {
            if (_highlightingStrategy == null)
                return SystemColors.WindowText;
            if (_rules == null)
                _rules = _highlightingStrategy.GetRules(_text);
            return _highlightingStrategy.GetColor(_rules[offset]);
        }

        void Replace(string text)
        {
            _text = text;
            _rules = null;
            _lineStarts.Clear();
            _lineStarts.Add(0);
            for (int i = 0; i < text.Length; i++)
            {
                if (text[i] == '\r' && i + 1 < text.Length && text[i + 1] == '\n')
                    i++;
                if (text[i] == '\r' || text[i] == '\n')
                    _lineStarts.Add(i + 1);
            }

            if (DocumentChanged != null)
                DocumentChanged(this, new DocumentEventArgs());
        }
    }
}
