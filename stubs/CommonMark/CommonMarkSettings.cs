// Stand-in for CommonMark.NET's settings: OutputDelegate replaces the HTML writer (the GDPR texts use it to
// write TextMeshPro rich text) and UriResolver rewrites link targets.
using System;
using System.IO;
using CommonMark.Syntax;

namespace CommonMark
{
    public class CommonMarkSettings
    {
        static readonly CommonMarkSettings s_Default = new CommonMarkSettings();

        /// <summary>The settings used where none are given; shared, so changes to it hold for later calls.</summary>
        public static CommonMarkSettings Default { get { return s_Default; } }

        public Action<Block, TextWriter, CommonMarkSettings> OutputDelegate { get; set; }
        public Func<string, string> UriResolver { get; set; }

        public CommonMarkSettings Clone() { return (CommonMarkSettings)MemberwiseClone(); }
    }

    public class CommonMarkException : Exception
    {
        public CommonMarkException(string message) : base(message) { }
        public CommonMarkException(string message, Block block) : base(message) { }
        public CommonMarkException(string message, Inline inline) : base(message) { }
    }
}
