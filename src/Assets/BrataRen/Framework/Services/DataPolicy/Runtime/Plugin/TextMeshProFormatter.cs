/*
 * Renders a parsed CommonMark document as TextMeshPro rich text instead of HTML by overriding the
 * two per-node callbacks of CommonMark.NET's HtmlFormatter. The base formatter walks the syntax
 * tree and calls WriteBlock for blocks and WriteInline for inlines. The isOpening and isClosing
 * flags mark entry to and exit from a node, and a true ignoreChildNodes makes it skip that node's
 * children. Container cases pair an opening tag with a closing tag across the two flags, while
 * leaf cases write their whole output at once. Both overrides read stacks owned by the base class:
 * RenderTightParagraphs, which block containers push and pop in matched pairs, and
 * RenderPlainTextInlines, which switches inlines to untagged output.
 */
using System;
using System.IO;

using CommonMark;
using CommonMark.Syntax;
using CommonMark.Formatters;

namespace BrataRen.Framework.Services.DataPolicy.Plugin
{
    /// <summary>
    /// Custom rule TextMeshProFormatter with updated for HTML rules 
    /// </summary>
    public class TextMeshProFormatter : HtmlFormatter
    {
        /// <summary>
        /// Passes the writer and settings to HtmlFormatter unchanged; Settings.UriResolver from
        /// these settings is used later when links are written.
        /// </summary>
        public TextMeshProFormatter(TextWriter target, CommonMarkSettings settings)
            : base(target, settings)
        {
        }

        #region Block support

        /// <summary>
        /// Renders block.
        /// </summary>
        protected override void WriteBlock(Block block, bool isOpening, bool isClosing, out bool ignoreChildNodes)
        {
            // Children are visited by default; only raw HTML blocks turn this off, because their
            // content is written whole.
            ignoreChildNodes = false;
            switch (block.Tag)
            {
                // Quotes and code blocks share one grey-highlighted, indented style. Pushing false
                // makes any paragraph inside render loose, with its own line breaks, and the Pop
                // on closing keeps the stack in step with that Push.
                case BlockTag.BlockQuote:
                case BlockTag.FencedCode:
                case BlockTag.IndentedCode:
                    if (isOpening)
                    {
                        Write("\n<margin=5em><mark=#cecece><color=#000000>");
                        RenderTightParagraphs.Push(false);
                    }

                    if (isClosing)
                    {
                        RenderTightParagraphs.Pop();
                        WriteLine("</color></mark></margin>\n");
                    }

                    break;

                // Each item is indented by 15% and closes with a newline, so items stack
                // vertically.
                case BlockTag.ListItem:
                    if (isOpening)
                    {
                        Write("<indent=15%>");
                    }

                    if (isClosing)
                    {
                        WriteLine("</indent>");
                    }
                    break;

                // A tight list pushes true so its item paragraphs add no extra newlines, while a
                // loose list pushes false; the newlines before and after separate the list from
                // surrounding text.
                case BlockTag.List:
                    var data = block.ListData;
                    if (isOpening)
                    {
                        WriteLine();
                        RenderTightParagraphs.Push(data.IsTight);
                    }
                    if (isClosing)
                    {
                        WriteLine();
                        RenderTightParagraphs.Pop();
                    }
                    break;

                case BlockTag.AtxHeading:
                case BlockTag.SetextHeading:
                    // The heading level becomes a relative size increase: a level 2 heading opens
                    // with a newline and <size=+2>, and a level 1 heading with <size=+1>.
                    int level = block.Heading.Level;
                    if (isOpening)
                    {
                        Write("\n<size=+" + level + ">");
                    }
                    if (isClosing)
                    {
                        WriteLine("</size>");
                    }
                    break;

                case BlockTag.Paragraph:
                    // Peek reads the tightness set by the nearest enclosing list or quote/code
                    // block. In a tight list nothing is written, so the text runs straight on from
                    // the item's indent tag. Peek throws on an empty stack, so a paragraph outside
                    // any container depends on the stack already holding an entry.
                    if (!RenderTightParagraphs.Peek())
                    {
                        if (isOpening)
                        {
                            Write("\n");
                        }
                        if (isClosing)
                        {
                            WriteLine();
                        }
                    }
                    break;

                // Raw HTML block text is copied as is, so any TextMeshPro tags embedded in it take
                // effect.
                case BlockTag.HtmlBlock:
                    ignoreChildNodes = true;
                    Write(block.StringContent);
                    break;

                // Any block tag not handled here stops rendering with an exception that names the
                // tag.
                default:
                    throw new CommonMarkException("Block type " + block.Tag + " is not supported.", block);
                // Case labels after default still match. The document root, thematic breaks and
                // reference definitions write nothing, but the root's children are still visited.
                case BlockTag.Document:
                case BlockTag.ThematicBreak:
                case BlockTag.ReferenceDefinition:
                    if (ignoreChildNodes && !isClosing)
                    {
                        throw new InvalidOperationException("Block of type " + block.Tag + " cannot contain child nodes.");
                    }
                    return;
            }
        }
        #endregion

