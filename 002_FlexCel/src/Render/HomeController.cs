/*
 * Turns a chart style's Id and IsExtended flag into styling values for each SpritePackage kind,
 * and picks theme colors for indexed items. UpdateState and BeginAbortCopy are two switch tables.
 * Each builds a SystemRoles from a formatting type, a theme color, a double and an int, and hands
 * each part to a private helper. The helpers band the Id as 1–8, 9–16, 17–24, 25–32 and 33–40,
 * then 41, 42, 43–48 and above. ErrorInImport separately builds a TExcelColor from an item index,
 * the style and a count. Everything is static and stateless, so calls can come in any order.
 */
using FlexCel.Core;

namespace FlexCel.Render
{
	internal static class HomeController
	{
		/// <summary>
		/// Returns its argument unchanged; the helpers wrap positive constants in it and negated
		/// ones in RemoveTriggers.
		/// </summary>
		private static double RotateRight(double UnderlyingList)
		{
			return UnderlyingList;
		}

		/// <summary>
		/// Negates its argument, so RemoveTriggers(0.25) yields -0.25.
		/// </summary>
		private static double RemoveTriggers(double MappedId)
		{
			return -MappedId;
		}

		internal static SystemRoles UpdateState(SpritePackage AddReferences, ChartStyle RootUsingScope)
		{
			// Kinds that share a result are stacked on one return. Only the four middle cases read
			// the style; the rest return the -1 formatting type with TThemeColor.None, 0.0 and 0.
			switch (AddReferences)
			{
			case SpritePackage.HasQuery:
			case SpritePackage.StartLocation:
			case SpritePackage.FieldsBuilder:
			case SpritePackage.TopLevel:
			case SpritePackage.NewBodyPos:
			case SpritePackage.MaskType:
			case SpritePackage.Layouts:
				return new SystemRoles((TFormattingType)(-1), TThemeColor.None, 0.0, 0);
			case SpritePackage.SecurePrompt:
				return new SystemRoles(Test1x2x2(RootUsingScope.Id), NotifyResumed(RootUsingScope.Id), GetCalendar(RootUsingScope.Id), 1);
			case SpritePackage.ProxyType:
				return new SystemRoles(Test1x2x2(RootUsingScope.Id), TestCNoId(RootUsingScope.Id), SetIndexSize(RootUsingScope.Id), 1);
			case SpritePackage.PendingKeys:
				return new SystemRoles(TFormattingType.Subtle, OnBeginRequest(RootUsingScope.Id), GetPopReceipt(RootUsingScope.Id), 1);
			case SpritePackage.EmptyArray:
				// Only this case passes IsExtended on, to SaveSession.
				return new SystemRoles(TFormattingType.Subtle, AddQueryInputs(RootUsingScope.Id), SaveSession(RootUsingScope.Id, RootUsingScope.IsExtended), 1);
			case SpritePackage.Strong:
			case SpritePackage.FromPositions:
			case SpritePackage.Paths:
			case SpritePackage.ShortInlineR:
			case SpritePackage.BundlePath:
			case SpritePackage.CurComment:
				return new SystemRoles((TFormattingType)(-1), TThemeColor.None, 0.0, 0);
			case SpritePackage.PrevSibling:
			case SpritePackage.Sub2ProperName:
				return new SystemRoles((TFormattingType)(-1), TThemeColor.None, 0.0, 0);
			// Unlisted kinds fall back to default(SystemRoles), not to the -1 value built above.
			default:
				return default(SystemRoles);
			}
		}

		private static TFormattingType Test1x2x2(int HandlerDef)
		{
			// Ids up to 16 and from 33 to 40 give Subtle; 17 to 32 and everything above 40 give
			// Intense.
			if (HandlerDef <= 16)
			{
				return TFormattingType.Subtle;
			}
			if (HandlerDef <= 32)
			{
				return TFormattingType.Intense;
			}
			if (HandlerDef <= 40)
			{
				return TFormattingType.Subtle;
			}
			return TFormattingType.Intense;
		}

