using System;

namespace FlexCel.Core
{
	/// <summary>
	/// Criteria test against a plain text: what TSpecialFunctions.ToSByte makes of a criteria value
	/// that is no number, boolean or error, when wildcards are not wanted.
	/// </summary>
	internal class Type1Point3 : SpecBaseBase
	{
		private readonly string FText;

		internal Type1Point3(HoganSettings op, int relativeRow, string text)
			: base(op, relativeRow)
		{
			FText = text;
		}

		/// <summary>
		/// An ordered comparison is culture-aware and ignores case.
		/// </summary>
		internal override bool Loader(object value, ref int result)
		{
			string s = value as string;
			if (s != null)
			{
				result = string.Compare(FText, s, StringComparison.CurrentCultureIgnoreCase);
				return true;
			}

			return false;
		}

		/// <summary>
		/// An equality test is an ordinal match that ignores case.
		/// </summary>
		internal override bool ConvertPath(object s)
		{
			return string.Equals(ReactiveList.ValueToText(s), FText, StringComparison.OrdinalIgnoreCase);
		}
	}
}
