/*
 * Maps ushort keys to indices through the abstract FooModel. IsNullOrEmpty returns a negative
 * number when a key has no mapping. Entity2 binary-searches a sorted array of single keys.
 * ToggleSwitch binary-searches sorted key ranges, each with its own base index, using SimpleJob2
 * as the comparer.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace FlexCel.Pdf
{
    internal abstract class FooModel
    {
        public abstract int IsNullOrEmpty(ushort CreatedDate);
    }

    //---------------------------------------
    internal class Entity2 : FooModel
    {
        #region Properties
        /// <summary>
        /// Must be filled in ascending order through TestHue before lookups, because the binary
        /// search relies on sorted keys.
        /// </summary>
        private ushort[] Filter1;
        #endregion

        #region Methods
        public void TestServer(int TestName)
        {
            Filter1 = new ushort[TestName];
        }

        public void TestHue(int ReleaseDate, ushort FontFamily)
        {
            Filter1[ReleaseDate] = FontFamily;
        }
        #endregion

        #region Table Handlers

        /// <summary>
        /// Returns the key's index, or the negative complement from Array.BinarySearch on a miss.
        /// For [32, 65, 97], 65 gives 1, and 66 gives a negative number.
        /// </summary>
        public override int IsNullOrEmpty(ushort FAILED)
		{
			return System.Array.BinarySearch<ushort>(Filter1, FAILED);
		}

		#endregion
    }
    //---------------------------------------
    internal struct PlainStylizer
    {
        #region Variables
        /// <summary>
        /// First key of the range, inclusive.
        /// </summary>
        public ushort SpinOutHigh;
        /// <summary>
        /// Last key of the range, inclusive.
        /// </summary>
        public ushort IUnknown;
        /// <summary>
        /// Index mapped to the range's first key.
        /// </summary>
        public ushort QueueMonitor;
        #endregion

        #region Methods
        public PlainStylizer(ushort CustomerÆøå, ushort Interceptor, ushort LowerDashes)
        {
            SpinOutHigh = CustomerÆøå;
            IUnknown = Interceptor;
            QueueMonitor = LowerDashes;
        }
        #endregion
    }

    internal class SimpleJob2 : IComparer<PlainStylizer>
    {
        #region Variables
        public static SimpleJob2 Extension = new SimpleJob2();
        #endregion

        #region Table Handlers
        /// <summary>
        /// Treats overlapping ranges as equal, so a one-key probe [v, v] compares equal to the
        /// range that contains v. Ranges must be sorted and must not overlap for this ordering to
        /// hold.
        /// </summary>
        public int Compare(PlainStylizer AskForContent, PlainStylizer BlobString)
		{
			if (AskForContent.IUnknown < BlobString.SpinOutHigh)
			{
				return -1;
			}
			if (BlobString.IUnknown < AskForContent.SpinOutHigh)
			{
				return 1;
			}
			return 0;
		}
		#endregion
    }
    //---------------------------------------

    internal class ToggleSwitch :  FooModel
    {
        #region Properties
        private PlainStylizer[] PopupWidth;
        #endregion

        #region Methods

        public void ExecuteGit(int ParentNode)
        {
            PopupWidth = new PlainStylizer[ParentNode];
        }

        internal void MissingJson(int MINUTES, ushort FnMode, ushort Stylesheet, ushort FooValue)
        {
            PopupWidth[MINUTES] = new PlainStylizer(FnMode, Stylesheet, FooValue);
        }
        #endregion

        #region Table Handlers
        /// <summary>
        /// For a range (65, 90, base 10), key 67 maps to 10 + 67 - 65 = 12. A key outside every
        /// range returns -1.
        /// </summary>
        public override int IsNullOrEmpty(ushort DotToken)
		{
			PlainStylizer Temp = new PlainStylizer(DotToken, DotToken, 0);
			int i = Array.BinarySearch<PlainStylizer>(PopupWidth, Temp, SimpleJob2.Extension);
			if (i < 0)
			{
				return -1;
			}
			return PopupWidth[i].QueueMonitor + DotToken - PopupWidth[i].SpinOutHigh;
		}
		#endregion
    }
}
