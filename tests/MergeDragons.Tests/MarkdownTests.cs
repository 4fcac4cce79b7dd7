using BrataRen.Framework.Services.DataPolicy;
using Xunit;

namespace MergeDragons.Tests
{
    public class MarkdownTests
    {
        [Fact]
        public void PolicyMarkdownBecomesTextMeshProRichText()
        {
            string text = Util.MarkDownToTextMeshProRichText(
                "# Privacy\n\nWe keep **your data** safe, ~~never~~ sold. Read the [policy](https://example.com/p).\n\n- ads\n- analytics\n");

            Assert.Equal(
                "<size=+1>Privacy</size>\n\n" +
                "We keep <b>your data</b> safe, <s>never</s> sold. Read the <color=#1078FC><b><link=\"https://example.com/p\">policy</link></b></color>.\n\n" +
                "<indent=15%>ads</indent>\n<indent=15%>analytics</indent>",
                text.Replace("\r\n", "\n"));
        }

        [Fact]
        public void CodeAndQuotesAreSetOffAndRawHtmlIsKept()
        {
            string text = Util.MarkDownToTextMeshProRichText("> quoted\n\nsee `code` and <u>this</u>");
            Assert.Contains("<margin=5em><mark=#cecece><color=#000000>", text);
            Assert.Contains("quoted", text);
            Assert.Contains("code</color></mark></margin>", text);
            Assert.Contains("<u>this</u>", text);
        }
    }
}
