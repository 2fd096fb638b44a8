// Stand-in for the text editor library that XmlEditorControl uses: the folds of a document, as
// its folding strategy finds them.
using System.Collections.Generic;

namespace ICSharpCode.TextEditor.Document
{
    public interface IFoldingStrategy
    {
        List<FoldMarker> GenerateFoldMarkers(TextDocument document, string fileName, object parseInformation);
    }

    /// <summary>
    /// A foldable range of whole lines. Folded, the lines after StartLine up to EndLine are hidden
    /// and FoldText is shown at the end of StartLine.
    /// </summary>
    public class FoldMarker
    {
        public FoldMarker(int startLine, int endLine, string foldText)
        {
            StartLine = startLine;
            EndLine = endLine;
            FoldText = foldText;
        }

        public int StartLine { get; }
        public int EndLine { get; }
        public string FoldText { get; }
        public bool IsFolded { get; set; }
    }

    public class FoldingManager
    {
        readonly TextDocument _document;

        internal FoldingManager(TextDocument document)
        {
            _document = document;
            FoldMarkers = new List<FoldMarker>();
        }

        public IFoldingStrategy FoldingStrategy { get; set; }

        public List<FoldMarker> FoldMarkers { get; private set; }

        /// <summary>
        /// Asks the strategy for the folds again. A new fold over the same lines as a folded one
        /// stays folded.
        /// </summary>
        public void UpdateFoldings(string fileName, object parseInformation)
        {
            List<FoldMarker> markers = FoldingStrategy == null
                ? new List<FoldMarker>()
                : FoldingStrategy.GenerateFoldMarkers(_document, fileName, parseInformation);
            foreach (FoldMarker marker in markers)
                marker.IsFolded = FoldMarkers.Exists(m => m.IsFolded && m.StartLine == marker.StartLine && m.EndLine == marker.EndLine);
            FoldMarkers = markers;
        }
    }
}
