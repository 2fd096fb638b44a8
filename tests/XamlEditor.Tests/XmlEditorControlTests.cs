/*
 * Drives the Source tab editor inside a shown form and checks what appears once its timers have
 * run. It looks for fold markers on multi-line elements, a path label for the element at the
 * caret, and, for bad XML, the parser's message with a visible picture box. Each test sets
 * TextContent, then pumps messages until the expected state appears or ten seconds pass, and only
 * then asserts. The inner TextEditorControl and Label are found by searching the control tree.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using ICSharpCode.TextEditor;
using ICSharpCode.TextEditor.Document;
using Xunit;

namespace XamlEditor.Tests
{
    /// <summary>
    /// Tests in this collection never run in parallel, because each one shows a form and pumps
    /// messages with Application.DoEvents.
    /// </summary>
    [CollectionDefinition("XmlEditorControl", DisableParallelization = true)]
    public class XmlEditorControlCollection
    {
    }

    /// <summary>
    /// The Source tab's editor in a shown form, driven through its text and caret; its timers run
    /// while the test pumps messages.
    /// </summary>
    [Collection("XmlEditorControl")]
    public class XmlEditorControlTests : IDisposable
    {
        readonly Form _form = new Form();
        readonly XmlEditorControl _control = new XmlEditorControl();

        public XmlEditorControlTests()
        {
            // As MainForm does, from the Themes folder copied beside the assembly.
            HighlightingManager.Manager.AddSyntaxModeFileProvider(new FileSyntaxModeProvider(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Themes")));
            _control.Dock = DockStyle.Fill;
            _form.Controls.Add(_control);
            // Showing the form creates the controls' window handles before any test sets text or
            // moves the caret.
            _form.Show();
        }

        public void Dispose()
        {
            _form.Dispose();
        }

        TextEditorControl Editor
        {
            get { return Find<TextEditorControl>(_control); }
        }

        Label NodePath
        {
            get { return Find<Label>(_control); }
        }

        static T Find<T>(Control parent) where T : Control
        {
            // Direct children are checked first, then each child's subtree in order, and the first
            // match or null comes back.
            return parent.Controls.OfType<T>().FirstOrDefault()
                ?? parent.Controls.Cast<Control>().Select(Find<T>).FirstOrDefault(c => c != null);
        }

        static void PumpUntil(Func<bool> done)
        {
            // The wait is capped at ten seconds, and on timeout the loop just ends, leaving the
            // next assertion to report the failure.
            DateTime end = DateTime.Now.AddSeconds(10);
            while (!done() && DateTime.Now < end)
            {
                // DoEvents lets timer ticks and posted messages run on this thread between checks.
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }

        [Fact]
        public void MultiLineElements_AreFolded()
        {
            _control.TextContent = "<a>\n  <b>\n    <c/>\n  </b>\n  <d></d>\n</a>";
            FoldingManager folding = Editor.Document.FoldingManager;
            PumpUntil(() => folding.FoldMarkers.Count > 0);

            Assert.NotNull(Editor.Document.HighlightingStrategy);
            Assert.Equal(new[] { "0-5", "1-3" }, folding.FoldMarkers.Select(m => m.StartLine + "-" + m.EndLine).OrderBy(s => s));
        }

        [Fact]
        public void CaretInsideNestedElement_ShowsItsPath()
        {
            _control.TextContent = "<a>\n  <b>text</b>\n</a>";
            Editor.ActiveTextAreaControl.Caret.Position = new Point(6, 1);
            PumpUntil(() => NodePath.Text == "a > b > ");

            Assert.Equal("a > b > ", NodePath.Text);
        }

        [Fact]
        public void MalformedXml_ShowsTheParserMessage()
        {
            const string text = "<a><b></a>";
            // The expected message is taken from XmlDocument itself, so the test does not depend
            // on the parser's exact wording.
            XmlException expected = Assert.Throws<XmlException>(() => new XmlDocument().LoadXml(text));
            _control.TextContent = text;
            PumpUntil(() => NodePath.Text == expected.Message);

            Assert.Equal(expected.Message, NodePath.Text);
            Assert.True(Find<PictureBox>(_control).Visible);
        }
    }
}
