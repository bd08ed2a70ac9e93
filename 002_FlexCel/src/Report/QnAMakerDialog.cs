/*
 * Configures automatic page breaks. StartOf reads up to two arguments, a maximum percent and a
 * page scale. ParsePercent checks each one against 0 to 100 and uses 20 and 95 when it is missing.
 * DumpOptions copies both values into the execution state after the base output.
 */
using System;
using System.Globalization;
using FlexCel.Core;
using FlexCel.Render;
using FlexCel.XlsAdapter;
using System.Diagnostics.CodeAnalysis;

namespace FlexCel.Report
{
	#region QnAMakerDialog
	internal class QnAMakerDialog: ResolveOptions 
	{
		#region Private
        private readonly int maxPercent = 0;
		private readonly int pageScale = 0;

		internal QnAMakerDialog(string fieldName, TOneCellValue columnExpresion, string maxPercent, string pageScale)
            : base(fieldName, TValueType.AutoPageBreaks, -1)
        {
            this.maxPercent = ParsePercent(maxPercent, 20, FlxErr.ErrInvalidAutoPageBreaksPercent);
			this.pageScale = ParsePercent(pageScale, 95, FlxErr.ErrInvalidAutoPageBreaksPageScale);
        }

		/// <summary>
		/// Null or empty input gives the default d. Otherwise the number is parsed with the
		/// invariant culture and truncated, so "33.9" gives 33. Results below 0 or above 100 are
		/// reported with error m.
		/// </summary>
		private static int ParsePercent(string u, int d, FlxErr m)
		{
			int res = -1;
			if (u == null || u.Length == 0)
				res = d;
			else
			{
				double dres = 0;
				if (SearchMode.RestartProcess(u, CultureInfo.InvariantCulture, out dres))
					res = (int)dres;
				else
					FlxMessages.ThrowException(m, 
						u);
			}
			if (res < 0 || res > 100)
				FlxMessages.ThrowException(m, 
					u);
			return res;
		}

		internal static QnAMakerDialog StartOf(TRichString options, TOneCellValue columnExpresion, TRichString data)
		{
			System.Collections.Generic.List<TRichString> list = new System.Collections.Generic.List<TRichString>();
			TextboxHelper.DelayedRaise(options, data, list);
			// More than two arguments is an error; missing arguments stay null and fall back to
			// the defaults.
			if (list.Count > 2)
				FlxMessages.ThrowException(FlxErr.ErrTooMuchArgs, options);

			string maxPercent;
			if (list.Count < 1) maxPercent = null;
			else maxPercent = Native32.LastSearch2(list[0]);

			string pageScale;
			if (list.Count < 2) pageScale = null;
			else pageScale = Native32.LastSearch2(list[1]);

			return new QnAMakerDialog(options.ToString(), columnExpresion, maxPercent, pageScale);
		}
		#endregion

		protected override void DumpOptions(int x, int y, int top, int right, ExecutionState state)
		{
			base.DumpOptions(x, y, top, right, state);
			state.LogimelnoTrale = this.maxPercent;
			state.Pencil = this.pageScale;
		}
	}
	#endregion

}