		private static TThemeColor NotifyResumed(int ScheduledItems)
		{
			// In each band of eight up to 32, the first two ids give Dark1 and the next six map to
			// underlying values 4 to 9; for example, Id 13 gives 4 + (13 - 11) = 6. Ids 33 to 40
			// and Id 42 give Light1, Id 41 gives Dark1, and 43 to 48 repeat the 4 to 9 ramp.
			if (ScheduledItems <= 2)
			{
				return TThemeColor.Dark1;
			}
			if (ScheduledItems <= 8)
			{
				return (TThemeColor)(4 + (ScheduledItems - 3));
			}
			if (ScheduledItems <= 10)
			{
				return TThemeColor.Dark1;
			}
			if (ScheduledItems <= 16)
			{
				return (TThemeColor)(4 + (ScheduledItems - 11));
			}
			if (ScheduledItems <= 18)
			{
				return TThemeColor.Dark1;
			}
			if (ScheduledItems <= 24)
			{
				return (TThemeColor)(4 + (ScheduledItems - 19));
			}
			if (ScheduledItems <= 26)
			{
				return TThemeColor.Dark1;
			}
			if (ScheduledItems <= 32)
			{
				return (TThemeColor)(4 + (ScheduledItems - 27));
			}
			if (ScheduledItems <= 40)
			{
				return TThemeColor.Light1;
			}
			if (ScheduledItems <= 41)
			{
				return TThemeColor.Dark1;
			}
			if (ScheduledItems <= 42)
			{
				return TThemeColor.Light1;
			}
			if (ScheduledItems <= 48)
			{
				return (TThemeColor)(4 + (ScheduledItems - 43));
			}
			return TThemeColor.Dark1;
		}

		/// <summary>
		/// Returns 0.25 for most ids and 0.5 for the second id of each band. Ids 33 to 40 give
		/// 1.0.
		/// </summary>
		private static double GetCalendar(int JustADecimal)
		{
			// Past 40 the band pattern changes: Id 41 and ids 43 to 48 give 0.25, while Id 42 and
			// anything above 48 give 1.0.
			if (JustADecimal <= 1)
			{
				return RotateRight(0.25);
			}
			if (JustADecimal <= 2)
			{
				return RotateRight(0.5);
			}
			if (JustADecimal <= 8)
			{
				return RotateRight(0.25);
			}
			if (JustADecimal <= 9)
			{
				return RotateRight(0.25);
			}
			if (JustADecimal <= 10)
			{
				return RotateRight(0.5);
			}
			if (JustADecimal <= 16)
			{
				return RotateRight(0.25);
			}
			if (JustADecimal <= 17)
			{
				return RotateRight(0.25);
			}
			if (JustADecimal <= 18)
			{
				return RotateRight(0.5);
			}
			if (JustADecimal <= 24)
			{
				return RotateRight(0.25);
			}
			if (JustADecimal <= 25)
			{
				return RotateRight(0.25);
			}
			if (JustADecimal <= 26)
			{
				return RotateRight(0.5);
			}
			if (JustADecimal <= 32)
			{
				return RotateRight(0.25);
			}
			if (JustADecimal <= 40)
			{
				return RotateRight(1.0);
			}
			if (JustADecimal <= 41)
			{
				return RotateRight(0.25);
			}
			if (JustADecimal <= 42)
			{
				return RotateRight(1.0);
			}
			if (JustADecimal <= 48)
			{
				return RotateRight(0.25);
			}
			return RotateRight(1.0);
		}

		private static TThemeColor TestCNoId(int Sharing)
		{
			// Matches NotifyResumed up to 32, but here the 33 to 40 band follows the same
			// two-Dark1-then-ramp pattern (35 gives 4), and ids 41 and 42 both give Dark1.
			if (Sharing <= 2)
			{
				return TThemeColor.Dark1;
			}
			if (Sharing <= 8)
			{
				return (TThemeColor)(4 + (Sharing - 3));
			}
			if (Sharing <= 10)
			{
				return TThemeColor.Dark1;
			}
			if (Sharing <= 16)
			{
				return (TThemeColor)(4 + (Sharing - 11));
			}
			if (Sharing <= 18)
			{
				return TThemeColor.Dark1;
			}
			if (Sharing <= 24)
			{
				return (TThemeColor)(4 + (Sharing - 19));
			}
			if (Sharing <= 26)
			{
				return TThemeColor.Dark1;
			}
			if (Sharing <= 32)
			{
				return (TThemeColor)(4 + (Sharing - 27));
			}
			if (Sharing <= 34)
			{
				return TThemeColor.Dark1;
			}
			if (Sharing <= 40)
			{
				return (TThemeColor)(4 + (Sharing - 35));
			}
			if (Sharing <= 42)
			{
				return TThemeColor.Dark1;
			}
			if (Sharing <= 48)
			{
				return (TThemeColor)(4 + (Sharing - 43));
			}
			return TThemeColor.Dark1;
		}

