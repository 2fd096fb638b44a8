/*
 * Records where a fold region begins in XML text: the line and column given at construction, a
 * name that may carry a prefix, and fold text that stays empty until it is set. Line, column and
 * name are fixed after construction, and only FoldText can change.
 */
using System.Windows.Forms;

namespace ICSharpCode.XmlEditor
{
    public class XmlFoldStart
    {
        int      line      = 0;
        int      col       = 0;
        string   prefix    = string.Empty;
        string   name      = string.Empty;
        string   foldText  = string.Empty;

        public XmlFoldStart (string prefix, string name, int line, int col)
        {
            this.line   = line;
            this.col    = col;
            this.prefix = prefix;
            this.name   = name;
        }
        public int Line
        {
            get
            {
                return line;
            }
        }
        public int Column
        {
            get
            {
                return col;
            }
        }
        public string Name
        {
            get
            {
                // The prefix must not be null. With prefix "x" and name "Key" this returns
                // "x:Key"; an empty prefix returns just the name.
                if (prefix.Length > 0)
                {
                    return prefix + ":" + name;
                }
                else
                {
                	return name;
                }
            }
        }
        public string FoldText
        {
            get
            {
                return foldText;
            }
            set
            {
                foldText = value;
            }
        }
    }
}
