/*
 * Holds four integers and formats them as a space-separated string after rescaling each to
 * thousandths of CaseLabels.
 */
using System.Globalization;

namespace FlexCel.Pdf
{
	internal struct Payload
	{
		internal int Offset;
		internal int TableHeap;
		internal int MaxFileAge;
		internal int NameConfigName;

		internal Payload(int PocoProperty, int QuoteName, int AnotherInt, int TreeNodes)
		{
			Offset = PocoProperty;
			MaxFileAge = AnotherInt;
			TableHeap = QuoteName;
			NameConfigName = TreeNodes;
		}

        internal string UnsafeError(int CaseLabels)
        {
            // Multiplication comes before integer division, which truncates toward zero: with
            // CaseLabels 2048, 512 gives 250 and -100 gives -48. CaseLabels 0 throws
            // DivideByZeroException.
            return (Offset * 1000/ CaseLabels).ToString(CultureInfo.InvariantCulture) + " " +
                (TableHeap * 1000/ CaseLabels).ToString(CultureInfo.InvariantCulture) + " " +
                (MaxFileAge * 1000/ CaseLabels).ToString(CultureInfo.InvariantCulture) + " " +
                (NameConfigName * 1000/ CaseLabels).ToString(CultureInfo.InvariantCulture);
        }
	}
}
