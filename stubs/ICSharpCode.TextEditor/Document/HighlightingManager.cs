// Stand-in for the text editor library that XmlEditorControl uses: syntax modes read from the
// definition files (*.xshd) of a folder. A definition is
//   <SyntaxDefinition name="XML"><Rule color="Green" pattern="regex" />...</SyntaxDefinition>
// and colours what each rule's pattern matches; where several match, the first rule wins.
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml;

namespace ICSharpCode.TextEditor.Document
{
    public class HighlightingManager
    {
        static readonly HighlightingManager manager = new HighlightingManager();
        readonly Dictionary<string, HighlightingStrategy> _modes = new Dictionary<string, HighlightingStrategy>();

        public static HighlightingManager Manager
        {
            get { return manager; }
        }

        public void AddSyntaxModeFileProvider(FileSyntaxModeProvider provider)
        {
            foreach (HighlightingStrategy mode in provider.SyntaxModes)
                _modes[mode.Name] = mode;
        }

        /// <summary>
        /// The mode of that name, or null when no provider has one.
        /// </summary>
        public HighlightingStrategy FindHighlighter(string name)
        {
            HighlightingStrategy mode;
            _modes.TryGetValue(name, out mode);
            return mode;
        }
    }

    public class FileSyntaxModeProvider
    {
        public FileSyntaxModeProvider(string directory)
        {
            SyntaxModes = new List<HighlightingStrategy>();
            foreach (string file in Directory.GetFiles(directory, "*.xshd"))
            {
                XmlDocument definition = new XmlDocument();
                definition.Load(file);
                SyntaxModes.Add(new HighlightingStrategy(definition.DocumentElement));
            }
        }

        internal List<HighlightingStrategy> SyntaxModes { get; }
    }

    public class HighlightingStrategy
    {
        readonly Regex _regex;
        readonly Color[] _colors;

        internal HighlightingStrategy(XmlElement definition)
        {
            Name = definition.GetAttribute("name");
            List<XmlElement> rules = definition.SelectNodes("Rule").Cast<XmlElement>().ToList();
            _colors = rules.Select(r => ColorTranslator.FromHtml(r.GetAttribute("color"))).ToArray();
            _regex = new Regex(string.Join("|", rules.Select((r, i) => "(?<r" + i + ">" + r.GetAttribute("pattern") + ")")),
                RegexOptions.ExplicitCapture);
        }

        internal string Name { get; }

        /// <summary>
        /// For each character of the text, 1 + the index of the rule that colours it, or 0.
        /// </summary>
        internal byte[] GetRules(string text)
        {
            byte[] rules = new byte[text.Length];
            foreach (Match match in _regex.Matches(text))
            {
                int rule = Enumerable.Range(0, _colors.Length).First(i => match.Groups["r" + i].Success);
                for (int i = match.Index; i < match.Index + match.Length; i++)
                    rules[i] = (byte)(rule + 1);
            }
            return rules;
        }

        internal Color GetColor(byte rule)
        {
            return rule == 0 ? SystemColors.WindowText : _colors[rule - 1];
        }
    }
}
