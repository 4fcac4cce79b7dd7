// Stand-in for CommonMark.NET's HtmlFormatter: walks the Block/Inline tree, calling WriteBlock and
// WriteInline on entering and leaving each node (once, with both flags, for a node without children), and
// writes HTML. Subclasses (the game's TextMeshProFormatter) override the two methods to write other markup.
using System.Collections.Generic;
using System.IO;
using System.Net;
using CommonMark.Syntax;

namespace CommonMark.Formatters
{
    public class HtmlFormatter
    {
        readonly TextWriter m_Target;
        readonly CommonMarkSettings m_Settings;
        readonly Stack<bool> m_RenderTightParagraphs = new Stack<bool>(new[] { false });
        readonly Stack<bool> m_RenderPlainTextInlines = new Stack<bool>(new[] { false });

        public HtmlFormatter(TextWriter target, CommonMarkSettings settings)
        {
            m_Target = target;
            m_Settings = settings ?? CommonMarkSettings.Default;
        }

        protected CommonMarkSettings Settings { get { return m_Settings; } }
        /// <summary>Whether paragraphs are written without their own markup (inside tight lists).</summary>
        protected Stack<bool> RenderTightParagraphs { get { return m_RenderTightParagraphs; } }
        /// <summary>Whether inlines are written as plain text (inside an image's description).</summary>
        protected Stack<bool> RenderPlainTextInlines { get { return m_RenderPlainTextInlines; } }

        public virtual void WriteDocument(Block document)
        {
            VisitBlock(document);
            m_Target.Flush();
        }

        void VisitBlock(Block block)
        {
            bool leaf = block.FirstChild == null && block.InlineContent == null;
            bool ignoreChildNodes;
            WriteBlock(block, true, leaf, out ignoreChildNodes);
            if (leaf) return;
            if (!ignoreChildNodes)
            {
                for (Block child = block.FirstChild; child != null; child = child.NextSibling) VisitBlock(child);
                for (Inline inline = block.InlineContent; inline != null; inline = inline.NextSibling) VisitInline(inline);
            }
            WriteBlock(block, false, true, out ignoreChildNodes);
        }

        void VisitInline(Inline inline)
        {
            bool leaf = inline.FirstChild == null;
            bool ignoreChildNodes;
            WriteInline(inline, true, leaf, out ignoreChildNodes);
            if (leaf) return;
            if (!ignoreChildNodes)
                for (Inline child = inline.FirstChild; child != null; child = child.NextSibling) VisitInline(child);
            WriteInline(inline, false, true, out ignoreChildNodes);
        }

        protected virtual void WriteBlock(Block block, bool isOpening, bool isClosing, out bool ignoreChildNodes)
        {
            ignoreChildNodes = false;
            switch (block.Tag)
            {
                case BlockTag.Document:
                case BlockTag.ReferenceDefinition:
                    break;
                case BlockTag.Paragraph:
                    if (RenderTightParagraphs.Peek()) break;
                    if (isOpening) Write("<p>");
                    if (isClosing) WriteLine("</p>");
                    break;
                case BlockTag.BlockQuote:
                    if (isOpening) WriteLine("<blockquote>");
                    if (isClosing) WriteLine("</blockquote>");
                    break;
                case BlockTag.List:
                    string tag = block.ListData.ListType == ListType.Ordered ? "ol" : "ul";
                    if (isOpening)
                    {
                        Write("<" + tag + (tag == "ol" && block.ListData.Start != 1 ? " start=\"" + block.ListData.Start + "\"" : "") + ">");
                        WriteLine();
                        RenderTightParagraphs.Push(block.ListData.IsTight);
                    }
                    if (isClosing)
                    {
                        RenderTightParagraphs.Pop();
                        WriteLine("</" + tag + ">");
                    }
                    break;
                case BlockTag.ListItem:
                    if (isOpening) Write("<li>");
                    if (isClosing) WriteLine("</li>");
                    break;
                case BlockTag.AtxHeading:
                case BlockTag.SetextHeading:
                    if (isOpening) Write("<h" + block.Heading.Level + ">");
                    if (isClosing) WriteLine("</h" + block.Heading.Level + ">");
                    break;
                case BlockTag.FencedCode:
                case BlockTag.IndentedCode:
                    ignoreChildNodes = true;
                    Write("<pre><code>");
                    WriteEncodedHtml(block.StringContent);
                    WriteLine("</code></pre>");
                    break;
                case BlockTag.HtmlBlock:
                    ignoreChildNodes = true;
                    Write(block.StringContent);
                    break;
                case BlockTag.ThematicBreak:
                    WriteLine("<hr />");
                    break;
                default:
                    throw new CommonMarkException("Block type " + block.Tag + " is not supported.", block);
            }
        }

