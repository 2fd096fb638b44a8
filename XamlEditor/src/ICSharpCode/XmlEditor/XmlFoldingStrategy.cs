using System.Collections.Generic;
using System.IO;
using System.Xml;
using ICSharpCode.TextEditor.Document;

namespace ICSharpCode.XmlEditor
{
    /// <summary>
    /// Folds each element whose start and end tags are on different lines. Text that is not
    /// well-formed keeps the folds of the elements closed before the error.
    /// </summary>
    public class XmlFoldingStrategy : IFoldingStrategy
    {
        public List<FoldMarker> GenerateFoldMarkers(TextDocument document, string fileName, object parseInformation)
        {
            List<FoldMarker> markers = new List<FoldMarker>();
            Stack<XmlFoldStart> starts = new Stack<XmlFoldStart>();
            XmlTextReader reader = new XmlTextReader(new StringReader(document.TextContent));
            try
            {
                while (reader.Read())
                {
                    // The reader counts lines and columns from 1 and puts the column on the name,
                    // after the "<".
                    if (reader.NodeType == XmlNodeType.Element && !reader.IsEmptyElement)
                    {
                        XmlFoldStart start = new XmlFoldStart(reader.Prefix, reader.LocalName, reader.LineNumber - 1, reader.LinePosition - 2);
                        start.FoldText = "...</" + start.Name + ">";
                        starts.Push(start);
                    }
                    else if (reader.NodeType == XmlNodeType.EndElement)
                    {
                        XmlFoldStart start = starts.Pop();
                        if (reader.LineNumber - 1 > start.Line)
                            markers.Add(new FoldMarker(start.Line, reader.LineNumber - 1, start.FoldText));
                    }
                }
            }
            catch (XmlException)
            {
            }
            return markers;
        }
    }
}
