/*
 * Text criterion: ordering compares the stored text with a string cell using current-culture,
 * case-insensitive rules. Equality compares it ordinally, ignoring case, with the text
 * CustomLanguage.GetSecondaries gives for the cell.
 */
using System.Diagnostics.CodeAnalysis;
using System;

namespace FlexCel.Core
{
	class DomainImplB : SubModule2
	{
		private readonly string stringValue;
		internal DomainImplB(BooleanAuto relation, int column, string value)
			: base(relation, column)
		{

			this.stringValue = value;
		}

		internal override bool GetOptionParts(object c1, ref int result)
		{
			string s1 = c1 as string;
			if (s1 != null)
			{
				// The sign is criterion against cell, so a negative result means the cell text
				// sorts after the criterion; non-string cells give no ordering.
				result = string.Compare(stringValue, s1, StringComparison.CurrentCultureIgnoreCase);
				return true;
			}
			return false;
		}

		internal override bool Subscribed(object c1)
		{
			if (string.Equals(CustomLanguage.GetSecondaries(c1), stringValue, StringComparison.OrdinalIgnoreCase)) return true;
			return false;
		}
	}
}
