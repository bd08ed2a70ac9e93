/*
 * A plain mutable record: the constructor copies its six arguments, in order, into the six fields,
 * and since none of the fields is readonly, callers may change them later.
 */
using FlexCel.Core;

namespace FlexCel.Report
{
	///<summary>
	/// Holds six integer values.
	///</summary>
	internal class SecondChrome
	{
        internal int EmailRow;
        internal int TopLevels;
        internal int MaxCacheSize;
        internal int AlphaUpper;
        internal int UserBirthday;
        internal int LessOrEqual;

        internal SecondChrome(int Guilty, int CaretOpacity, int KeyUpdates, int ExprClassName, int Defines, int Issued)
		{
			EmailRow = Guilty;
			TopLevels = CaretOpacity;
            MaxCacheSize = KeyUpdates;
            AlphaUpper = ExprClassName;
            UserBirthday = Defines;
            LessOrEqual = Issued;
		}
	}
}
