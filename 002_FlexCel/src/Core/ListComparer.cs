/*
 * Collects doubles in a private list. Values can be appended one at a time or copied over from
 * another ListComparer, read by index or as a count, sorted in place and copied out as an array.
 */
#nullable enable

using System.Collections.Generic;

namespace FlexCel.Core
{
    /// <summary>
    /// A double list that can be sorted on demand.
    /// </summary>
	class ListComparer
	{
        readonly List<double> Errors;
		public ListComparer()
		{
            Errors = new List<double>();
		}

        /// <summary>
        /// Returns a copy, so later additions or sorting do not change the returned array.
        /// </summary>
        public double[] GetLastEpoch()
        {
            return Errors.ToArray();
        }

		public void CreateCodeWiki(double ObjectsLoaded)
		{
            Errors.Add(ObjectsLoaded);
		}

        public void WithMessage(ListComparer MyName)
        {
            Errors.AddRange(MyName.Errors);
        }

		public double this[int StrokeShape]
		{
			get 
			{
                return Errors[StrokeShape];
			}
		}

        public int CopiedFiles
        {
            get
            {
                return Errors.Count;
            }
        }

        /// <summary>
        /// Sorts ascending in place, so values read by index afterwards follow the sorted order.
        /// </summary>
        public void TestSafeMode()
        {
            Errors.Sort();
        }
	}
}