        #region Inline support

        /// <summary>
        /// Renders inline.
        /// </summary>
        protected override void WriteInline(Inline inline, bool isOpening, bool isClosing, out bool ignoreChildNodes)
        {

            // When the top of RenderPlainTextInlines is true, inlines are written as bare text.
            // Container inlines then add no tags but still let their children through.
            if (RenderPlainTextInlines.Peek())
            {
                switch (inline.Tag)
                {
                    case InlineTag.String:
                        Write(inline.LiteralContent);
                        break;

                    // Wrapping in noparse makes TextMeshPro show any tags in this content
                    // literally instead of applying them.
                    case InlineTag.Code:
                    case InlineTag.RawHtml:
                        Write("<noparse>");
                        Write(inline.LiteralContent);
                        Write("</noparse>");
                        break;

                    case InlineTag.LineBreak:
                    case InlineTag.SoftBreak:
                        WriteLine();
                        break;

                    case InlineTag.Emphasis:
                    case InlineTag.Strong:
                    case InlineTag.Link:
                    case InlineTag.Image:
                    case InlineTag.Strikethrough:
                    case InlineTag.Placeholder:
                        ignoreChildNodes = false;
                        return;

                    default:
                        throw new CommonMarkException("Inline type " + inline.Tag + " is not supported.", inline);
                }
                ignoreChildNodes = false;
                return;
            }

            switch (inline.Tag)
            {
                // Text is written without escaping, so any angle-bracket tags inside it are
                // interpreted by TextMeshPro as rich text.
                case InlineTag.String:
                    ignoreChildNodes = true;
                    Write(inline.LiteralContent);
                    break;

                case InlineTag.LineBreak:
                case InlineTag.SoftBreak:
                    ignoreChildNodes = true; WriteLine();
                    break;

                // Inline code leaves the running line: it gets the same newline-separated,
                // highlighted margin style as code blocks.
                case InlineTag.Code:
                    ignoreChildNodes = true;
                    Write("\n<margin=5em><mark=#cecece><color=#000000>");
                    Write(inline.LiteralContent);
                    WriteLine("</color></mark></margin>\n");
                    break;

                // Raw HTML passes through untouched, which lets Markdown sources carry TextMeshPro
                // tags directly.
                case InlineTag.RawHtml:
                    ignoreChildNodes = true; Write(inline.LiteralContent);
                    break;

                // Links use the same blue, bold link markup as the localized phrase texts, with
                // the URL as the link ID. When Settings.UriResolver is set, its result replaces
                // the raw TargetUrl. The visible link text comes from the child inlines written
                // between the opening and closing tags.
                case InlineTag.Link:
                    {
                        ignoreChildNodes = false;
                        if (isOpening)
                        {
                            Write("<color=#1078FC><b><link=\"");
                            var resolver = Settings.UriResolver;
                            if (resolver != null)
                                Write(resolver(inline.TargetUrl));
                            else
                                Write(inline.TargetUrl);
                            Write("\">");
                        }
                        if (isClosing)
                        {
                            Write("</link></b></color>");
                        }
                        break;
                    }

                // No image is drawn; the child inlines, which hold the description text, still
                // render as plain text.
                case InlineTag.Image:
                    {
                        ignoreChildNodes = false;
                        break;
                    }

                case InlineTag.Strong:
                    {
                        ignoreChildNodes = false;
                        if (isOpening)
                        {
                            Write("<b>");
                        }
                        if (isClosing)
                        {
                            Write("</b>");
                        }
                        break;
                    }

                // No italic tag is written, so emphasized text renders in the normal style.
                case InlineTag.Emphasis:
                    {
                        ignoreChildNodes = false;
                        break;
                    }
                case InlineTag.Strikethrough:
                    {
                        ignoreChildNodes = false;
                        if (isOpening)
                        {
                            Write("<s>");
                        }
                        if (isClosing)
                        {
                            Write("</s>");
                        }
                        break;
                    }

                // Placeholders add nothing themselves, but their children still render.
                case InlineTag.Placeholder:
                    {
                        ignoreChildNodes = false;
                        break;
                    }

                default:
                    throw new CommonMarkException("Inline type " + inline.Tag + " is not supported.", inline);
            }
        }

        #endregion
    }
}
