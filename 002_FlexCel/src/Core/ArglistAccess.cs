/*
 * Orders two cell values for sorting. Both are first normalized by
 * TExcelTypes.ConvertToAllowedObject. Nulls sort after everything else, and error values sort
 * after other non-null values, with errors ordered among themselves by their numeric code. Any
 * other pair goes to CountComparer.GetSetter. AliasManager simply pairs two strings.
 */
using System;
using System.Runtime.CompilerServices;

namespace FlexCel.Core
{
	internal class ArglistAccess : System.Collections.IComparer 
	{
		/// <summary>
		/// The two shared instances differ only in the flag handed to ConvertToAllowedObject for
		/// both values.
		/// </summary>
		internal static readonly ArglistAccess Rmeove = new ArglistAccess(false);
		internal static readonly ArglistAccess Calltype = new ArglistAccess(true);

		private const TFlxFormulaErrorValue NoError = (TFlxFormulaErrorValue)255;

		private readonly bool UncheckedState;

		internal ArglistAccess(bool UncheckedState)
		{
			this.UncheckedState = UncheckedState;
		}

		#region IComparer Members

		public int Compare(object value1, object value2)
		{
			value1 = TExcelTypes.ConvertToAllowedObject(value1, UncheckedState);
			value2 = TExcelTypes.ConvertToAllowedObject(value2, UncheckedState);

			if (value1 == null)
			{
				if (value2 == null) return 0;
				else return 1;
			}

			if (value2 == null)
			{
				return -1;
			}

			if (value1 is  TFlxFormulaErrorValue)
			{
				if (value2 is  TFlxFormulaErrorValue) return ((int)value1).CompareTo((int)value2);
				else return 1;
			}

			if (value2 is  TFlxFormulaErrorValue)
			{
				return -1;
			}


			TFlxFormulaErrorValue c2;
			int Result = CountComparer.GetSetter(value1, value2, out c2);
			// GetSetter's result is used only when it reports no error; otherwise the pair counts
			// as equal.
			if (c2 == NoError) return Result;
			return 0;

		}

		#endregion
	}




	internal struct AliasManager
	{
		internal string ActionEnded;
		internal string LocalEnvVar;

		internal AliasManager(string first, string second)
		{
			this.ActionEnded = first;
			this.LocalEnvVar = second;
		}
	}

}