        protected virtual void WriteInline(Inline inline, bool isOpening, bool isClosing, out bool ignoreChildNodes)
        {
            ignoreChildNodes = false;
            if (RenderPlainTextInlines.Peek() && !(inline.Tag == InlineTag.Image && isClosing && !isOpening))
            {
                if (inline.Tag == InlineTag.String || inline.Tag == InlineTag.Code || inline.Tag == InlineTag.RawHtml) WriteEncodedHtml(inline.LiteralContent);
                else if (inline.Tag == InlineTag.LineBreak || inline.Tag == InlineTag.SoftBreak) WriteLine();
                return;
            }
            switch (inline.Tag)
            {
                case InlineTag.String: WriteEncodedHtml(inline.LiteralContent); break;
                case InlineTag.Code: Write("<code>"); WriteEncodedHtml(inline.LiteralContent); Write("</code>"); break;
                case InlineTag.RawHtml: Write(inline.LiteralContent); break;
                case InlineTag.LineBreak: WriteLine("<br />"); break;
                case InlineTag.SoftBreak: WriteLine(); break;
                case InlineTag.Emphasis: Wrap("em", isOpening, isClosing); break;
                case InlineTag.Strong: Wrap("strong", isOpening, isClosing); break;
                case InlineTag.Strikethrough: Wrap("del", isOpening, isClosing); break;
                case InlineTag.Placeholder: break;
                case InlineTag.Link:
                    if (isOpening)
                    {
                        Write("<a href=\"");
                        WriteEncodedUrl(Settings.UriResolver != null ? Settings.UriResolver(inline.TargetUrl) : inline.TargetUrl);
                        if (!string.IsNullOrEmpty(inline.LiteralContent)) { Write("\" title=\""); WriteEncodedHtml(inline.LiteralContent); }
                        Write("\">");
                    }
                    if (isClosing) Write("</a>");
                    break;
                case InlineTag.Image:
                    if (isOpening)
                    {
                        Write("<img src=\"");
                        WriteEncodedUrl(Settings.UriResolver != null ? Settings.UriResolver(inline.TargetUrl) : inline.TargetUrl);
                        Write("\" alt=\"");
                        RenderPlainTextInlines.Push(true);
                    }
                    if (isClosing)
                    {
                        RenderPlainTextInlines.Pop();
                        Write("\" />");
                    }
                    break;
                default:
                    throw new CommonMarkException("Inline type " + inline.Tag + " is not supported.", inline);
            }
        }

        void Wrap(string tag, bool isOpening, bool isClosing)
        {
            if (isOpening) Write("<" + tag + ">");
            if (isClosing) Write("</" + tag + ">");
        }

        protected void Write(string text) { if (text != null) m_Target.Write(text); }
        protected void WriteLine() { m_Target.Write('\n'); }
        protected void WriteLine(string text) { Write(text); WriteLine(); }
        protected void WriteEncodedHtml(string text) { Write(WebUtility.HtmlEncode(text ?? string.Empty)); }
        protected void WriteEncodedUrl(string url) { Write((url ?? string.Empty).Replace(" ", "%20").Replace("\"", "%22").Replace("<", "%3C").Replace(">", "%3E")); }
    }
}
