/*
 * Finds the largest number in a range, across two partial results or in an array, with two shared
 * instances that differ in one flag. When the flag is set, bools and text in range cells also take
 * part, with text counting as 0. ResetColor checks the workbook's Enterprise cache first, keyed by
 * the bounds, the evaluation state and a type that depends on the flag. After a scan it stores the
 * new maximum, but a range with no numbers yields null and is not stored.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Core
{
	internal class SystemSettings: TRangeAggregator
	{
		internal static readonly SystemSettings ActionType = new SystemSettings(false);
		internal static readonly SystemSettings MaxFlushDelay = new SystemSettings(true);

		/// <summary>
		/// When true, range cells holding bools count as numbers and strings count as 0.
		/// GetFakeUser passes its own parameter to TryHandleChar instead of this field.
		/// </summary>
		private readonly bool Persistence1;

		private SystemSettings(bool AdjustDuration)
		{
			Persistence1 = AdjustDuration;
		}

		#region ResetColor
		internal override object ResetColor(TFormulaCellContext EffectiveImplOkay, string LogLevel, int SCPIHandler, int WINE64Manager, int SwitchJob, int DebugPath, int EventWriter, int RectReader, TEvalState WinUIWindow, TEvaluationId KimKeywords)
		{
			SendRunnerPage(ref SCPIHandler, ref WINE64Manager, ref SwitchJob, ref DebugPath, ref EventWriter, ref RectReader);

			double a;
			bool first = true;

			BamlRecordType viewPageCount = new BamlRecordType(SCPIHandler, WINE64Manager, SwitchJob, DebugPath, EventWriter, RectReader, WinUIWindow) { };
			// The two instances cache under different types, so a result found in one mode is
			// never returned for the other.
			var serializedType = Persistence1 ? BuilderBase.MaxCert : BuilderBase.CpuLiterals;
			if (EffectiveImplOkay.Workbook.Enterprise.ParseOnes(serializedType, viewPageCount, out a))
			{
				return a;
			}
			// On a cache miss, first stays true until a number is seen, so the starting a of 0
			// never wins over negative values.
			a = 0;

			for (int c = SCPIHandler; c <= WINE64Manager; c++)
			{
				int rows = EffectiveImplOkay.Workbook.GetRowCount(c);
				for (int r = SwitchJob; r <= DebugPath; r++)
				{
					if (r > rows) break;
					if (WinUIWindow.BracketRegex && EffectiveImplOkay.Workbook.GetRowHidden(c, r)) continue; 
					for (int n = EffectiveImplOkay.Workbook.ColToIndex(c, r, RectReader); n > 0; n--)
					{
						int col = EffectiveImplOkay.Workbook.ColFromIndex(c, r, n);
						if (col > RectReader) continue;
						if (col == 0) continue;

						if (col < EventWriter) break;
						TCellType type;
						TFlxFormulaErrorValue error;
						double cell = EffectiveImplOkay.Workbook.Adjust(c, r, col, n, WinUIWindow, KimKeywords, out type, out error);

						if (error != TFlxFormulaErrorValue.Err)
						{
							if (!WinUIWindow.FormattedText) return error;
							continue;
						}

						// Example with the flag set: cells -5 and "x" give a maximum of 0, since
						// the string becomes 0. Without the flag the string is skipped and the
						// result is -5.
						if (type == TCellType.Bool && Persistence1) type = TCellType.Number;
						if (type == TCellType.String && Persistence1) { cell = 0; type = TCellType.Number;}

						if (type != TCellType.Number) continue;

						if (first || cell > a)
						{
							a = cell;
							first = false;
						}
					}
				}
			}
			// When no number was seen, null is returned and nothing is written to the cache.
			if (first) return null;
			
			EffectiveImplOkay.Workbook.Enterprise.OutputJson3(serializedType, viewPageCount, a);
            return a;
		}

		#endregion

		#region GetFakeUser
		internal override object GetFakeUser(object GetData, object GetUsers, bool AdjustDuration)
		{
			if (GetData is TFlxFormulaErrorValue) return GetData;
			if (GetUsers is TFlxFormulaErrorValue) return GetUsers;

			double val = 0;

			// A null side returns the other side unconverted, and a non-null side that
			// TryHandleChar rejects gives #VALUE!.
			if (GetData != null)
			{
				if (!TParsedToken.TryHandleChar(GetData, out val, AdjustDuration))
					return TFlxFormulaErrorValue.ErrValue;
			}
			else return GetUsers;

			double w = 0;
			if (GetUsers != null)
			{
				if (!TParsedToken.TryHandleChar(GetUsers, out w, AdjustDuration))
					return TFlxFormulaErrorValue.ErrValue;
			}
			else return GetData;

			return Math.Max(val, w);
		}
		#endregion

		#region DoMouseDown
		internal override object DoMouseDown(object[,] NativePullRequest)
		{
			// ret stays null until the first double, so an array with no doubles yields null,
			// matching an empty range.
			object ret = null;
			for (int r = 0; r < NativePullRequest.GetLength(0); r++)
			{
				for (int c = 0; c < NativePullRequest.GetLength(1); c++)
				{
					if (NativePullRequest[r, c] is double)
					{
						double val = (double)NativePullRequest[r, c];
						
						if (ret == null || (double)ret < val)
						{
							ret = val;
						}
					}
				}
			}
			return ret;
		}
		#endregion
	}
}
