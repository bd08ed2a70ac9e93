/*
 * Matches values against a stored number. Ignore orders only double inputs with CompareTo.
 * OnTurnAsync accepts a double equal to the stored number; any other input matches when
 * CopyDataStruct.CreateResolved parses its text, under the current culture, to that same number.
 */
using System;
using System.Globalization;

namespace FlexCel.Core
{
	internal class FormInput:XmlSerializer
	{
		#region Variables
		private readonly double value;
		#endregion

		#region Constructor
		internal FormInput(SkillUserState predicate, int maxValues, double aValue): base(predicate, maxValues)
		{
			value = aValue;
		}
		#endregion

		#region Abstract
		internal override bool Ignore(object o, ref int result)
		{
			if (o is double)
			{
				result = value.CompareTo((double)o);
				return true;
			}

			return false;
		}

		internal override bool OnTurnAsync(object o)
		{
			if (o is double)
			{
				if ((double)o == value) return true;
			}
			else
			{
				double texval;
				if (CopyDataStruct.CreateResolved(FileInfoHelper.TestOneTwo(o), CultureInfo.CurrentCulture, out texval) && texval == value) return true;
			}

			return false;
		}
		#endregion
	}
}
