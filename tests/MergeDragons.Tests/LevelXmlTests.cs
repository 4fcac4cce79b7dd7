using System.IO;
using UnityEngine;
using Xunit;

namespace MergeDragons.Tests
{
    /// LoadedXmlData: a level's XML map read from Resources into an XmlDataItem tree.
    public class LevelXmlTests : System.IDisposable
    {
        readonly string root = Path.Combine(Path.GetTempPath(), "t3-resources-" + Path.GetRandomFileName());
        readonly string savedRoot = Resources.RootPath;

        public LevelXmlTests()
        {
            Directory.CreateDirectory(Path.Combine(root, "Levels"));
            Resources.RootPath = root;
        }

        public void Dispose()
        {
            Resources.RootPath = savedRoot;
            Directory.Delete(root, true);
        }

        [Fact]
        public void MapBecomesATreeOfNamedItemsWithAttributesAndText()
        {
            File.WriteAllText(Path.Combine(root, "Levels", "Level_T3.xml"),
                "<map version=\"4\"><layer name=\"ground\"><data>1,2,3</data></layer><layer name=\"fog\"/><tileset/></map>");

            var xml = new LoadedXmlData("Levels/Level_T3");

            Assert.False(xml.HadLoadError);
            XmlDataItem map = xml.Data.DataItems["map"][0];
            Assert.Equal(4, map.AttributeInt32("version"));
            Assert.Equal(2, map.DataItems["layer"].Count);
            Assert.Equal("fog", map.DataItems["layer"][1].Attributes["name"]);
            Assert.Equal("1,2,3", map.DataItems["layer"][0].DataItems["data"][0].Text);
            Assert.Single(map.DataItems["tileset"]);
            Assert.Same(map, map.DataItems["tileset"][0].Parent);
        }

        [Fact]
        public void MissingMapIsALoadError()
        {
            Assert.True(new LoadedXmlData("Levels/Level_None").HadLoadError);
        }
    }
}
