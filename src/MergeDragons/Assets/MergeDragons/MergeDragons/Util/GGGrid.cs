/*
 * Generic 2D grid stored as data[y, x], with dimensions holding width in x and height in y. Get
 * returns default(T) and Set does nothing for indices outside the grid, so callers need no bounds
 * checks.
 */
using Newtonsoft.Json;
using System;
using UnityEngine;

namespace BrataRen.MergeDragons
{
    [Serializable]
    public class GGGrid<T>
    {
        public GGIndex dimensions { get; set; }

        public T[,] data;

        /// <summary>
        /// Leaves dimensions at zero and data null, for deserializers to fill.
        /// </summary>
        public GGGrid()
        {

        }

        public GGGrid(int width, int height)
        {
            this.dimensions = new GGIndex(width, height);
            this.data = new T[height, width];
        }

        public GGGrid(GGIndex dimensions)
        {
            this.dimensions = dimensions;
            this.data = new T[dimensions.y, dimensions.x];
        }

        public GGGrid(T[,] data)
        {
            this.data = data;
            // GetLength(1) is the width and GetLength(0) the height, matching the [y, x] layout.
            this.dimensions = new GGIndex(data.GetLength(1), data.GetLength(0));
        }

        public void Init(Func<GGIndex, T> getData)
        {
            GGIndex.Enumerate(GGIndex.zero, new GGIndex(dimensions.x, dimensions.y), (index) =>
            {
                Set(index, getData(index));
            });
        }

        public bool InBounds(GGIndex index)
        {
            return index.x >= 0 && index.y >= 0 && index.x < dimensions.x && index.y < dimensions.y;
        }

        public T Get(GGIndex index)
        {
            if (!InBounds(index))
            {
                return default(T);
            }
            return data[index.y, index.x];
        }

        public void Set(GGIndex index, T val)
        {
            if (InBounds(index)) data[index.y, index.x] = val;
        }

        /// <summary>
        /// Visits every cell row by row, y outer and x inner.
        /// </summary>
        public void Enumerate(Action<GGIndex, T> fn)
        {
            GGIndex.Enumerate(GGIndex.zero, dimensions, (index) =>
            {
                fn(index, Get(index));
            });
        }
    }
}
