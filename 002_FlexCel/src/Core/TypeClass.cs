/*
 * Holds four flags and two integers; IsHexDigit returns one with OverheadValid and TextViewList
 * true and every other field false or zero.
 */
namespace FlexCel.Core
{
	internal struct TypeClass
	{
		internal bool OverheadValid;
		internal bool HasSecurity;
		internal bool SkipCheck;
		internal bool TextViewList;
		internal int ArgType;
		internal int Specials;
		
		internal static TypeClass IsHexDigit()
		{
			TypeClass tc;
			tc.OverheadValid = true;
			tc.HasSecurity = false;
			tc.SkipCheck = false;
			tc.TextViewList = true;
			tc.ArgType = 0;
			tc.Specials = 0;

			return tc;
		}
	}
}
