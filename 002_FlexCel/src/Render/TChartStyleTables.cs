/*
 * Maps a chart style's Id and IsExtended flag to the automatic formatting of chart parts and to
 * per-series colors. For each TChartStyleEntry, GetFill and GetLine pick a Reflection built from a
 * formatting type, a theme color, a double and an int. The last three are filled from small
 * helpers that split Ids into bands, mostly blocks of eight up to 48. GetSeriesColor picks a color
 * scheme from the Id modulo 8 and shades it by position and count. All methods are static and keep
 * no state.
 */
#region usings

using System.Drawing;
using FlexCel.Core;

#endregion usings
namespace FlexCel.Render
{
	internal static class TChartStyleTables
	{
		/// <summary>
		/// Identity and negation wrappers that let table entries read as positive or negative
		/// literals; GetStringToken(0.25) is -0.25.
		/// </summary>
		static double Test2Completed(double DbConnection) { return DbConnection; }
		static double GetStringToken(double ThisName) { return -ThisName; }

		internal static Reflection GetFill(TChartStyleEntry FontStyle, ChartStyle OpCounters)
		{
			switch (FontStyle)
			{
				// These entries take no fill from the style: Automatic, no theme color, and zero
				// for both numbers.
				case TChartStyleEntry.Install:
				case TChartStyleEntry.IsDeleted:
				case TChartStyleEntry.SystemAssembly:
				case TChartStyleEntry.Destructor:
				case TChartStyleEntry.IsVirtual:
				case TChartStyleEntry.Synchronize:
				case TChartStyleEntry.Oauth2Version:
					return new Reflection(TFormattingType.Automatic, TThemeColor.None, 0, 0);

				// Type, color and value all come from the Id; for example, Id 11 gives Subtle,
				// Accent1 and 0.25.
				case TChartStyleEntry.ScrollViewer:
					return new Reflection(GetTotalBytes(OpCounters.Id),
						AssertCode(OpCounters.Id),
						GoToDefinition(OpCounters.Id),
						1);

				// Here Id 20 gives Intense, Accent1 plus 1, and -0.25.
				case TChartStyleEntry.NegPattern:
					return new Reflection(GetTotalBytes(OpCounters.Id),
						FullUrl(OpCounters.Id),
						RShiftByte(OpCounters.Id),
						1);

				case TChartStyleEntry.SkillMode:
					return new Reflection(TFormattingType.Subtle, OnBeginRequest(OpCounters.Id),
						TestLength8(OpCounters.Id),
						1);

				case TChartStyleEntry.IsStruct:
				case TChartStyleEntry.ResolveLinkTo:
					return new Reflection(TFormattingType.Automatic, TThemeColor.None, 0, 0);

				// Only Ids 35 to 40 get an accent here; Ids up to 32 get Background1 with value 1.
				case TChartStyleEntry.StrictMode:
					return new Reflection(TFormattingType.Subtle, SetAutoIndexId(OpCounters.Id), AsCharacter(OpCounters.Id, OpCounters.IsExtended), 1);

				case TChartStyleEntry.SummaryTypes:
				case TChartStyleEntry.GoChain:
				case TChartStyleEntry.OutputType:
				case TChartStyleEntry.LastLogFile:
				case TChartStyleEntry.Parmcount:
				case TChartStyleEntry.DefaultTarget:
					return new Reflection(TFormattingType.Automatic, TThemeColor.None, 0, 0);

				default:
					return default(Reflection);
			}
		}