		private static double SetIndexSize(int LongCaption)
		{
			// Mirrors TestCNoId's bands: the first id of each band gets 0.85, the second 0.95, and
			// the six ramped ids -0.25. Id 42 breaks the pattern with 1.0, as do ids above 48.
			if (LongCaption <= 1)
			{
				return RotateRight(0.85);
			}
			if (LongCaption <= 2)
			{
				return RotateRight(0.95);
			}
			if (LongCaption <= 8)
			{
				return RemoveTriggers(0.25);
			}
			if (LongCaption <= 9)
			{
				return RotateRight(0.85);
			}
			if (LongCaption <= 10)
			{
				return RotateRight(0.95);
			}
			if (LongCaption <= 16)
			{
				return RemoveTriggers(0.25);
			}
			if (LongCaption <= 17)
			{
				return RotateRight(0.85);
			}
			if (LongCaption <= 18)
			{
				return RotateRight(0.95);
			}
			if (LongCaption <= 24)
			{
				return RemoveTriggers(0.25);
			}
			if (LongCaption <= 25)
			{
				return RotateRight(0.85);
			}
			if (LongCaption <= 26)
			{
				return RotateRight(0.95);
			}
			if (LongCaption <= 32)
			{
				return RemoveTriggers(0.25);
			}
			if (LongCaption <= 33)
			{
				return RotateRight(0.85);
			}
			if (LongCaption <= 34)
			{
				return RotateRight(0.95);
			}
			if (LongCaption <= 40)
			{
				return RemoveTriggers(0.25);
			}
			if (LongCaption <= 41)
			{
				return RotateRight(0.85);
			}
			if (LongCaption <= 42)
			{
				return RotateRight(1.0);
			}
			if (LongCaption <= 48)
			{
				return RemoveTriggers(0.25);
			}
			return RotateRight(1.0);
		}

		private static TThemeColor OnBeginRequest(int KeyNonceStore)
		{
			// Ids 33 and 34 take their own branch but return the same Light1 as 35 to 40.
			if (KeyNonceStore <= 32)
			{
				return TThemeColor.Background1;
			}
			if (KeyNonceStore <= 34)
			{
				return TThemeColor.Light1;
			}
			if (KeyNonceStore <= 40)
			{
				return TThemeColor.Light1;
			}
			return TThemeColor.Dark1;
		}

		private static double GetPopReceipt(int Numeric)
		{
			// Ignores its argument and returns 1.0 for every Id.
			return RotateRight(1.0);
		}

		private static TThemeColor AddQueryInputs(int IntoVariable)
		{
			// Ids 35 to 40 map to underlying values 4 to 9; for example, 37 gives 6.
			if (IntoVariable <= 32)
			{
				return TThemeColor.Background1;
			}
			if (IntoVariable <= 34)
			{
				return TThemeColor.Dark1;
			}
			if (IntoVariable <= 40)
			{
				return (TThemeColor)(4 + (IntoVariable - 35));
			}
			return TThemeColor.Dark1;
		}

		private static double SaveSession(int StringProperty, bool JoinVariable)
		{
			if (StringProperty <= 32)
			{
				return RotateRight(1.0);
			}
			if (StringProperty <= 34)
			{
				return RotateRight(0.2);
			}
			// Only this band reads the flag: false gives 1.0 and true gives 0.2.
			if (StringProperty <= 40)
			{
				if (!JoinVariable)
				{
					return RotateRight(1.0);
				}
				return RotateRight(0.2);
			}
			return RotateRight(0.95);
		}

