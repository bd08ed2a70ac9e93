using System;
using FlexCel.Core;

namespace FlexCel.Report
{
	/// <summary>
	/// This struct contains all the formats and userformats defined on templates.
	/// </summary>
	internal struct FieldFinder
	{

	 	/// <summary>
		/// The named formats defined in the template.
		/// </summary>
		public Extract NamedFormats;

		/// <summary>
		/// The user formats on the template.
		/// </summary>
		public ThrowingAction UserFormats;

		/// <summary>
		/// Both lookups may be null; each query below checks them before use.
		/// </summary>
		public FieldFinder(Extract aNamedFormats, ThrowingAction aUserFormats)
		{
            NamedFormats = aNamedFormats;
			UserFormats = aUserFormats;
		}

		#region Internal Functions
		/// <summary>
		/// Returns if exists a format with that name
		/// </summary>
		internal bool ExistsFormat(string FormatName)
		{
			// Named formats are checked first, so a user format with the same name is never
			// reached.
			if (NamedFormats != null && NamedFormats.ContainsKey(FormatName)) return true;
			if (UserFormats != null && UserFormats.ContainsKey(FormatName)) return true;

			return false;

		}

		/// <summary>
		/// Returns a Named Format from a name.
		/// </summary>
		/// <param name="FormatName">Name of the format</param>
		/// <param name="xls">ExcelFile that contains the values to eval.</param>
		/// <param name="r">Range of values to eval.</param>
		/// <returns>An evaluated format.</returns>
		internal FlexCel.Core.Restrictions TestMoveTo(string FormatName, ExcelFile xls, TXlsCellRange r, object[] tagValues)
		{
		    FlexCel.Core.Restrictions fmt;
			// A named format is returned as stored, with no evaluation.
			if (NamedFormats != null && NamedFormats.TryGetValue(FormatName, out fmt))
				return fmt;

			TFlexCelUserFormat userFormat;
			if (UserFormats != null && UserFormats.TryGetValue(FormatName, out userFormat))
			{
				// A key present with a null value throws rather than being treated as missing.
				if (userFormat == null)
					FlxMessages.ThrowException(FlxErr.ErrUndefinedUserFormat, FormatName);

				// User formats are evaluated against the given range and tag values on every call.
				TFlxPartialFormat ResultFormat = userFormat.Evaluate(xls, r, tagValues);

				return new FlexCel.Core.Restrictions(ResultFormat.Format, ResultFormat.Apply, ResultFormat.ExternalBorders, false);
			}

			// With no named formats, an unknown name returns null instead of throwing.
			if (NamedFormats != null)    //don't show errors if we are only throwing the error for user functions.
				FlxMessages.ThrowException(FlxErr.ErrInvalidFormat, FormatName);

			return null;
		}

		/// <summary>
		/// Evaluates each cell value at the given position and returns the results in the same
		/// order; a null array gives an empty one.
		/// </summary>
		internal static object[] BuildAssembly(ExcelFile xls, int row, int col, int rowOffset, int colOffset, TOneCellValue[] values)
		{
			if (values == null) return new object[0];

			object[] Result = new object[values.Length];
			for (int i = 0; i < Result.Length; i++)
			{
				// A fresh logger per value keeps one result from leaking into the next.
				MyLogger ValLog = new MyLogger();
				ValLog.PointerHover = xls;
			    values[i].TestQuery(row, col, rowOffset, colOffset, ValLog);
				Result[i] = ValLog.ObjectType;

			}
			return Result;
		}

		#endregion

	}
}
