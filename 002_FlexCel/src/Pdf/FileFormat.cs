/*
 * Holds five unsigned 32-bit values and sorts by ItemsSource alone, so instances differing only in
 * other fields compare equal; a null or non-FileFormat argument makes CompareTo return -1.
 */
using System;

namespace FlexCel.Pdf
{
	internal class FileFormat : IComparable
	{
		internal UInt32 Hashtag;
		internal UInt32 ItemsSource;
		internal UInt32 Prepayment;
		internal UInt32 AssemblyLinked;
		internal UInt32 Layouts;
		internal FileFormat(UInt32 ILRange, UInt32 WTimeout, UInt32 DbType, UInt32 XamlSource, UInt32 Progress)
		{
			Hashtag = ILRange;
			ItemsSource = WTimeout;
			Prepayment = DbType;
			AssemblyLinked = XamlSource;
			Layouts = Progress;
		}

		#region IComparable Members

		public int CompareTo(object obj)
		{
			FileFormat tie = obj as FileFormat;
			if (tie == null) return -1;

			return ItemsSource.CompareTo(tie.ItemsSource);
		}

		#endregion
	}
}