		internal static SystemRoles BeginAbortCopy(SpritePackage TextEffects, ChartStyle RawBytes)
		{
			// Unlike UpdateState, several cases here compute the fourth argument from the Id
			// instead of fixing it at 1. Sub2ProperName repeats the first group's call exactly.
			switch (TextEffects)
			{
			case SpritePackage.HasQuery:
			case SpritePackage.StartLocation:
			case SpritePackage.FieldsBuilder:
			case SpritePackage.TopLevel:
			case SpritePackage.NewBodyPos:
			case SpritePackage.MaskType:
				return new SystemRoles(TFormattingType.Subtle, PushFront(RawBytes.Id), ExplicitUnsafe(RawBytes.Id, RawBytes.IsExtended), 1);
			case SpritePackage.PrevSibling:
				// The color and the double are fixed at None and 0.0; only the int varies, through
				// DrawShadow.
				return new SystemRoles(TFormattingType.Subtle, TThemeColor.None, 0.0, DrawShadow(RawBytes.Id));
			case SpritePackage.SecurePrompt:
			case SpritePackage.ProxyType:
				return new SystemRoles(TFormattingType.Subtle, Singularize(RawBytes.Id), ImportInt(RawBytes.Id), Initialise(RawBytes.Id));
			case SpritePackage.PendingKeys:
				return new SystemRoles(TFormattingType.Subtle, IsWordBorder(RawBytes.Id), MissingJson(RawBytes.Id), GetCodeBlocks(RawBytes.Id));
			case SpritePackage.Strong:
			case SpritePackage.FromPositions:
				return new SystemRoles(TFormattingType.Subtle, ConcatTrees(RawBytes.Id), GetProxy(RawBytes.Id, RawBytes.IsExtended), 1);
			case SpritePackage.Paths:
				return new SystemRoles(TFormattingType.Subtle, MethodTests(RawBytes.Id, RawBytes.IsExtended), InsertUser(RawBytes.Id), 1);
			case SpritePackage.Layouts:
			case SpritePackage.EmptyArray:
			case SpritePackage.ShortInlineR:
			case SpritePackage.BundlePath:
			case SpritePackage.CurComment:
				return new SystemRoles((TFormattingType)(-1), TThemeColor.None, 0.0, 0);
			case SpritePackage.Sub2ProperName:
				return new SystemRoles(TFormattingType.Subtle, PushFront(RawBytes.Id), ExplicitUnsafe(RawBytes.Id, RawBytes.IsExtended), 1);
			default:
				return default(SystemRoles);
			}
		}

		private static int DrawShadow(int MailSourceType)
		{
			// Ids up to 8 give 3, 9 to 24 give 5, 25 to 32 give 7, and everything above 32 goes
			// back to 5.
			if (MailSourceType <= 8)
			{
				return 3;
			}
			if (MailSourceType <= 24)
			{
				return 5;
			}
			if (MailSourceType <= 32)
			{
				return 7;
			}
			return 5;
		}

		private static double ExplicitUnsafe(int IncludeFiles, bool OrderVersion)
		{
			// Returns -0.25 only when the Id is 35 to 40 and the flag is false; every other
			// combination gives 1.0.
			if (IncludeFiles >= 35 && IncludeFiles <= 40 && !OrderVersion)
			{
				return RemoveTriggers(0.25);
			}
			return RotateRight(1.0);
		}

		private static TThemeColor PushFront(int Param1)
		{
			// Ids 33 to 34 and 35 to 40 are separate branches with the same Dark1 result;
			// IsWordBorder has an identical table.
			if (Param1 <= 32)
			{
				return TThemeColor.Foreground1;
			}
			if (Param1 <= 34)
			{
				return TThemeColor.Dark1;
			}
			if (Param1 <= 40)
			{
				return TThemeColor.Dark1;
			}
			return TThemeColor.Light1;
		}

		private static TThemeColor Singularize(int IsCollapsed)
		{
			// Ids 17 to 32 and above 40 give None, and Initialise returns 0 for exactly those
			// ranges, so the two results stay aligned.
			if (IsCollapsed <= 16)
			{
				return TThemeColor.Foreground1;
			}
			if (IsCollapsed <= 32)
			{
				return TThemeColor.None;
			}
			if (IsCollapsed <= 34)
			{
				return TThemeColor.Dark1;
			}
			if (IsCollapsed <= 40)
			{
				return (TThemeColor)(4 + (IsCollapsed - 35));
			}
			return TThemeColor.None;
		}

