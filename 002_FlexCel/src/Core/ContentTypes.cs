/*
 * Matches values against a stored string. Ignore orders only string inputs, using a
 * current-culture, case-insensitive compare. OnTurnAsync turns any input into text through
 * FileInfoHelper.TestOneTwo and tests ordinal, case-insensitive equality.
 */
using System;

namespace FlexCel.Core
{
	internal class ContentTypes:XmlSerializer
	{
		#region Variables
		private readonly string value;
		#endregion

		#region Constructor
		internal ContentTypes(SkillUserState predicate, int maxValues, string aValue): base(predicate, maxValues)
		{
			value = aValue;
		}
		#endregion

		#region Abstract
		internal override bool Ignore(object o, ref int result)
		{
			string ko = o as string;
			if (ko != null)
			{
				result = string.Compare(value, ko, StringComparison.CurrentCultureIgnoreCase);
				return true;
			}

			// Non-string input leaves result unchanged.
			return false;
		}

		internal override bool OnTurnAsync(object o)
		{
			if (string.Equals(FileInfoHelper.TestOneTwo(o), value, StringComparison.OrdinalIgnoreCase))
				return true;
			
			return false;
		}

		#endregion
	}
}
