using System.Collections.Generic;
using BrataRen.MergeDragons;
using UnityEngine;
using Xunit;

namespace MergeDragons.Tests
{
    /// Small utilities the camp and boards use: GGGrid, GGIsometric, ObjectPool, GGJson, RandomExtensions.Shuffle.
    public class GridAndPoolTests : System.IDisposable
    {
        public void Dispose() { TestGame.ResetScene(); }

        [Fact]
        public void GridHoldsCellsByColumnAndRowAndIgnoresCellsOutside()
        {
            var grid = new GGGrid<int>(3, 2);
            grid.Init(index => index.x + 10 * index.y);
            grid.Set(new GGIndex(5, 0), 99);

            Assert.Equal(12, grid.Get(new GGIndex(2, 1)));
            Assert.Equal(12, grid.data[1, 2]);
            Assert.Equal(0, grid.Get(new GGIndex(-1, 0)));
            Assert.Equal(0, grid.Get(new GGIndex(3, 0)));
            int cells = 0;
            grid.Enumerate((index, value) => cells++);
            Assert.Equal(6, cells);
        }

        [Fact]
        public void IsometricMapsGridPositionsThroughItsMatrix()
        {
            var iso = new GGIsometric(1.202107f, -0.49975f, 0.261094f, 0.60745f);
            Vector3 position = iso.GetPosition3D(new Vector2(2f, 1f));

            Assert.Equal(1.202107f * 2f - 0.49975f, position.x, 4);
            Assert.Equal(0.261094f * 2f + 0.60745f, position.y, 4);
            Assert.Equal(position.y, position.z);
        }

        [Fact]
        public void PoolHandsOutReturnedObjectsBeforeMakingNewOnes()
        {
            var container = new GameObject("pool").transform;
            var pool = new ObjectPool(container, new GameObject("orb"), 1);

            GameObject first = pool.Request();
            Assert.True(first.activeSelf);
            GameObject second = pool.Request();
            Assert.NotSame(first, second);

            pool.Return(first);
            Assert.False(first.activeSelf);
            Assert.Same(container, first.transform.parent);
            Assert.Same(first, pool.Request());
        }

        [Fact]
        public void JsonGivesTheDefaultForTextItCannotRead()
        {
            Assert.Equal("{\"x\":3,\"y\":4}", GGJson.Serialize(new GGIndex(3, 4)));
            Assert.Equal(new GGIndex(3, 4), GGJson.Deserialize<GGIndex>("{\"x\":3,\"y\":4}"));
            Assert.Null(GGJson.Deserialize<List<int>>("{not json"));
        }

        [Fact]
        public void ShuffleKeepsEveryItem()
        {
            var items = new List<int> { 1, 2, 3, 4, 5, 6, 7, 8 };
            new System.Random(3).Shuffle(items);
            Assert.NotEqual(new List<int> { 1, 2, 3, 4, 5, 6, 7, 8 }, items);
            items.Sort();
            Assert.Equal(new List<int> { 1, 2, 3, 4, 5, 6, 7, 8 }, items);
        }
    }
}