		private static double ImportInt(int TargetIdentity)
		{
			// Same range test as ExplicitUnsafe, without the flag.
			if (TargetIdentity >= 35 && TargetIdentity <= 40)
			{
				return RemoveTriggers(0.25);
			}
			return RotateRight(1.0);
		}

		private static int Initialise(int AsLocalTime)
		{
			if (AsLocalTime <= 16)
			{
				return 1;
			}
			if (AsLocalTime <= 32)
			{
				return 0;
			}
			if (AsLocalTime <= 40)
			{
				return 1;
			}
			return 0;
		}

		private static TThemeColor IsWordBorder(int ArrayItemCount)
		{
			if (ArrayItemCount <= 32)
			{
				return TThemeColor.Foreground1;
			}
			if (ArrayItemCount <= 34)
			{
				return TThemeColor.Dark1;
			}
			if (ArrayItemCount <= 40)
			{
				return TThemeColor.Dark1;
			}
			return TThemeColor.Light1;
		}

		private static double MissingJson(int IsSetter)
		{
			// Shares the 40 cutoff with GetCodeBlocks: ids up to 40 give 0.75 and 1, ids above
			// give 0.0 and 0.
			if (IsSetter <= 40)
			{
				return RotateRight(0.75);
			}
			return RotateRight(0.0);
		}

		private static int GetCodeBlocks(int RouteLength)
		{
			if (RouteLength <= 40)
			{
				return 1;
			}
			return 0;
		}

		private static TThemeColor ConcatTrees(int Co2emission)
		{
			if (Co2emission <= 32)
			{
				return TThemeColor.Foreground1;
			}
			return TThemeColor.Dark1;
		}

		private static double GetProxy(int OnceProp, bool Traits)
		{
			// The Id parameter is not read; only the flag chooses between 0.75 and 0.0.
			if (Traits)
			{
				return RotateRight(0.75);
			}
			return RotateRight(0.0);
		}

		private static TThemeColor MethodTests(int RecurringId, bool OutputMode)
		{
			// Dark1 needs both the flag set and an Id of 33 or more; anything else gives
			// Foreground1.
			if (OutputMode && RecurringId >= 33)
			{
				return TThemeColor.Dark1;
			}
			return TThemeColor.Foreground1;
		}

		private static double InsertUser(int ArgumentCount)
		{
			if (ArgumentCount <= 40)
			{
				return RotateRight(0.5);
			}
			return RotateRight(0.9);
		}

		internal static TExcelColor ErrorInImport(int WholeSalePrice, ChartStyle PrivateData, int MainModule)
		{
			// Id 41 is checked first because 41 % 8 is 1, which would otherwise reach Randomize.
			// Id 42 has no special case and goes through % 8 to ReadStream.
			if (PrivateData.Id == 41)
			{
				return TryStart(WholeSalePrice);
			}
			switch (PrivateData.Id % 8)
			{
			case 1:
				return Randomize(WholeSalePrice);
			case 2:
				return ReadStream(WholeSalePrice, MainModule);
			default:
				// For other remainders, (Id - 3) % 8 turns positions 3 to 8 of each band into
				// underlying values 4 to 9; for example, Id 13 gives 4 + 10 % 8 = 6. C# keeps the
				// sign of the remainder, so Id 0 gives 4 + (-3) = 1.
				return TestAssignment((TThemeColor)(4 + (PrivateData.Id - 3) % 8), WholeSalePrice, MainModule);
			}
		}

		private static TExcelColor TestAssignment(TThemeColor IsListening, int WebSiteName, int LocalFileName)
		{
			double tint = EnumMethods(WebSiteName, LocalFileName);
			return TExcelColor.FromTheme(IsListening, tint);
		}