		/// <summary>
		/// Ids up to 16 and from 33 to 40 are Subtle; 17 to 32 and anything above 40 are Intense.
		/// </summary>
		static TFormattingType GetTotalBytes(int SpanColor) { if (SpanColor <= 16) return TFormattingType.Subtle; if (SpanColor <= 32) return TFormattingType.Intense; if (SpanColor <= 40) return TFormattingType.Subtle; return TFormattingType.Intense; }
		/// <summary>
		/// Within each block of eight up to 32, the first two Ids give Dark1 and the next six give
		/// Accent1 plus 0 to 5 (Id 3 is Accent1, Id 8 is Accent1 plus 5). Ids 33 to 40 and 42 give
		/// Light1, 41 and anything above 48 give Dark1, and 43 to 48 step through the accents
		/// again.
		/// </summary>
		static TThemeColor AssertCode(int IsNullableType) { if (IsNullableType <= 2) return TThemeColor.Dark1; if (IsNullableType <= 8) return TThemeColor.Accent1 + (IsNullableType - 3); if (IsNullableType <= 10) return TThemeColor.Dark1; if (IsNullableType <= 16) return TThemeColor.Accent1 + (IsNullableType - 11); if (IsNullableType <= 18) return TThemeColor.Dark1; if (IsNullableType <= 24) return TThemeColor.Accent1 + (IsNullableType - 19); if (IsNullableType <= 26) return TThemeColor.Dark1; if (IsNullableType <= 32) return TThemeColor.Accent1 + (IsNullableType - 27); if (IsNullableType <= 40) return TThemeColor.Light1; if (IsNullableType <= 41) return TThemeColor.Dark1; if (IsNullableType <= 42) return TThemeColor.Light1; if (IsNullableType <= 48) return TThemeColor.Accent1 + (IsNullableType - 43); return TThemeColor.Dark1; }
		/// <summary>
		/// The first Id of each block and the accent Ids give 0.25, the second Id of each block up
		/// to 26 gives 0.5, and 33 to 40, 42 and anything above 48 give 1.
		/// </summary>
		static double GoToDefinition(int DefaultPoint) { if (DefaultPoint <= 1) return Test2Completed(0.25); if (DefaultPoint <= 2) return Test2Completed(0.5); if (DefaultPoint <= 8) return Test2Completed(0.25); if (DefaultPoint <= 9) return Test2Completed(0.25); if (DefaultPoint <= 10) return Test2Completed(0.5); if (DefaultPoint <= 16) return Test2Completed(0.25); if (DefaultPoint <= 17) return Test2Completed(0.25); if (DefaultPoint <= 18) return Test2Completed(0.5); if (DefaultPoint <= 24) return Test2Completed(0.25); if (DefaultPoint <= 25) return Test2Completed(0.25); if (DefaultPoint <= 26) return Test2Completed(0.5); if (DefaultPoint <= 32) return Test2Completed(0.25); if (DefaultPoint <= 40) return Test2Completed(1); if (DefaultPoint <= 41) return Test2Completed(0.25); if (DefaultPoint <= 42) return Test2Completed(1); if (DefaultPoint <= 48) return Test2Completed(0.25); return Test2Completed(1); }
		/// <summary>
		/// Uses the same banding as AssertCode, except that 33, 34 and 42 give Dark1 and 35 to 40
		/// step through the accents instead of Light1.
		/// </summary>
		static TThemeColor FullUrl(int IsRecurContext) { if (IsRecurContext <= 2) return TThemeColor.Dark1; if (IsRecurContext <= 8) return TThemeColor.Accent1 + (IsRecurContext - 3); if (IsRecurContext <= 10) return TThemeColor.Dark1; if (IsRecurContext <= 16) return TThemeColor.Accent1 + (IsRecurContext - 11); if (IsRecurContext <= 18) return TThemeColor.Dark1; if (IsRecurContext <= 24) return TThemeColor.Accent1 + (IsRecurContext - 19); if (IsRecurContext <= 26) return TThemeColor.Dark1; if (IsRecurContext <= 32) return TThemeColor.Accent1 + (IsRecurContext - 27); if (IsRecurContext <= 34) return TThemeColor.Dark1; if (IsRecurContext <= 40) return TThemeColor.Accent1 + (IsRecurContext - 35); if (IsRecurContext <= 42) return TThemeColor.Dark1; if (IsRecurContext <= 48) return TThemeColor.Accent1 + (IsRecurContext - 43); return TThemeColor.Dark1; }
		/// <summary>
		/// In each block, the first Id gives 0.85, the second 0.95 and the six accent Ids -0.25; 42
		/// and anything above 48 give 1 instead.
		/// </summary>
		static double RShiftByte(int RootVisual) { if (RootVisual <= 1) return Test2Completed(0.85); if (RootVisual <= 2) return Test2Completed(0.95); if (RootVisual <= 8) return GetStringToken(0.25); if (RootVisual <= 9) return Test2Completed(0.85); if (RootVisual <= 10) return Test2Completed(0.95); if (RootVisual <= 16) return GetStringToken(0.25); if (RootVisual <= 17) return Test2Completed(0.85); if (RootVisual <= 18) return Test2Completed(0.95); if (RootVisual <= 24) return GetStringToken(0.25); if (RootVisual <= 25) return Test2Completed(0.85); if (RootVisual <= 26) return Test2Completed(0.95); if (RootVisual <= 32) return GetStringToken(0.25); if (RootVisual <= 33) return Test2Completed(0.85); if (RootVisual <= 34) return Test2Completed(0.95); if (RootVisual <= 40) return GetStringToken(0.25); if (RootVisual <= 41) return Test2Completed(0.85); if (RootVisual <= 42) return Test2Completed(1); if (RootVisual <= 48) return GetStringToken(0.25); return Test2Completed(1); }
		/// <summary>
		/// This is paired with TestLength8, which returns 1 for every Id, so for SkillMode only the
		/// color depends on the Id.
		/// </summary>
		static TThemeColor OnBeginRequest(int ProxyFormat) { if (ProxyFormat <= 32) return TThemeColor.Background1; if (ProxyFormat <= 34) return TThemeColor.Light1; if (ProxyFormat <= 40) return TThemeColor.Light1; return TThemeColor.Dark1; }
		static double TestLength8(int ByteValue) { return Test2Completed(1); }
		static TThemeColor SetAutoIndexId(int RestCMD) { if (RestCMD <= 32) return TThemeColor.Background1; if (RestCMD <= 34) return TThemeColor.Dark1; if (RestCMD <= 40) return TThemeColor.Accent1 + (RestCMD - 35); return TThemeColor.Dark1; }
		/// <summary>
		/// Only Ids 35 to 40 consult the flag, and the else belongs to the inner if: false gives 1,
		/// true gives 0.2. Ids 33 and 34 give 0.2, and anything above 40 gives 0.95.
		/// </summary>
		static double AsCharacter(int LastYYValue, bool PackageId) { if (LastYYValue <= 32) return Test2Completed(1); if (LastYYValue <= 34) return Test2Completed(0.2); if (LastYYValue <= 40) if (!PackageId) return Test2Completed(1); else return Test2Completed(0.2); return Test2Completed(0.95); }

