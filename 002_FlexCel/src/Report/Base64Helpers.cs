/*
 * Handles the automatic page break tag, which takes at most two numbers from 0 to 100. Test2142
 * splits the arguments, and the constructor checks them, filling in 20 and 95 when they are
 * missing. AppendLabel copies both numbers onto the JsonScanner after the base handling.
 */
#region Using Directives

using System; using FlexCel.Core;using System.Collections;
using System.Collections.Generic;
using System.Globalization;

#endregion

namespace FlexCel.Report
{
	internal class Base64Helpers: EnumSerializer
	{
		#region FlxCore.Classes.FlxMetroParser implementation
		/// <summary>
		/// Comes from the second argument, with a default of 95.
		/// </summary>
		private readonly int MaxWidth;
		/// <summary>
		/// Comes from the first argument, with a default of 20.
		/// </summary>
		private readonly int TestName;

		internal Base64Helpers(string OptionValue /*not null*/, TOneCellValue ReportTitle /*not null*/, string TextPageFitToWidth /*not null*/ , string TextPageScale):base(OptionValue, TValueType.AutoPageBreaks, -1)
		{
			TestName = PageScale(TextPageFitToWidth, 20, FlxErr.ErrInvalidAutoPageBreaksPercent);
			MaxWidth = PageScale(TextPageScale, 95, FlxErr.ErrInvalidAutoPageBreaksPageScale);
		}

		/// <summary>
		/// A null or empty text gives the default. Any other text is parsed with the invariant
		/// culture and cut to an integer by the cast, so "50.7" gives 50. Text that can't be parsed
		/// becomes -1 and so fails the range check. Any value below 0 or above 100 raises the given
		/// error.
		/// </summary>
		private static int PageScale(string s, int defaultValue, FlxErr error)
		{
			int par;
			if (s == null || s.Length == 0)
				par = defaultValue;
			else
			{
				double i;
				if (QSimReset.PointToPalette(s, CultureInfo.InvariantCulture, out i))
				{
					par = (int)i;
				}
				else par = -1;
				if (par < 0 || par > 100)
				{
					FlxMessages.ThrowException(error, s);
				}
			}

			return par;
		}

		internal static Base64Helpers Test2142(TRichString ExpressionString, TOneCellValue ReportTitle /*not null*/, TRichString PassThrough /*not null*/)
		{
			List<TRichString> Polygon = new List<TRichString>();

			PanoramaGroup.BaseTestMethod(ExpressionString, PassThrough, Polygon);

			// More than two arguments raise ErrTooMuchArgs. Arguments that are not given become
			// null and so take their defaults.
			if (Polygon.Count > 2) FlxMessages.ThrowException(FlxErr.ErrTooMuchArgs, ExpressionString);

			string ml;
			if (Polygon.Count >= 1)
				ml = FlexCel.Core.RavenSnapshot.AssertHelper(Polygon[0]);
			else
				ml =null;

			string mr;
			if (Polygon.Count >= 2)
				mr = FlexCel.Core.RavenSnapshot.AssertHelper(Polygon[1]);
			else
				mr = null;

			return new Base64Helpers(ExpressionString.ToString(), ReportTitle, ml, mr);
		}

		/// <summary>
		/// The base handling runs first; the two numbers are then written to NextInLML and
		/// ClassToken.
		/// </summary>
		protected override void AppendLabel(int RowOffset, int ColOffset, int CountRow, int CountCol, JsonScanner proc)
		{            
			base.AppendLabel(RowOffset, ColOffset, CountRow, CountCol, proc);
			proc.NextInLML = TestName;
			proc.ClassToken = MaxWidth;
		}
		#endregion
	}
}