		private static double EnumMethods(int HasChildNodes, int KeepFileOpen)
		{
			// This is integer division, so a count of 7 gives half 3. Counts below 2 make half 0
			// and return a tint of 0 before any division.
			int half = KeepFileOpen / 2;
			if (half < 1)
			{
				return 0.0;
			}
			// Items below the midpoint darken linearly from -0.35 toward 0, and from the midpoint
			// up they lighten by 1.5 times their offset over the full count. With count 10 (half
			// 5), index 0 gives -0.35, index 2 gives -0.21, index 5 gives 0 and index 9 gives 0.6.
			if (HasChildNodes < half)
			{
				return 0.35 * (double)(HasChildNodes - half) / (double)half;
			}
			return 1.5 * (double)(HasChildNodes - half) / (double)KeepFileOpen;
		}

		private static TExcelColor Randomize(int HasUsers)
		{
			double tint = 0.0;
			// The base tint comes from a six-entry table on index % 6, and each full group of six
			// adds 0.1, so index 7 gives 0.7 + 0.1 = 0.8. A negative index gives a negative
			// remainder, matches no case and keeps the base at 0.0.
			switch (HasUsers % 6)
			{
			case 0:
				tint = 0.38;
				break;
			case 1:
				tint = 0.7;
				break;
			case 2:
				tint = 0.51;
				break;
			case 3:
				tint = 0.31;
				break;
			case 4:
				tint = 0.58;
				break;
			case 5:
				tint = 0.855;
				break;
			}
			tint += 0.1 * (double)(HasUsers / 6);
			return TExcelColor.FromTheme(TThemeColor.Dark1, tint);
		}

		private static TExcelColor ReadStream(int NextCommandId, int UrlData)
		{
			double tint = AddToSetEach(NextCommandId, UrlData);
			// index % 6 picks underlying values 4 to 9, so the color cycle repeats every six items
			// and only the tint from AddToSetEach tells the rounds apart.
			return TExcelColor.FromTheme((TThemeColor)(4 + NextCommandId % 6), tint);
		}

		private static double AddToSetEach(int UnsavedValue, int LoggingRules)
		{
			// round is the group of six that holds the index. roundCount is the count divided by
			// six and rounded up, so 19 to 24 items give 4.
			int round = UnsavedValue / 6;
			int roundCount = (LoggingRules + 5) / 6;
			// With 3 rounds (13 to 18 series), round 1 is the middle one, so its tint is exactly
			// 0.
			if (roundCount % 2 == 1 && round == roundCount / 2)
			{
				return 0.0;
			}
			// Catches roundCount 0 or 1, so the later divisions by roundCount - 1 never divide by
			// zero.
			if (roundCount < 2)
			{
				return 0.0;
			}
			if (round < roundCount / 2)
			{
				// The dark range grows by 0.0226 per round and reaches the 0.35 cap at 12 rounds.
				// With 4 rounds it is 0.1904, so round 0 gives -0.1904 and round 1 gives -0.1904 +
				// 0.3808 / 3, about -0.0635.
				double darkRange = 0.0226 * (double)roundCount + 0.1;
				if (darkRange > 0.35)
				{
					darkRange = 0.35;
				}
				return 0.0 - darkRange + 2.0 * darkRange * ((double)round / (double)(roundCount - 1));
			}
			// Upper rounds use the same ramp with a wider range, capped at 0.75 from 12 rounds.
			// With 4 rounds it is 0.4609, so round 2 gives about 0.1536 and round 3 gives 0.4609.
			double lightRange = 0.037 * (double)roundCount + 0.3129;
			if (lightRange > 0.75)
			{
				lightRange = 0.75;
			}
			return 0.0 - lightRange + 2.0 * lightRange * ((double)round / (double)(roundCount - 1));
		}

		private static TExcelColor TryStart(int ItemType)
		{
			double tint = 0.0;
			// Same scheme as Randomize with its own table; ErrorInImport sends only Id 41 here.
			switch (ItemType % 6)
			{
			case 0:
				tint = 0.95;
				break;
			case 1:
				tint = 0.7;
				break;
			case 2:
				tint = 0.51;
				break;
			case 3:
				tint = 0.93;
				break;
			case 4:
				tint = 0.58;
				break;
			case 5:
				tint = 0.75;
				break;
			}
			tint += 0.1 * (double)(ItemType / 6);
			return TExcelColor.FromTheme(TThemeColor.Dark1, tint);
		}
	}
}