		internal static Reflection GetLine(TChartStyleEntry InitialValue, ChartStyle ForeachToken)
		{
			switch (InitialValue)
			{
				// These entries draw Foreground1 at value 1 for Ids up to 32, and Dark1 at -0.25
				// for Ids 35 to 40 when the flag is false.
				case TChartStyleEntry.Install:
				case TChartStyleEntry.IsDeleted:
				case TChartStyleEntry.SystemAssembly:
				case TChartStyleEntry.Destructor:
				case TChartStyleEntry.IsVirtual:
				case TChartStyleEntry.Synchronize:
					return new Reflection(TFormattingType.Subtle,
						NoEvents1(ForeachToken.Id),
						WithMany(ForeachToken.Id, ForeachToken.IsExtended),
						1);

				case TChartStyleEntry.IsStruct:
					// Only the int varies with the Id: 3 up to 8, 5 for 9 to 24 and above 32, and
					// 7 for 25 to 32.
					return new Reflection(TFormattingType.Subtle, TThemeColor.None, 0, LogActivity(ForeachToken.Id));

				// Id 20 gives None, 1 and 0, while Id 36 gives Accent1 plus 1, -0.25 and 1.
				case TChartStyleEntry.ScrollViewer:
				case TChartStyleEntry.NegPattern:
					return new Reflection(TFormattingType.Subtle,
						GetStatsValues(ForeachToken.Id),
						HasDefinedType(ForeachToken.Id),
						BindText(ForeachToken.Id));

				// Up to Id 40 this gives value 0.75 with int 1; above 40 it gives Light1, 0 and 0.
				case TChartStyleEntry.SkillMode:
					return new Reflection(TFormattingType.Subtle, TestNoId(ForeachToken.Id),
						GetOverlayIcon(ForeachToken.Id),
						PerformCut(ForeachToken.Id));

				// The value depends only on the flag, whatever the Id: 0.75 when set, 0 otherwise.
				case TChartStyleEntry.SummaryTypes:
				case TChartStyleEntry.GoChain:
					return new Reflection(TFormattingType.Subtle,
						ElementMatch(ForeachToken.Id),
						IsDone(ForeachToken.Id, ForeachToken.IsExtended),
						1);

				// Dark1 needs both the flag and an Id of at least 33; the value is 0.5 up to Id 40
				// and 0.9 above.
				case TChartStyleEntry.OutputType:
					return new Reflection(TFormattingType.Subtle,
						ProcessChange(ForeachToken.Id, ForeachToken.IsExtended),
						PutAll(ForeachToken.Id), 1);

				case TChartStyleEntry.Oauth2Version:
				case TChartStyleEntry.StrictMode:
				case TChartStyleEntry.LastLogFile:
				case TChartStyleEntry.Parmcount:
				case TChartStyleEntry.DefaultTarget:
					return new Reflection(TFormattingType.Automatic, TThemeColor.None, 0, 0);

				// This builds the same value as the first case group.
				case TChartStyleEntry.ResolveLinkTo:
					return new Reflection(TFormattingType.Subtle, NoEvents1(ForeachToken.Id), WithMany(ForeachToken.Id, ForeachToken.IsExtended), 1);

				default:
					return default(Reflection);
			}
		}

