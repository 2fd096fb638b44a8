using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Xml;

namespace ICSharpCode.XmlEditor
{
    /// <summary>
    /// Parses the editor's text and finds the element at a caret position (X column, Y line,
    /// both from 0).
    /// </summary>
    public class XmlDomLoader
    {
        XmlDocument _document;
        string _text;
        List<int> _lineStarts;
        // The start and end offsets of each element, in document order: from its "<" to just
        // after the ">" that closes it.
        List<int[]> _spans;

        public bool HasError { get; private set; }

        /// <summary>
        /// Throws XmlException when the text is not well-formed, and HasError stays true until a
        /// text parses.
        /// </summary>
        public void LoadFromText(string text)
        {
            HasError = true;
            XmlDocument document = new XmlDocument();
            document.LoadXml(text);

            _text = text;
            _lineStarts = new List<int> { 0 };
            for (int i = 0; i < text.Length; i++)
            {
                if (text[i] == '\r' && i + 1 < text.Length && text[i + 1] == '\n')
                    i++;
                if (text[i] == '\r' || text[i] == '\n')
                    _lineStarts.Add(i + 1);
            }

            _spans = new List<int[]>();
            Stack<int[]> open = new Stack<int[]>();
            XmlTextReader reader = new XmlTextReader(new StringReader(text));
            while (reader.Read())
            {
                // The reader puts the column on the name: one past the "<", two past for "</".
                int offset = _lineStarts[reader.LineNumber - 1] + reader.LinePosition - 1;
                if (reader.NodeType == XmlNodeType.Element)
                {
                    int[] span = { offset - 1, 0 };
                    _spans.Add(span);
                    if (reader.IsEmptyElement)
                        span[1] = GetTagEnd(offset);
                    else
                        open.Push(span);
                }
                else if (reader.NodeType == XmlNodeType.EndElement)
                    open.Pop()[1] = GetTagEnd(offset);
            }

            _document = document;
            HasError = false;
        }

        /// <summary>
        /// The offset after the ">" of the tag that goes on at offset; ">" inside quoted
        /// attribute values does not count.
        /// </summary>
        int GetTagEnd(int offset)
        {
            char quote = '\0';
            while (_text[offset] != '>' || quote != '\0')
            {
                if (quote == '\0' && (_text[offset] == '"' || _text[offset] == '\''))
                    quote = _text[offset];
                else if (_text[offset] == quote)
                    quote = '\0';
                offset++;
            }
            return offset + 1;
        }

        /// <summary>
        /// The innermost element of the last parsed text, of the given type, that holds the
        /// position: after its "<" and before the end of its last tag. Null when none does.
        /// </summary>
        public XmlNode GetNode(Point position, Type type)
        {
            if (_document == null || position.Y >= _lineStarts.Count)
                return null;
            int offset = _lineStarts[position.Y] + position.X;
            XmlNodeList elements = _document.GetElementsByTagName("*");
            XmlNode node = null;
            for (int i = 0; i < _spans.Count; i++)
            {
                if (_spans[i][0] < offset && offset < _spans[i][1] && type.IsInstanceOfType(elements[i]))
                    node = elements[i];
            }
            return node;
        }
    }
}
