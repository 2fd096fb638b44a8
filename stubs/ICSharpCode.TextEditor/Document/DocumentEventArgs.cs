// Stand-in for the text editor library that XmlEditorControl uses: the argument of
// TextDocument.DocumentChanged, raised after every change of the text.
using System;

namespace ICSharpCode.TextEditor.Document
{
    public class DocumentEventArgs : EventArgs
    {
    }
}