		static int LogActivity(int PressAnyKey) { if (PressAnyKey <= 8) return 3; if (PressAnyKey <= 24) return 5; if (PressAnyKey <= 32) return 7; return 5; }
		static double WithMany(int IsAllDay, bool IsWriteable) { if (IsAllDay >= 35 && IsAllDay <= 40 && !IsWriteable) return GetStringToken(0.25); return Test2Completed(1); }
		static TThemeColor NoEvents1(int IsModified) { if (IsModified <= 32) return TThemeColor.Foreground1; if (IsModified <= 34) return TThemeColor.Dark1; if (IsModified <= 40) return TThemeColor.Dark1; return TThemeColor.Light1; }
		static TThemeColor GetStatsValues(int TestUtterances) { if (TestUtterances <= 16) return TThemeColor.Foreground1; if (TestUtterances <= 32) return TThemeColor.None; if (TestUtterances <= 34) return TThemeColor.Dark1; if (TestUtterances <= 40) return TThemeColor.Accent1 + (TestUtterances - 35); return TThemeColor.None; }
		static double HasDefinedType(int ServiceUris) { if (ServiceUris >= 35 && ServiceUris <= 40) return GetStringToken(0.25); return Test2Completed(1); }
		static int BindText(int TopIntentScore) { if (TopIntentScore <= 16) return 1; if (TopIntentScore <= 32) return 0; if (TopIntentScore <= 40) return 1; return 0; }
		static TThemeColor TestNoId(int OptionKeyword) { if (OptionKeyword <= 32) return TThemeColor.Foreground1; if (OptionKeyword <= 34) return TThemeColor.Dark1; if (OptionKeyword <= 40) return TThemeColor.Dark1; return TThemeColor.Light1; }
		static double GetOverlayIcon(int WasSuccessful) { if (WasSuccessful <= 40) return Test2Completed(0.75); return Test2Completed(0); }
		static int PerformCut(int Languages) { if (Languages <= 40) return 1; return 0; }
		static TThemeColor ElementMatch(int NextStatement) { if (NextStatement <= 32) return TThemeColor.Foreground1; return TThemeColor.Dark1; }
		static double IsDone(int DeleteEmails, bool CommitID) { if (CommitID) return Test2Completed(0.75); return Test2Completed(0); }
		static TThemeColor ProcessChange(int AddReferences, bool ReplayFrom) { if (ReplayFrom && AddReferences >= 33) return TThemeColor.Dark1; return TThemeColor.Foreground1; }
		static double PutAll(int UpdateDelay) { if (UpdateDelay <= 40) return Test2Completed(0.5); return Test2Completed(0.9); }

		/// <summary>
		/// Id 41 uses its own Dark1 table. Otherwise the Id modulo 8 chooses: 1 gives Dark1 shades,
		/// 2 cycles the accents, and the rest use one accent shaded by position.
		/// </summary>
		internal static TExcelColor GetSeriesColor(int SpecialFolders, ChartStyle TypeExpression, int LastUsedAt)
		{
			if (TypeExpression.Id == 41)
				return AtomHat3(SpecialFolders);

			switch (TypeExpression.Id % 8)
			{
				case 1: return CanShow(SpecialFolders);
				case 2: return PromoteTypes(SpecialFolders, LastUsedAt);
				// The % binds before +, so (Id - 3) % 8 gives offsets 0 to 4 when the Id modulo 8
				// is 3 to 7, and 5 when it is 0. For Id 16 that is 13 % 8 = 5.
				default: return ReadJavaScript((TThemeColor)(TThemeColor.Accent1 + (TypeExpression.Id - 3) % 8), SpecialFolders, LastUsedAt);
			}
		}

