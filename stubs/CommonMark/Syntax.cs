// Stand-in for CommonMark.NET's syntax tree (CommonMark.Syntax): blocks and inlines linked by
// FirstChild/NextSibling, as CommonMarkConverter builds them from Markdig's parse.
namespace CommonMark.Syntax
{
    public enum BlockTag
    {
        Document, BlockQuote, ListItem, List, FencedCode, IndentedCode, HtmlBlock, Paragraph, AtxHeading,
        SetextHeading, ThematicBreak, ReferenceDefinition
    }

    public enum InlineTag { String, SoftBreak, LineBreak, Code, RawHtml, Emphasis, Strong, Link, Image, Strikethrough, Placeholder }

    public enum ListType { Bullet, Ordered }

    public sealed class ListData
    {
        public ListType ListType { get; set; }
        public int Start { get; set; }
        public bool IsTight { get; set; }
    }

    public struct HeadingData
    {
        public HeadingData(int level) { Level = (byte)level; }
        public byte Level { get; set; }
    }

    public sealed class FencedCodeData
    {
        public string Info { get; set; }
    }

    public sealed class Block
    {
        public Block(BlockTag tag) { Tag = tag; }

        public BlockTag Tag { get; set; }
        public Block Parent { get; set; }
        public Block FirstChild { get; set; }
        public Block LastChild { get; set; }
        public Block NextSibling { get; set; }
        /// <summary>The inlines of a paragraph or heading.</summary>
        public Inline InlineContent { get; set; }
        /// <summary>The raw text of a code or HTML block.</summary>
        public string StringContent { get; set; }
        public ListData ListData { get; set; }
        public HeadingData Heading { get; set; }
        public FencedCodeData FencedCodeData { get; set; }

        public void AppendChild(Block child)
        {
            child.Parent = this;
            if (LastChild == null) FirstChild = child; else LastChild.NextSibling = child;
            LastChild = child;
        }
    }

    public sealed class Inline
    {
        public Inline(InlineTag tag) { Tag = tag; }
        public Inline(InlineTag tag, string content) { Tag = tag; LiteralContent = content; }

        public InlineTag Tag { get; set; }
        /// <summary>The text of a string, code or raw HTML inline; the title of a link or image.</summary>
        public string LiteralContent { get; set; }
        public string TargetUrl { get; set; }
        public Inline FirstChild { get; set; }
        public Inline LastChild { get; set; }
        public Inline NextSibling { get; set; }

        public void AppendChild(Inline child)
        {
            if (LastChild == null) FirstChild = child; else LastChild.NextSibling = child;
            LastChild = child;
        }
    }
}
