/*
 * Wraps a growable list of Target1 values with append, an indexer and a count. Target1 is a
 * struct, so the indexer returns a copy, and changing that copy's fields leaves the stored element
 * unchanged.
 */
using System.Collections.Generic;

namespace FlexCel.Render
{
    internal class ArrayIndexCast
    {
        private System.Collections.Generic.List<Target1> seriesData;


        internal ArrayIndexCast()
        {
            this.seriesData = new System.Collections.Generic.List<Target1>();
        }

		public void Add(Target1 data)
		{
            seriesData.Add(data);
		}

        public Target1 this[int index]
        {
            get
            {
                return (Target1)seriesData[index];
            }
        }

        public int Count
        {
            get
            {
                return this.seriesData.Count;
            }
        }
    }
}
