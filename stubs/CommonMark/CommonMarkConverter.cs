// Stand-in for CommonMark.NET's converter: Markdig (the NuGet package) parses the Markdown and the result
// is rebuilt as CommonMark.NET's Block/Inline tree, which the settings' OutputDelegate, else an
// HtmlFormatter, writes out.
using System.IO;
using System.Linq;
using CommonMark.Formatters;
using CommonMark.Syntax;
using Markdig;
using Md = Markdig.Syntax;
using MdInlines = Markdig.Syntax.Inlines;

namespace CommonMark
{
    public static class CommonMarkConverter
    {
        static readonly MarkdownPipeline s_Pipeline = new MarkdownPipelineBuilder().UseEmphasisExtras().Build();

        public static string Convert(string source, CommonMarkSettings settings = null)
        {
            var writer = new StringWriter();
            ProcessStage3(Parse(source, settings), writer, settings);
            return writer.ToString();
        }

        public static void Convert(TextReader source, TextWriter target, CommonMarkSettings settings = null)
        {
            ProcessStage3(Parse(source.ReadToEnd(), settings), target, settings);
        }

        /// <summary>Parses the Markdown into a Document block.</summary>
        public static Block Parse(string source, CommonMarkSettings settings = null)
        {
            Md.MarkdownDocument md = Markdown.Parse(source ?? string.Empty, s_Pipeline);
            var document = new Block(BlockTag.Document);
            AddBlocks(document, md);
            return document;
        }

        /// <summary>Writes the document with the settings' OutputDelegate, else as HTML.</summary>
        public static void ProcessStage3(Block document, TextWriter target, CommonMarkSettings settings = null)
        {
            settings = settings ?? CommonMarkSettings.Default;
            if (settings.OutputDelegate != null) settings.OutputDelegate(document, target, settings);
            else new HtmlFormatter(target, settings).WriteDocument(document);
        }

        static void AddBlocks(Block parent, Md.ContainerBlock container)
        {
            foreach (Md.Block md in container)
            {
                Block block = ToBlock(md);
                if (block != null) parent.AppendChild(block);
            }
        }

        static Block ToBlock(Md.Block md)
        {
            Block block;
            if (md is Md.LinkReferenceDefinitionGroup) return null;
            if (md is Md.HeadingBlock)
            {
                var heading = (Md.HeadingBlock)md;
                block = new Block(heading.IsSetext ? BlockTag.SetextHeading : BlockTag.AtxHeading) { Heading = new HeadingData(heading.Level) };
            }
            else if (md is Md.ParagraphBlock) block = new Block(BlockTag.Paragraph);
            else if (md is Md.FencedCodeBlock) block = new Block(BlockTag.FencedCode) { FencedCodeData = new FencedCodeData { Info = ((Md.FencedCodeBlock)md).Info } };
            else if (md is Md.CodeBlock) block = new Block(BlockTag.IndentedCode);
            else if (md is Md.HtmlBlock) block = new Block(BlockTag.HtmlBlock);
            else if (md is Md.ThematicBreakBlock) return new Block(BlockTag.ThematicBreak);
            else if (md is Md.QuoteBlock) block = new Block(BlockTag.BlockQuote);
            else if (md is Md.ListItemBlock) block = new Block(BlockTag.ListItem);
            else if (md is Md.ListBlock)
            {
                var list = (Md.ListBlock)md;
                int start;
                block = new Block(BlockTag.List)
                {
                    ListData = new ListData
                    {
                        ListType = list.IsOrdered ? ListType.Ordered : ListType.Bullet,
                        Start = int.TryParse(list.OrderedStart, out start) ? start : 1,
                        IsTight = !list.IsLoose,
                    }
                };
            }
            else if (md is Md.ContainerBlock) block = new Block(BlockTag.BlockQuote);
            else block = new Block(BlockTag.Paragraph);

            var leaf = md as Md.LeafBlock;
            if (leaf != null)
            {
                if (leaf.Inline != null) block.InlineContent = ToInlines(leaf.Inline);
                else if (block.Tag == BlockTag.FencedCode || block.Tag == BlockTag.IndentedCode || block.Tag == BlockTag.HtmlBlock)
                    block.StringContent = string.Join("\n", leaf.Lines.Lines.Take(leaf.Lines.Count).Select(l => l.Slice.ToString())) + "\n";
            }
            var container = md as Md.ContainerBlock;
            if (container != null) AddBlocks(block, container);
            return block;
        }

        /// <summary>The first of the inlines converted from the container's children, linked by NextSibling.</summary>
        static Inline ToInlines(MdInlines.ContainerInline container)
        {
            var holder = new Inline(InlineTag.Placeholder);
            for (MdInlines.Inline md = container.FirstChild; md != null; md = md.NextSibling)
            {
                Inline inline = ToInline(md);
                if (inline != null) holder.AppendChild(inline);
            }
            return holder.FirstChild;
        }

        static Inline ToInline(MdInlines.Inline md)
        {
            if (md is MdInlines.LiteralInline) return new Inline(InlineTag.String, ((MdInlines.LiteralInline)md).Content.ToString());
            if (md is MdInlines.HtmlEntityInline) return new Inline(InlineTag.String, ((MdInlines.HtmlEntityInline)md).Transcoded.ToString());
            if (md is MdInlines.CodeInline) return new Inline(InlineTag.Code, ((MdInlines.CodeInline)md).Content);
            if (md is MdInlines.HtmlInline) return new Inline(InlineTag.RawHtml, ((MdInlines.HtmlInline)md).Tag);
            if (md is MdInlines.LineBreakInline) return new Inline(((MdInlines.LineBreakInline)md).IsHard ? InlineTag.LineBreak : InlineTag.SoftBreak);
            if (md is MdInlines.AutolinkInline)
            {
                var auto = (MdInlines.AutolinkInline)md;
                var link = new Inline(InlineTag.Link) { TargetUrl = auto.IsEmail ? "mailto:" + auto.Url : auto.Url, LiteralContent = string.Empty };
                link.AppendChild(new Inline(InlineTag.String, auto.Url));
                return link;
            }
            Inline result;
            if (md is MdInlines.LinkInline)
            {
                var link = (MdInlines.LinkInline)md;
                result = new Inline(link.IsImage ? InlineTag.Image : InlineTag.Link) { TargetUrl = link.Url, LiteralContent = link.Title ?? string.Empty };
            }
            else if (md is MdInlines.EmphasisInline)
            {
                var emphasis = (MdInlines.EmphasisInline)md;
                result = new Inline(emphasis.DelimiterChar == '~' ? InlineTag.Strikethrough : emphasis.DelimiterCount >= 2 ? InlineTag.Strong : InlineTag.Emphasis);
            }
            else if (md is MdInlines.ContainerInline) result = new Inline(InlineTag.Placeholder);
            else return new Inline(InlineTag.String, md.ToString());

            var children = md as MdInlines.ContainerInline;
            if (children != null)
                for (Inline child = ToInlines(children); child != null; ) { Inline next = child.NextSibling; child.NextSibling = null; result.AppendChild(child); child = next; }
            return result;
        }
    }
}
