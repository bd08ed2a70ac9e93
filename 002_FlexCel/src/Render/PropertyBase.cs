/*
 * Turns a chart style Id, read from ChartStyle, into formatting values. IsMultiContent and
 * StatusOnLeave each switch on a RootContext value and either return a fixed (None, None, 0, 0)
 * TFunctionAndCache or fill one from small Id-range helpers. RuleForEach instead gives a
 * TExcelColor for one item index, using the style Id to pick the colour scheme and a count to
 * spread the shades. The Ids fall mostly in blocks of 8 up to 48, with 33–42 handled as special
 * ranges. Every member is static and stateless, so calls need no order.
 */
using FlexCel.Core;

namespace FlexCel.Render
{
	internal static class PropertyBase
	{
		/// <summary>
		/// Returns its argument unchanged; the helpers pass every positive double through it, while
		/// AllSettings1 supplies the negative ones.
		/// </summary>
		private static double GetStdHandle( double MultipartFactor)
		{
			return MultipartFactor;
		}
		/// <summary>
		/// Negates its argument, so AllSettings1(0.25) yields -0.25; this is the only source of
		/// negative doubles in the lookups below.
		/// </summary>
		private static double AllSettings1( double MapName)
		{
			return -MapName;
		}
		#region IsMultiContent
		/// <summary>
		/// Only LocaleEN, RaiseEventRole, NFileSizeHigh and DbPathDefault build Id-dependent values
		/// with a last argument of 1; every other listed context returns (None, None, 0, 0), and
		/// unlisted values reach the parameterless constructor at the end.
		/// </summary>
		internal static TFunctionAndCache IsMultiContent(RootContext EditCell, ChartStyle CopyElementText)
		{
			switch (EditCell)
			{
				case RootContext.GreaterEqual:
					return new TFunctionAndCache(TFormattingType.None, TThemeColor.None, 0, 0);
				case RootContext.NiCompiler:
					return new TFunctionAndCache(TFormattingType.None, TThemeColor.None, 0, 0);
				case RootContext.Bindings:
					return new TFunctionAndCache(TFormattingType.None, TThemeColor.None, 0, 0);
				case RootContext.ActualPos:
					return new TFunctionAndCache(TFormattingType.None, TThemeColor.None, 0, 0);
				case RootContext.IsDropped:
					return new TFunctionAndCache(TFormattingType.None, TThemeColor.None, 0, 0);
				case RootContext.FaultBlock:
					return new TFunctionAndCache(TFormattingType.None, TThemeColor.None, 0, 0);
				case RootContext.PortCount:
					return new TFunctionAndCache(TFormattingType.None, TThemeColor.None, 0, 0);
				case RootContext.LocaleEN:
					// Example: Id 5 gives ReturnedPtr Subtle (5 <= 16), BaseDefs (TThemeColor)(4 +
					// (5 - 3)) = enum value 6, and TablesByte 0.25.
					return new TFunctionAndCache(ReturnedPtr(CopyElementText.Id), BaseDefs(CopyElementText.Id), TablesByte(CopyElementText.Id), 1);
				case RootContext.RaiseEventRole:
					return new TFunctionAndCache(ReturnedPtr(CopyElementText.Id), RegUrl(CopyElementText.Id), Size1(CopyElementText.Id), 1);
				case RootContext.NFileSizeHigh:
					return new TFunctionAndCache(TFormattingType.Subtle, FirstPreceding(CopyElementText.Id), TestDropIndex(CopyElementText.Id), 1);
				case RootContext.DbPathDefault:
					// The only case in this method that reads IsExtended, which InYear uses just
					// for Ids 35–40.
					return new TFunctionAndCache(TFormattingType.Subtle, SaveNext(CopyElementText.Id), InYear(CopyElementText.Id, CopyElementText.IsExtended), 1);
				case RootContext.ImageIdField:
					return new TFunctionAndCache(TFormattingType.None, TThemeColor.None, 0, 0);
				case RootContext.LocalIndex:
					return new TFunctionAndCache(TFormattingType.None, TThemeColor.None, 0, 0);
				case RootContext.YieldBreak:
					return new TFunctionAndCache(TFormattingType.None, TThemeColor.None, 0, 0);
				case RootContext.Decimal32:
					return new TFunctionAndCache(TFormattingType.None, TThemeColor.None, 0, 0);
				case RootContext.WorkingSet64:
					return new TFunctionAndCache(TFormattingType.None, TThemeColor.None, 0, 0);
				case RootContext.GenericExecute:
					return new TFunctionAndCache(TFormattingType.None, TThemeColor.None, 0, 0);
				case RootContext.TypeMembers:
				case RootContext.Change:
					return new TFunctionAndCache(TFormattingType.None, TThemeColor.None, 0, 0);
				default:
					break;
			}
			// Reached only for RootContext values that no case lists.
			return new TFunctionAndCache();
		}
		/// <summary>
		/// Four bands: Ids up to 16 give Subtle, 17–32 Intense, 33–40 Subtle and anything above 40
		/// Intense; zero and negative Ids fall in the first band.
		/// </summary>
		private static TFormattingType ReturnedPtr( int OfflineAssets)
		{
			if (OfflineAssets <= 16) return TFormattingType.Subtle;
			if (OfflineAssets <= 32) return TFormattingType.Intense;
			if (OfflineAssets <= 40) return TFormattingType.Subtle;
			return TFormattingType.Intense;
		}
		/// <summary>
		/// Up to 32 the Ids repeat a block of 8: the first two positions give Dark1 and the other
		/// six walk enum values 4 to 9, e.g. Id 13 gives 4 + (13 - 11) = 6. Ids 33–40 give Light1,
		/// 41 Dark1, 42 Light1, 43–48 walk 4 to 9 again, and above 48 give Dark1.
		/// </summary>
		private static TThemeColor BaseDefs( int History)
		{
			if (History <= 2) return TThemeColor.Dark1;
			if (History <= 8) return (TThemeColor)(4 + (History - 3));
			if (History <= 10) return TThemeColor.Dark1;
			if (History <= 16) return (TThemeColor)(4 + (History - 11));
			if (History <= 18) return TThemeColor.Dark1;
			if (History <= 24) return (TThemeColor)(4 + (History - 19));
			if (History <= 26) return TThemeColor.Dark1;
			if (History <= 32) return (TThemeColor)(4 + (History - 27));
			if (History <= 40) return TThemeColor.Light1;
			if (History <= 41) return TThemeColor.Dark1;
			if (History <= 42) return TThemeColor.Light1;
			if (History <= 48) return (TThemeColor)(4 + (History - 43));
			return TThemeColor.Dark1;
		}
		/// <summary>
		/// Within each block of 8 up to 32, the second position (2, 10, 18, 26) gives 0.5 and the
		/// rest 0.25. Ids 33–40, 42 and anything above 48 give 1, while 41 and 43–48 give 0.25.
		/// </summary>
		private static double TablesByte( int HasElements)
		{
			if (HasElements <= 1) return GetStdHandle(0.25);
			if (HasElements <= 2) return GetStdHandle(0.5);
			if (HasElements <= 8) return GetStdHandle(0.25);
			if (HasElements <= 9) return GetStdHandle(0.25);
			if (HasElements <= 10) return GetStdHandle(0.5);
			if (HasElements <= 16) return GetStdHandle(0.25);
			if (HasElements <= 17) return GetStdHandle(0.25);
			if (HasElements <= 18) return GetStdHandle(0.5);
			if (HasElements <= 24) return GetStdHandle(0.25);
			if (HasElements <= 25) return GetStdHandle(0.25);
			if (HasElements <= 26) return GetStdHandle(0.5);
			if (HasElements <= 32) return GetStdHandle(0.25);
			if (HasElements <= 40) return GetStdHandle(1);
			if (HasElements <= 41) return GetStdHandle(0.25);
			if (HasElements <= 42) return GetStdHandle(1);
			if (HasElements <= 48) return GetStdHandle(0.25);
			return GetStdHandle(1);
		}
		/// <summary>
		/// Same block pattern as BaseDefs, but 33–40 also follow it (33–34 Dark1, 35–40 enum values
		/// 4 to 9), and 41–42 give Dark1.
		/// </summary>
		private static TThemeColor RegUrl( int AttributeKey)
		{
			if (AttributeKey <= 2) return TThemeColor.Dark1;
			if (AttributeKey <= 8) return (TThemeColor)(4 + (AttributeKey - 3));
			if (AttributeKey <= 10) return TThemeColor.Dark1;
			if (AttributeKey <= 16) return (TThemeColor)(4 + (AttributeKey - 11));
			if (AttributeKey <= 18) return TThemeColor.Dark1;
			if (AttributeKey <= 24) return (TThemeColor)(4 + (AttributeKey - 19));
			if (AttributeKey <= 26) return TThemeColor.Dark1;
			if (AttributeKey <= 32) return (TThemeColor)(4 + (AttributeKey - 27));
			if (AttributeKey <= 34) return TThemeColor.Dark1;
			if (AttributeKey <= 40) return (TThemeColor)(4 + (AttributeKey - 35));
			if (AttributeKey <= 42) return TThemeColor.Dark1;
			if (AttributeKey <= 48) return (TThemeColor)(4 + (AttributeKey - 43));
			return TThemeColor.Dark1;
		}
		/// <summary>
		/// In each block of 8, the first position gives 0.85, the second 0.95 and the other six
		/// -0.25. The exceptions are Id 42, which gives 1, and Ids above 48, which also give 1.
		/// Example: Id 20 passes the 19–24 check and returns AllSettings1(0.25) = -0.25.
		/// </summary>
		private static double Size1( int HasElements)
		{
			if (HasElements <= 1) return GetStdHandle(0.85);
			if (HasElements <= 2) return GetStdHandle(0.95);
			if (HasElements <= 8) return AllSettings1(0.25);
			if (HasElements <= 9) return GetStdHandle(0.85);
			if (HasElements <= 10) return GetStdHandle(0.95);
			if (HasElements <= 16) return AllSettings1(0.25);
			if (HasElements <= 17) return GetStdHandle(0.85);
			if (HasElements <= 18) return GetStdHandle(0.95);
			if (HasElements <= 24) return AllSettings1(0.25);
			if (HasElements <= 25) return GetStdHandle(0.85);
			if (HasElements <= 26) return GetStdHandle(0.95);
			if (HasElements <= 32) return AllSettings1(0.25);
			if (HasElements <= 33) return GetStdHandle(0.85);
			if (HasElements <= 34) return GetStdHandle(0.95);
			if (HasElements <= 40) return AllSettings1(0.25);
			if (HasElements <= 41) return GetStdHandle(0.85);
			if (HasElements <= 42) return GetStdHandle(1);
			if (HasElements <= 48) return AllSettings1(0.25);
			return GetStdHandle(1);
		}
		/// <summary>
		/// Ids up to 32 give Background1; 33–34 and 35–40 both give Light1 through separate checks;
		/// above 40 gives Dark1.
		/// </summary>
		private static TThemeColor FirstPreceding( int ChannelCount)
		{
			if (ChannelCount <= 32) return TThemeColor.Background1;
			if (ChannelCount <= 34) return TThemeColor.Light1;
			if (ChannelCount <= 40) return TThemeColor.Light1;
			return TThemeColor.Dark1;
		}
		/// <summary>
		/// Ignores its argument and always returns 1.
		/// </summary>
		private static double TestDropIndex( int StyleProperty)
		{
			return GetStdHandle(1);
		}
		/// <summary>
		/// Only Ids 35–40 map to an offset colour, enum value 4 + (Id - 35), so 35 gives 4 and 40
		/// gives 9.
		/// </summary>
		private static TThemeColor SaveNext( int OnlyAttributes)
		{
			if (OnlyAttributes <= 32) return TThemeColor.Background1;
			if (OnlyAttributes <= 34) return TThemeColor.Dark1;
			if (OnlyAttributes <= 40) return (TThemeColor)(4 + (OnlyAttributes - 35));
			return TThemeColor.Dark1;
		}
		/// <summary>
		/// The flag matters only for Ids 35–40, where true gives 0.2 and false gives 1. Ids 33–34
		/// always give 0.2, and above 40 gives 0.95.
		/// </summary>
		private static double InYear( int SabbaticalModel, bool NotInYear)
		{
			if (SabbaticalModel <= 32) return GetStdHandle(1);
			if (SabbaticalModel <= 34) return GetStdHandle(0.2);
			if (SabbaticalModel <= 40) return NotInYear ? GetStdHandle(0.2) : GetStdHandle(1);
			return GetStdHandle(0.95);
		}
		#endregion
		#region StatusOnLeave
		/// <summary>
		/// Same switch shape as IsMultiContent with a different table: most contexts give Subtle
		/// with an Id-based colour, and PortCount, DbPathDefault, Decimal32, WorkingSet64 and
		/// GenericExecute give (None, None, 0, 0).
		/// </summary>
		internal static TFunctionAndCache StatusOnLeave(RootContext EditCell, ChartStyle CopyElementText)
		{
			switch (EditCell)
			{
				case RootContext.GreaterEqual:
					return new TFunctionAndCache(TFormattingType.Subtle, GetSerializable(CopyElementText.Id), IsSameValue(CopyElementText.Id, CopyElementText.IsExtended), 1);
				case RootContext.NiCompiler:
					return new TFunctionAndCache(TFormattingType.Subtle, GetSerializable(CopyElementText.Id), IsSameValue(CopyElementText.Id, CopyElementText.IsExtended), 1);
				case RootContext.Bindings:
					return new TFunctionAndCache(TFormattingType.Subtle, GetSerializable(CopyElementText.Id), IsSameValue(CopyElementText.Id, CopyElementText.IsExtended), 1);
				case RootContext.ActualPos:
					return new TFunctionAndCache(TFormattingType.Subtle, GetSerializable(CopyElementText.Id), IsSameValue(CopyElementText.Id, CopyElementText.IsExtended), 1);
				case RootContext.IsDropped:
					return new TFunctionAndCache(TFormattingType.Subtle, GetSerializable(CopyElementText.Id), IsSameValue(CopyElementText.Id, CopyElementText.IsExtended), 1);
				case RootContext.FaultBlock:
					return new TFunctionAndCache(TFormattingType.Subtle, GetSerializable(CopyElementText.Id), IsSameValue(CopyElementText.Id, CopyElementText.IsExtended), 1);
				case RootContext.TypeMembers:
					// The only case whose last argument can exceed 1: IsHTML returns 3, 5 or 7,
					// with colour None and a double of 0.
					return new TFunctionAndCache(TFormattingType.Subtle, TThemeColor.None, 0, IsHTML(CopyElementText.Id));
				case RootContext.LocaleEN:
					// For Ids 17–32 GetShouldCache returns None and LatestTimes returns 0, so
					// these Ids yield Subtle with no colour and a zero last argument.
					return new TFunctionAndCache(TFormattingType.Subtle, GetShouldCache(CopyElementText.Id), Latin1Tables(CopyElementText.Id), LatestTimes(CopyElementText.Id));
				case RootContext.RaiseEventRole:
					return new TFunctionAndCache(TFormattingType.Subtle, GetShouldCache(CopyElementText.Id), Latin1Tables(CopyElementText.Id), LatestTimes(CopyElementText.Id));
				case RootContext.NFileSizeHigh:
					// CanWriteText and NotifyValidewhileReadingChanges share the 40 threshold, so
					// Ids above 40 get 0 and 0 here.
					return new TFunctionAndCache(TFormattingType.Subtle, ReadFromCert(CopyElementText.Id), CanWriteText(CopyElementText.Id), NotifyValidewhileReadingChanges(CopyElementText.Id));
				case RootContext.PortCount:
					return new TFunctionAndCache(TFormattingType.None, TThemeColor.None, 0, 0);
				case RootContext.DbPathDefault:
					return new TFunctionAndCache(TFormattingType.None, TThemeColor.None, 0, 0);
				case RootContext.ImageIdField:
					return new TFunctionAndCache(TFormattingType.Subtle, ReadFromHTML(CopyElementText.Id), ValueOnInstantiate(CopyElementText.Id, CopyElementText.IsExtended), 1);
				case RootContext.LocalIndex:
					return new TFunctionAndCache(TFormattingType.Subtle, ReadFromHTML(CopyElementText.Id), ValueOnInstantiate(CopyElementText.Id, CopyElementText.IsExtended), 1);
				case RootContext.YieldBreak:
					// Here the IsExtended flag picks the colour rather than the double.
					return new TFunctionAndCache(TFormattingType.Subtle, ReplaceByIndex(CopyElementText.Id, CopyElementText.IsExtended), DispParent(CopyElementText.Id), 1);
				case RootContext.Decimal32:
					return new TFunctionAndCache(TFormattingType.None, TThemeColor.None, 0, 0);
				case RootContext.WorkingSet64:
					return new TFunctionAndCache(TFormattingType.None, TThemeColor.None, 0, 0);
				case RootContext.GenericExecute:
					return new TFunctionAndCache(TFormattingType.None, TThemeColor.None, 0, 0);
				case RootContext.Change:
					return new TFunctionAndCache(TFormattingType.Subtle, GetSerializable(CopyElementText.Id), IsSameValue(CopyElementText.Id, CopyElementText.IsExtended), 1);
				default:
					break;
			}
			return new TFunctionAndCache();
		}
		/// <summary>
		/// Ids up to 8 give 3, 9–24 give 5, 25–32 give 7, and anything above 32 falls back to 5.
		/// </summary>
		private static int IsHTML( int ArrowFactor)
		{
			if (ArrowFactor <= 8) return 3;
			if (ArrowFactor <= 24) return 5;
			if (ArrowFactor <= 32) return 7;
			return 5;
		}
		/// <summary>
		/// The result is -0.25 only for Ids 35–40 with the flag false; every other case gives 1.
		/// </summary>
		private static double IsSameValue( int QuickFilterFields, bool IsMatchValue)
		{
			if (QuickFilterFields >= 35 && QuickFilterFields <= 40)
				return IsMatchValue ? GetStdHandle(1) : AllSettings1(0.25);
			return GetStdHandle(1);
		}
		private static TThemeColor GetSerializable( int CaretOperations)
		{
			if (CaretOperations <= 32) return TThemeColor.Foreground1;
			if (CaretOperations <= 34) return TThemeColor.Dark1;
			if (CaretOperations <= 40) return TThemeColor.Dark1;
			return TThemeColor.Light1;
		}
		/// <summary>
		/// Ids 17–32 and above 40 give None; 35–40 give enum values 4 to 9.
		/// </summary>
		private static TThemeColor GetShouldCache( int MetadataMember)
		{
			if (MetadataMember <= 16) return TThemeColor.Foreground1;
			if (MetadataMember <= 32) return TThemeColor.None;
			if (MetadataMember <= 34) return TThemeColor.Dark1;
			if (MetadataMember <= 40) return (TThemeColor)(4 + (MetadataMember - 35));
			return TThemeColor.None;
		}
		private static double Latin1Tables( int GetChildren)
		{
			if (GetChildren >= 35 && GetChildren <= 40)
				return AllSettings1(0.25);
			return GetStdHandle(1);
		}
		/// <summary>
		/// Gives 1 for Ids up to 16 and for 33–40; gives 0 otherwise.
		/// </summary>
		private static int LatestTimes( int ArrowOperations)
		{
			if (ArrowOperations <= 16) return 1;
			if (ArrowOperations <= 32) return 0;
			if (ArrowOperations <= 40) return 1;
			return 0;
		}
		private static TThemeColor ReadFromCert( int TheChart)
		{
			if (TheChart <= 32) return TThemeColor.Foreground1;
			if (TheChart <= 34) return TThemeColor.Dark1;
			if (TheChart <= 40) return TThemeColor.Dark1;
			return TThemeColor.Light1;
		}
		private static double CanWriteText( int IsObjectValue)
		{
			if (IsObjectValue <= 40) return GetStdHandle(0.75);
			return GetStdHandle(0);
		}
		private static int NotifyValidewhileReadingChanges( int ArrowManager)
		{
			if (ArrowManager <= 40) return 1;
			return 0;
		}
		private static TThemeColor ReadFromHTML( int EventTypeName)
		{
			if (EventTypeName <= 32) return TThemeColor.Foreground1;
			return TThemeColor.Dark1;
		}
		/// <summary>
		/// Ignores the Id; only the flag chooses 0.75 or 0.
		/// </summary>
		private static double ValueOnInstantiate( int WaitsList, bool LoadEquals)
		{
			return LoadEquals ? GetStdHandle(0.75) : GetStdHandle(0);
		}
		/// <summary>
		/// Dark1 only when the flag is set and the Id is at least 33; otherwise Foreground1.
		/// </summary>
		private static TThemeColor ReplaceByIndex( int ArrowName, bool MatrixBreaks)
		{
			if (MatrixBreaks && ArrowName >= 33) return TThemeColor.Dark1;
			return TThemeColor.Foreground1;
		}
		private static double DispParent( int ExtendedReceivers)
		{
			if (ExtendedReceivers <= 40) return GetStdHandle(0.5);
			return GetStdHandle(0.9);
		}
		#endregion
		#region RuleForEach
		/// <summary>
		/// Id 41 has its own shade table. For other Ids, Id % 8 == 1 gives Dark1 shades, Id % 8 ==
		/// 2 rotates six colours, and any other remainder uses one colour for all items. That
		/// colour is 4 + ((Id - 3) % 8), since % binds before +, so Id 5 gives 6 and Id 8 gives 4 +
		/// 5 = 9.
		/// </summary>
		internal static TExcelColor RuleForEach(int VTypecastsNeeded, ChartStyle CopyElementText, int TestAsInt32)
		{
			if (CopyElementText.Id == 41)
				return TestAsObjectId(VTypecastsNeeded);

			switch (CopyElementText.Id % 8)
			{
				case 1:
					return TypeResult(VTypecastsNeeded);
				case 2:
					return Test2x3(VTypecastsNeeded, TestAsInt32);
				default:
					return InPlaceDivRem((TThemeColor)(4 + (CopyElementText.Id - 3) % 8), VTypecastsNeeded, TestAsInt32);
			}
		}
		private static TExcelColor InPlaceDivRem( TThemeColor ConnectionPoint, int EADESTreal, int NextStepIndex)
		{
			double l = CastAndInvoke(EADESTreal, NextStepIndex);
			return TExcelColor.FromTheme(ConnectionPoint, l);
		}
		/// <summary>
		/// Splits the count in half. A count below 2 gives 0. Indices below the half rise from
		/// -0.35 toward 0, and later ones rise from 0. Example with count 10, so nEntries is 5:
		/// index 0 gives 0.35 * -5 / 5 = -0.35, index 4 gives -0.07, index 5 gives 0 and index 9
		/// gives 1.5 * 4 / 10 = 0.6.
		/// </summary>
		private static double CastAndInvoke( int ExpirationId, int SoftErrors)
		{
			int nEntries = SoftErrors / 2;
			if (nEntries < 1) return 0;

			if (ExpirationId < nEntries)
				return 0.35 * (ExpirationId - nEntries) / nEntries;

			return 1.5 * (ExpirationId - nEntries) / SoftErrors;
		}
		/// <summary>
		/// The base value repeats every six indices, and each full pass of six adds 0.1. Example:
		/// index 7 gives 0.700 + 0.1 = 0.8.
		/// </summary>
		private static TExcelColor TypeResult( int PromptCount)
		{
			double l = 0;

			switch (PromptCount % 6)
			{
				case 0:
					l = 0.380;
					break;
				case 1:
					l = 0.700;
					break;
				case 2:
					l = 0.510;
					break;
				case 3:
					l = 0.310;
					break;
				case 4:
					l = 0.580;
					break;
				case 5:
					l = 0.855;
					break;

			}
			l += 0.1 * (PromptCount / 6);
			return TExcelColor.FromTheme(TThemeColor.Dark1, l);
		}
		/// <summary>
		/// The colour cycles through enum values 4 to 9 by index % 6, and FindWith sets the shade
		/// for the index's pass.
		/// </summary>
		private static TExcelColor Test2x3( int SheetView, int BaseThemeElementPostfix)
		{
			double l = FindWith(SheetView, BaseThemeElementPostfix);
			return TExcelColor.FromTheme((TThemeColor)(4 + SheetView % 6), l);
		}
		private static double FindWith( int SearchText, int TestMembers)
		{
			// i is the pass through the six rotating colours (Test2x3 picks colour index % 6) and
			// n is the number of passes the count needs. Example: TestMembers = 13 gives n = 3, so
			// indices 0-5 get i = 0, 6-11 get i = 1 and 12 gets i = 2.
			int i = SearchText / 6;
			int n = (TestMembers + 5) / 6;

			if (n % 2 == 1 && i == n / 2) return 0; //the middle color may look strange so we skip it.
			// With an odd n the middle pass already returned 0 above; this also covers n = 0 and n
			// = 1, where no spread is possible.
			if (n < 2) return 0;

			// Earlier passes get a darker spread: dif grows 0.0226 per pass and caps at 0.35 once
			// n is 12 or more. Example: with n = 3, pass 0 returns -(0.0226 * 3 + 0.1) = -0.1678.
			if (i < n / 2)
			{
				double dif = 0.0226 * n + 0.1; if (dif > 0.35) dif = 0.35;
				return -dif + 2 * dif * ((double)i / (n - 1));
			}

			// Later passes use a wider spread that caps at 0.75 from n = 12 on. Example: with n =
			// 3, pass 2 gets dif1 = 0.4239 and returns -0.4239 + 2 * 0.4239 * (2 / 2) = 0.4239.
			double dif1 = 0.037 * n + 0.3129;
			if (dif1 > 0.75) dif1 = 0.75;
			return -dif1 + 2 * dif1 * ((double)i / (n - 1));
		}
		/// <summary>
		/// Same shape as TypeResult with a higher base table, e.g. index 6 gives 0.950 + 0.1 =
		/// 1.05; RuleForEach calls it only for Id 41.
		/// </summary>
		private static TExcelColor TestAsObjectId( int CloseItems)
		{
			double l = 0;

			switch (CloseItems % 6)
			{
				case 0:
					l = 0.950;
					break;
				case 1:
					l = 0.700;
					break;
				case 2:
					l = 0.510;
					break;
				case 3:
					l = 0.930;
					break;
				case 4:
					l = 0.580;
					break;
				case 5:
					l = 0.750;
					break;

			}
			l += 0.1 * (CloseItems / 6);
			return TExcelColor.FromTheme(TThemeColor.Dark1, l);
		}
		#endregion
	}
}