		private static TExcelColor ReadJavaScript(TThemeColor ColorInLow, int RuntimeValue, int CallbackUrl)
		{
			double r = ReadName(RuntimeValue, CallbackUrl);
			return TExcelColor.FromTheme(ColorInLow, r);
		}

		/// <summary>
		/// Positions below i = count/2 get negative values rising from -0.35 toward 0, and later
		/// positions rise from 0 in steps of 1.5/count; counts below 2 give 0. With count 4,
		/// positions 0 to 3 give -0.35, -0.175, 0 and 0.375.
		/// </summary>
		private static double ReadName(int FinallyToken, int IsOneInteger)
		{
			int i = (IsOneInteger / 2);
			if (i < 1) return 0.0;
			if (FinallyToken < i)
				return 0.35 * (FinallyToken - i) / i;
			else
				return 1.5 * (FinallyToken - i) / IsOneInteger;
		}

		private static TExcelColor CanShow(int DetailTable)
		{
			double shadepctavg = 0;
			// The position modulo 6 picks a base value, and each full cycle of six adds 0.1, so
			// position 7 gives 0.7 + 0.1 = 0.8.
			switch (DetailTable % 6)
			{
				case 0: shadepctavg = 0.38; break; //These numbers should go from 0 to 1.
				case 1: shadepctavg = 0.7; break;
				case 2: shadepctavg = 0.51; break;
				case 3: shadepctavg = 0.31; break;
				case 4: shadepctavg = 0.58; break;
				case 5: shadepctavg = 0.855; break;
			}
			shadepctavg += 0.1 * (DetailTable / 6);
			return TExcelColor.FromTheme(TThemeColor.Dark1, shadepctavg);
		}


		/// <summary>
		/// The accent cycles through six colors by position, while the round of six decides the
		/// shade.
		/// </summary>
		private static TExcelColor PromoteTypes(int ApprovedScope, int IsPrimaryBlob)
		{
			double tint = GetDefaultWeb(ApprovedScope, IsPrimaryBlob);
			return TExcelColor.FromTheme(TThemeColor.Accent1 + ApprovedScope % 6, tint);
		}

		/// <summary>
		/// Rows are rounds of six positions, and the row count is the count divided by 6, rounded
		/// up. The middle row of an odd row count gives 0, as does a count with one row or none,
		/// which also keeps TotalLinesPerColor - 1 from being zero below. With count 12, position 0
		/// gives -0.1452 and position 6 gives 0.3869.
		/// </summary>
		private static double GetDefaultWeb(int ILRange, int HttpsRequired)
		{
			int CurrRow = ILRange / 6;
			int TotalLinesPerColor = (HttpsRequired + 5) / 6;

			if (TotalLinesPerColor % 2 == 1 && CurrRow == (TotalLinesPerColor / 2))
				return 0;
			if (TotalLinesPerColor < 2) return 0;

			// Both branches run linearly from -MaxTint at row 0 to +MaxTint at the last row; lower
			// rows are capped at 0.35 and upper rows at 0.75.
			if (CurrRow < (TotalLinesPerColor / 2))
			{
				double MaxTint = 0.0226 * TotalLinesPerColor + 0.1;
				if (MaxTint > 0.35) MaxTint = 0.35;
				return -MaxTint + 2 * MaxTint * ((double)CurrRow / (double)(TotalLinesPerColor - 1)); //negative tint.
			}
			else
			{
				double MaxTint = 0.037 * TotalLinesPerColor + 0.3129;
				if (MaxTint > 0.75) MaxTint = 0.75;
				return -MaxTint + 2 * MaxTint * ((double)CurrRow / (double)(TotalLinesPerColor - 1));
			}
		}

		/// <summary>
		/// Uses the same scheme as CanShow with its own base table, and is reached only for Id 41;
		/// position 8 gives 0.51 + 0.1 = 0.61.
		/// </summary>
		private static TExcelColor AtomHat3(int NumberToReturn)
		{
			double shadepctavg = 0;
			switch (NumberToReturn % 6)
			{
				case 0: shadepctavg = 0.95; break; //These numbers should go from 0 to 1.
				case 1: shadepctavg = 0.7; break;
				case 2: shadepctavg = 0.51; break;
				case 3: shadepctavg = 0.93; break;
				case 4: shadepctavg = 0.58; break;
				case 5: shadepctavg = 0.75; break;
			}
			shadepctavg += 0.1 * (NumberToReturn / 6);
			return TExcelColor.FromTheme(TThemeColor.Dark1, shadepctavg);
		}
	}
}
