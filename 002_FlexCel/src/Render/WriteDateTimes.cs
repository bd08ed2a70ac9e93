/*
 * Picks theme colors, factors and integer values for a ChartStyle from its numeric Id, and builds
 * a shaded TExcelColor for one position out of a count. GetPoints7 and ZoomToSpan each switch on
 * an AcceptElement value and build a ListBlockItem from private helpers that split the Id into
 * ranges. Several helpers work in blocks of eight Ids: the first one or two Ids of a block take
 * Dark1 or a fixed factor, and the remaining six walk the accents from FirstAccent. Ids above 32
 * usually follow separate rules. WriteDateTimes uses Id 41 and Id % 8 to choose a shading scheme,
 * and every scheme ends in TExcelColor.FromTheme. All methods are static and share only the
 * FirstAccent constant, so no call order is required.
 */
using FlexCel.Core;

namespace FlexCel.Render
{
	internal static class MenuButton
	{
		public static void TestVersion12(byte[] IsSharedKey, IFlxGraphics SiteUrl)
		{
		}
	}

	internal static class SomeViewModel
	{
		/// <summary>
		/// Base of the six-color accent run: helpers add an offset of 0 to 5, which yields enum
		/// values 4 through 9, so FirstAccent + 2 is the third of them.
		/// </summary>
		private const TThemeColor FirstAccent = (TThemeColor)4;

		/// <summary>
		/// Returns its argument unchanged; the helpers send their non-negative factors through it
		/// and the negative ones through TestSetByName.
		/// </summary>
		private static double IsMacro(double DefaultIntent)
		{
			return DefaultIntent;
		}

		/// <summary>
		/// Negates its argument, so TestSetByName(0.25) yields -0.25.
		/// </summary>
		private static double TestSetByName(double FormattingMode)
		{
			return -FormattingMode;
		}

		#region Item
		/// <summary>
		/// Elements with no styling get formatting type -1, TThemeColor.None and zeros. Command,
		/// ElseIf, HeapList and ArgTypes take their color and factor from Id-driven helpers and end
		/// with 1. Any other value gets a default-constructed ListBlockItem.
		/// </summary>
		internal static ListBlockItem GetPoints7(AcceptElement OptionalList, ChartStyle Frames)
		{
			switch (OptionalList)
			{
				case AcceptElement.Unwrappers:
				case AcceptElement.ScrollOffset:
				case AcceptElement.OldGossip:
				case AcceptElement.KeywordsVar:
				case AcceptElement.Chunks:
				case AcceptElement.FilterType:
				case AcceptElement.ExternalUrl:
					return new ListBlockItem((TFormattingType)(-1), TThemeColor.None, 0, 0);
				case AcceptElement.Command:
					// Example Id 5: ToAbsoluteUrl gives Subtle, ParseLineRange gives FirstAccent +
					// 2 and DivisionByZero gives 0.25.
					return new ListBlockItem(ToAbsoluteUrl(Frames.Id), ParseLineRange(Frames.Id), DivisionByZero(Frames.Id), 1);
				case AcceptElement.ElseIf:
					return new ListBlockItem(ToAbsoluteUrl(Frames.Id), CreateComplete(Frames.Id), SetDocumentId(Frames.Id), 1);
				case AcceptElement.HeapList:
					return new ListBlockItem(TFormattingType.Subtle, CredWrite(Frames.Id), HybridGcd(Frames.Id), 1);
				case AcceptElement.ArgTypes:
					// ArgTypes is the only case here that passes IsExtended, and TestFunction only
					// reads it for Ids 35 to 40.
					return new ListBlockItem(TFormattingType.Subtle, ReadChars(Frames.Id), TestFunction(Frames.Id, Frames.IsExtended), 1);
				case AcceptElement.Arity:
				case AcceptElement.ChunkUpper:
				case AcceptElement.Length:
				case AcceptElement.SwitchListType:
				case AcceptElement.DoubleOBjN:
				case AcceptElement.NewLineChars:
					return new ListBlockItem((TFormattingType)(-1), TThemeColor.None, 0, 0);
				case AcceptElement.ProjectionId:
				case AcceptElement.Continuous:
					return new ListBlockItem((TFormattingType)(-1), TThemeColor.None, 0, 0);
				default:
					return new ListBlockItem();
			}
		}

		/// <summary>
		/// Alternates by range: up to 16 Subtle, 17 to 32 Intense, 33 to 40 Subtle, above 40
		/// Intense; zero and negatives fall in the first branch.
		/// </summary>
		private static TFormattingType ToAbsoluteUrl(int Discount)
		{
			if (Discount <= 16)
			{
				return TFormattingType.Subtle;
			}
			else if (Discount <= 32)
			{
				return TFormattingType.Intense;
			}
			else if (Discount <= 40)
			{
				return TFormattingType.Subtle;
			}
			else
			{
				return TFormattingType.Intense;
			}
		}

		/// <summary>
		/// Up to 32, each block of eight gives Dark1 for its first two Ids and accents 0 to 5 for
		/// the last six, e.g. Id 13 gives FirstAccent + 2. Ids 33 to 40 and 42 give Light1, 41
		/// gives Dark1, 43 to 48 repeat the accent pattern, and anything above 48 gives Dark1.
		/// </summary>
		private static TThemeColor ParseLineRange(int SomeCoolValues)
		{
			if (SomeCoolValues <= 2)
			{
				return TThemeColor.Dark1;
			}
			else if (SomeCoolValues <= 8)
			{
				return FirstAccent + (SomeCoolValues - 3);
			}
			else if (SomeCoolValues <= 10)
			{
				return TThemeColor.Dark1;
			}
			else if (SomeCoolValues <= 16)
			{
				return FirstAccent + (SomeCoolValues - 11);
			}
			else if (SomeCoolValues <= 18)
			{
				return TThemeColor.Dark1;
			}
			else if (SomeCoolValues <= 24)
			{
				return FirstAccent + (SomeCoolValues - 19);
			}
			else if (SomeCoolValues <= 26)
			{
				return TThemeColor.Dark1;
			}
			else if (SomeCoolValues <= 32)
			{
				return FirstAccent + (SomeCoolValues - 27);
			}
			else if (SomeCoolValues <= 40)
			{
				return TThemeColor.Light1;
			}
			else if (SomeCoolValues <= 41)
			{
				return TThemeColor.Dark1;
			}
			else if (SomeCoolValues <= 42)
			{
				return TThemeColor.Light1;
			}
			else if (SomeCoolValues <= 48)
			{
				return FirstAccent + (SomeCoolValues - 43);
			}
			else
			{
				return TThemeColor.Dark1;
			}
		}

		/// <summary>
		/// Same block layout: up to 32, the first Id of a block gives 0.25, the second 0.5 and the
		/// other six 0.25. Ids 33 to 40, 42 and above 48 give 1, while 41 and 43 to 48 give 0.25.
		/// </summary>
		private static double DivisionByZero(int GetSnapshot)
		{
			if (GetSnapshot <= 1)
			{
				return IsMacro(0.25);
			}
			else if (GetSnapshot <= 2)
			{
				return IsMacro(0.5);
			}
			else if (GetSnapshot <= 8)
			{
				return IsMacro(0.25);
			}
			else if (GetSnapshot <= 9)
			{
				return IsMacro(0.25);
			}
			else if (GetSnapshot <= 10)
			{
				return IsMacro(0.5);
			}
			else if (GetSnapshot <= 16)
			{
				return IsMacro(0.25);
			}
			else if (GetSnapshot <= 17)
			{
				return IsMacro(0.25);
			}
			else if (GetSnapshot <= 18)
			{
				return IsMacro(0.5);
			}
			else if (GetSnapshot <= 24)
			{
				return IsMacro(0.25);
			}
			else if (GetSnapshot <= 25)
			{
				return IsMacro(0.25);
			}
			else if (GetSnapshot <= 26)
			{
				return IsMacro(0.5);
			}
			else if (GetSnapshot <= 32)
			{
				return IsMacro(0.25);
			}
			else if (GetSnapshot <= 40)
			{
				return IsMacro(1);
			}
			else if (GetSnapshot <= 41)
			{
				return IsMacro(0.25);
			}
			else if (GetSnapshot <= 42)
			{
				return IsMacro(1);
			}
			else if (GetSnapshot <= 48)
			{
				return IsMacro(0.25);
			}
			else
			{
				return IsMacro(1);
			}
		}

		/// <summary>
		/// Matches ParseLineRange through Id 32, but the block pattern continues for 33 to 40 (33
		/// and 34 Dark1, 35 to 40 accents), and 41 and 42 both give Dark1.
		/// </summary>
		private static TThemeColor CreateComplete(int Printer)
		{
			if (Printer <= 2)
			{
				return TThemeColor.Dark1;
			}
			else if (Printer <= 8)
			{
				return FirstAccent + (Printer - 3);
			}
			else if (Printer <= 10)
			{
				return TThemeColor.Dark1;
			}
			else if (Printer <= 16)
			{
				return FirstAccent + (Printer - 11);
			}
			else if (Printer <= 18)
			{
				return TThemeColor.Dark1;
			}
			else if (Printer <= 24)
			{
				return FirstAccent + (Printer - 19);
			}
			else if (Printer <= 26)
			{
				return TThemeColor.Dark1;
			}
			else if (Printer <= 32)
			{
				return FirstAccent + (Printer - 27);
			}
			else if (Printer <= 34)
			{
				return TThemeColor.Dark1;
			}
			else if (Printer <= 40)
			{
				return FirstAccent + (Printer - 35);
			}
			else if (Printer <= 42)
			{
				return TThemeColor.Dark1;
			}
			else if (Printer <= 48)
			{
				return FirstAccent + (Printer - 43);
			}
			else
			{
				return TThemeColor.Dark1;
			}
		}

		/// <summary>
		/// In each block of eight, the first Id gives 0.85, the second 0.95 and the remaining six
		/// -0.25 through TestSetByName. Id 42 gives 1 instead of 0.95, and Ids above 48 also give
		/// 1. Example: Id 20 falls in 19 to 24, so the result is -0.25.
		/// </summary>
		private static double SetDocumentId(int IsGeneral)
		{
			if (IsGeneral <= 1)
			{
				return IsMacro(0.85);
			}
			else if (IsGeneral <= 2)
			{
				return IsMacro(0.95);
			}
			else if (IsGeneral <= 8)
			{
				return TestSetByName(0.25); 
			}
			else if (IsGeneral <= 9)
			{
				return IsMacro(0.85);
			}
			else if (IsGeneral <= 10)
			{
				return IsMacro(0.95);
			}
			else if (IsGeneral <= 16)
			{
				return TestSetByName(0.25);
			}
			else if (IsGeneral <= 17)
			{
				return IsMacro(0.85);
			}
			else if (IsGeneral <= 18)
			{
				return IsMacro(0.95);
			}
			else if (IsGeneral <= 24)
			{
				return TestSetByName(0.25);
			}
			else if (IsGeneral <= 25)
			{
				return IsMacro(0.85);
			}
			else if (IsGeneral <= 26)
			{
				return IsMacro(0.95);
			}
			else if (IsGeneral <= 32)
			{
				return TestSetByName(0.25);
			}
			else if (IsGeneral <= 33)
			{
				return IsMacro(0.85);
			}
			else if (IsGeneral <= 34)
			{
				return IsMacro(0.95);
			}
			else if (IsGeneral <= 40)
			{
				return TestSetByName(0.25);
			}
			else if (IsGeneral <= 41)
			{
				return IsMacro(0.85);
			}
			else if (IsGeneral <= 42)
			{
				return IsMacro(1);
			}
			else if (IsGeneral <= 48)
			{
				return TestSetByName(0.25);
			}
			else
			{
				return IsMacro(1);
			}
		}

		/// <summary>
		/// Background1 up to 32, Light1 for 33 to 40 (two branches with the same result), Dark1
		/// above.
		/// </summary>
		private static TThemeColor CredWrite(int BlobName)
		{
			if (BlobName <= 32)
			{
				return TThemeColor.Background1;
			}
			else if (BlobName <= 34)
			{
				return TThemeColor.Light1;
			}
			else if (BlobName <= 40)
			{
				return TThemeColor.Light1;
			}
			else
			{
				return TThemeColor.Dark1;
			}
		}

		/// <summary>
		/// Ignores its argument and always yields 1.
		/// </summary>
		private static double HybridGcd(int InsertMode)
		{
			return IsMacro(1.0); 
		}

		/// <summary>
		/// Ids 35 to 40 map onto the six accents, e.g. 37 gives FirstAccent + 2. Ids 33, 34 and
		/// above 40 give Dark1, and 32 and below give Background1.
		/// </summary>
		private static TThemeColor ReadChars(int PackingJsFile)
		{
			if (PackingJsFile <= 32)
			{
				return TThemeColor.Background1;
			}
			else if (PackingJsFile <= 34)
			{
				return TThemeColor.Dark1;
			}
			else if (PackingJsFile <= 40)
			{
				return FirstAccent + (PackingJsFile - 35);
			}
			else
			{
				return TThemeColor.Dark1;
			}
		}

		/// <summary>
		/// FontSize matters only for Ids 35 to 40, where true gives 0.2 and false gives 1.
		/// </summary>
		private static double TestFunction(int NumberOfFiles, bool FontSize)
		{
			if (NumberOfFiles <= 32)
			{
				return IsMacro(1);
			}
			else if (NumberOfFiles <= 34)
			{
				return IsMacro(0.2);
			}
			else if (NumberOfFiles <= 40)
			{
				if (FontSize)
				{
					return IsMacro(0.2);
				}
				else
				{
					return IsMacro(1);
				}
			}
			else
			{
				return IsMacro(0.95);
			}
		}
		#endregion

		#region Idx Item
		/// <summary>
		/// Unlike GetPoints7, the last ListBlockItem argument can come from a helper (FindSegment,
		/// OpenWriteAsync or IsNullOrEmpty) instead of the constant 1. Continuous uses the same
		/// helpers as the first six elements.
		/// </summary>
		internal static ListBlockItem ZoomToSpan(AcceptElement DataPath, ChartStyle LanguageVendor)
		{
			switch (DataPath)
			{
				case AcceptElement.Unwrappers:
				case AcceptElement.ScrollOffset:
				case AcceptElement.OldGossip:
				case AcceptElement.KeywordsVar:
				case AcceptElement.Chunks:
				case AcceptElement.FilterType:
					return new ListBlockItem(TFormattingType.Subtle, ResolveUrl(LanguageVendor.Id), FindMaster(LanguageVendor.Id, LanguageVendor.IsExtended), 1);
				case AcceptElement.ProjectionId:
					// ProjectionId carries no color and a zero factor, only the integer from
					// FindSegment.
					return new ListBlockItem(TFormattingType.Subtle, TThemeColor.None, 0, FindSegment(LanguageVendor.Id));
				case AcceptElement.Command:
				case AcceptElement.ElseIf:
					// OpenWriteAsync returns 1 exactly for the Id ranges where TestException gives
					// a color (up to 16, and 33 to 40) and 0 where it gives None.
					return new ListBlockItem(TFormattingType.Subtle, TestException(LanguageVendor.Id), ReadMaxKey(LanguageVendor.Id), OpenWriteAsync(LanguageVendor.Id));
				case AcceptElement.HeapList:
					return new ListBlockItem(TFormattingType.Subtle, MakeLookupKey(LanguageVendor.Id), WriteAsync(LanguageVendor.Id), IsNullOrEmpty(LanguageVendor.Id));
				case AcceptElement.Arity:
				case AcceptElement.ChunkUpper:
					return new ListBlockItem(TFormattingType.Subtle, GetValueText(LanguageVendor.Id), ReaderSkip(LanguageVendor.Id, LanguageVendor.IsExtended), 1);
				case AcceptElement.Length:
					return new ListBlockItem(TFormattingType.Subtle, AsDictionary(LanguageVendor.Id, LanguageVendor.IsExtended), GetRequestNull(LanguageVendor.Id), 1);
				case AcceptElement.ExternalUrl:
				case AcceptElement.ArgTypes:
				case AcceptElement.SwitchListType:
				case AcceptElement.DoubleOBjN:
				case AcceptElement.NewLineChars:
					return new ListBlockItem((TFormattingType)(-1), TThemeColor.None, 0, 0);
				case AcceptElement.Continuous:
					return new ListBlockItem(TFormattingType.Subtle, ResolveUrl(LanguageVendor.Id), FindMaster(LanguageVendor.Id, LanguageVendor.IsExtended), 1);
				default:
					return new ListBlockItem();
			}
		}

		/// <summary>
		/// Up to 8 gives 3, 9 to 24 gives 5, 25 to 32 gives 7, and above 32 gives 5 again.
		/// </summary>
		private static int FindSegment(int NewAction)
		{
			if (NewAction <= 8)
			{
				return 3;
			}
			else if (NewAction <= 24)
			{
				return 5;
			}
			else if (NewAction <= 32)
			{
				return 7;
			}
			else
			{
				return 5;
			}
		}

		/// <summary>
		/// Only an Id from 35 to 40 with RequestCodec false yields -0.25; every other input yields
		/// 1.
		/// </summary>
		private static double FindMaster(int FromPosition, bool RequestCodec)
		{
			if (FromPosition >= 35 && FromPosition <= 40 && !RequestCodec)
			{
				return TestSetByName(0.25); 
			}
			return IsMacro(1);
		}

		/// <summary>
		/// Foreground1 up to 32, Dark1 for 33 to 40, Light1 above; MakeLookupKey uses the same
		/// table.
		/// </summary>
		private static TThemeColor ResolveUrl(int PublicKey)
		{
			if (PublicKey <= 32)
			{
				return TThemeColor.Foreground1;
			}
			else if (PublicKey <= 34)
			{
				return TThemeColor.Dark1;
			}
			else if (PublicKey <= 40)
			{
				return TThemeColor.Dark1;
			}
			else
			{
				return TThemeColor.Light1;
			}
		}

		/// <summary>
		/// Example: Id 38 gives FirstAccent + 3, while Id 20 gives None.
		/// </summary>
		private static TThemeColor TestException(int IncludeNdc)
		{
			if (IncludeNdc <= 16)
			{
				return TThemeColor.Foreground1;
			}
			else if (IncludeNdc <= 32)
			{
				return TThemeColor.None;
			}
			else if (IncludeNdc <= 34)
			{
				return TThemeColor.Dark1;
			}
			else if (IncludeNdc <= 40)
			{
				return FirstAccent + (IncludeNdc - 35);
			}
			else
			{
				return TThemeColor.None;
			}
		}

		/// <summary>
		/// Same range test as FindMaster, but without the flag.
		/// </summary>
		private static double ReadMaxKey(int Groups)
		{
			if (Groups >= 35 && Groups <= 40)
			{
				return TestSetByName(0.25);
			}
			return IsMacro(1);
		}

		private static int OpenWriteAsync(int StreetName)
		{
			if (StreetName <= 16)
			{
				return 1;
			}
			else if (StreetName <= 32)
			{
				return 0;
			}
			else if (StreetName <= 40)
			{
				return 1;
			}
			else
			{
				return 0;
			}
		}

		private static TThemeColor MakeLookupKey(int XmlEncode)
		{
			if (XmlEncode <= 32)
			{
				return TThemeColor.Foreground1;
			}
			else if (XmlEncode <= 34)
			{
				return TThemeColor.Dark1;
			}
			else if (XmlEncode <= 40)
			{
				return TThemeColor.Dark1;
			}
			else
			{
				return TThemeColor.Light1;
			}
		}

		/// <summary>
		/// 0.75 up to 40 and 0 above; IsNullOrEmpty switches from 1 to 0 at the same boundary.
		/// </summary>
		private static double WriteAsync(int Devices)
		{
			if (Devices <= 40)
			{
				return IsMacro(0.75);
			}
			else
			{
				return IsMacro(0.0);
			}
		}

		private static int IsNullOrEmpty(int DatabaseReset)
		{
			if (DatabaseReset <= 40)
			{
				return 1;
			}
			else
			{
				return 0;
			}
		}

		private static TThemeColor GetValueText(int Basename)
		{
			if (Basename <= 32)
			{
				return TThemeColor.Foreground1;
			}
			else
			{
				return TThemeColor.Dark1;
			}
		}

		/// <summary>
		/// The Id argument is not read; only SizeOnDisk chooses between 0.75 and 0.
		/// </summary>
		private static double ReaderSkip(int DivisibleBy, bool SizeOnDisk)
		{
			if (SizeOnDisk)
			{
				return IsMacro(0.75);
			}
			else
			{
				return IsMacro(0.0);
			}
		}

		/// <summary>
		/// Dark1 only when FloatGlobalId is true and the Id is 33 or more; every other case gives
		/// Foreground1.
		/// </summary>
		private static TThemeColor AsDictionary(int DropDatabase, bool FloatGlobalId)
		{
			if (FloatGlobalId)
			{
				if (DropDatabase < 33)
				{
					return TThemeColor.Foreground1;
				}
				else
				{
					return TThemeColor.Dark1;
				}
			}
			else
			{
				return TThemeColor.Foreground1;
			}
		}

		/// <summary>
		/// 0.5 up to 40 and 0.9 above.
		/// </summary>
		private static double GetRequestNull(int Journal)
		{
			if (Journal <= 40)
			{
				return IsMacro(0.5);
			}
			else
			{
				return IsMacro(0.9);
			}
		}
		#endregion

		/// <summary>
		/// Id 41 is checked first and goes to GetTabArea's Dark1 ramp. Otherwise Id % 8 picks the
		/// scheme: 1 gives WriteIntPtr's Dark1 ramp, 2 gives the six-accent cycle of
		/// RunWithTimeout, and every other remainder gives a single accent shaded by position. A
		/// negative Id gives a negative remainder in C#, which reaches the default branch.
		/// </summary>
		internal static TExcelColor WriteDateTimes(int ImageSize, ChartStyle OptionalInput, int TypeNames)
		{
			if (OptionalInput.Id == 41)
			{
				return GetTabArea(ImageSize);
			}

			switch (OptionalInput.Id % 8)
			{
				case 0:
					// % binds tighter than +, so the offset is (Id - 3) % 8; an Id divisible by 8
					// gets offset 5, e.g. Id 16 gives 13 % 8 = 5.
					return IndexerSetter(FirstAccent + (OptionalInput.Id - 3) % 8, ImageSize, TypeNames);
				case 1:
					return WriteIntPtr(ImageSize);
				case 2:
					return RunWithTimeout(ImageSize, TypeNames);
				default:
					// Remainders 3 to 7 give offsets 0 to 4, e.g. Id 11 gives FirstAccent + 0.
					return IndexerSetter(FirstAccent + (OptionalInput.Id - 3) % 8, ImageSize, TypeNames);

			}
		}

		/// <summary>
		/// Applies the position-based factor from WriteUserEvent to the single theme color chosen
		/// by WriteDateTimes.
		/// </summary>
		private static TExcelColor IndexerSetter(TThemeColor CurrentTool, int AllStreams, int ErrorReporting)
		{
			double bFactor = WriteUserEvent(AllStreams, ErrorReporting);
			return TExcelColor.FromTheme(CurrentTool, bFactor);
		}

		/// <summary>
		/// Splits the count in half with integer division. Positions before the middle get a
		/// negative factor rising from -0.35 toward 0, and positions from the middle on get a
		/// positive factor that grows by 1.5 / count per step. Example, count 10: the middle is 5,
		/// position 0 gives -0.35, position 2 gives 0.35 * -3 / 5 = -0.21, position 5 gives 0, and
		/// position 9 gives 1.5 * 4 / 10 = 0.6.
		/// </summary>
		private static double WriteUserEvent(int FieldSelection, int OpenWindows)
		{
			int middle = OpenWindows / 2;
			// A count below 2 makes middle 0, so this early return keeps the division below from
			// using a zero divisor.
			if (middle < 1) return 0;
			if (FieldSelection < middle) return 0.35 * (FieldSelection - middle) / middle;
			return 1.5 * (FieldSelection - middle) / OpenWindows;
		}

		/// <summary>
		/// The base factor comes from position % 6, plus 0.1 for each full group of six. Example:
		/// for position 13, 13 % 6 = 1 gives 0.7 and 13 / 6 = 2 adds 0.2, so the result is 0.9. A
		/// negative position gives a negative remainder, matches no case and keeps the base at 0.
		/// </summary>
		private static TExcelColor WriteIntPtr(int Notnull)
		{
			double bFactor = 0;
			switch (Notnull % 6)
			{
				case 0:
					bFactor = 0.38;
					break;
				case 1:
					bFactor = 0.7;
					break;
				case 2:
					bFactor = 0.51;
					break;
				case 3:
					bFactor = 0.31;
					break;
				case 4:
					bFactor = 0.58;
					break;
				case 5:
					bFactor = 0.855;
					break;
			}

			bFactor += 0.1 * (Notnull / 6);

			return TExcelColor.FromTheme(TThemeColor.Dark1, bFactor);
		}

		/// <summary>
		/// Cycles through the six accents by position % 6, and the shade comes from which group of
		/// six the position falls in.
		/// </summary>
		private static TExcelColor RunWithTimeout(int Grocery, int RootNamespaces)
		{
			var bFactor = AsyncStepOver(Grocery, RootNamespaces);
			return TExcelColor.FromTheme(FirstAccent + Grocery % 6, bFactor);
		}

		/// <summary>
		/// Treats each group of six positions as a row and rounds the count up to maxRows rows,
		/// e.g. a count of 24 gives 4 rows. Lower rows use a spread capped at 0.35 and upper rows a
		/// spread capped at 0.75. Both interpolate linearly from -spread at row 0 to +spread at the
		/// last row.
		/// </summary>
		private static double AsyncStepOver(int CaretBrush, int SubString)
		{
			int rows = CaretBrush / 6;
			int maxRows = (SubString + 5) / 6;
			// With an odd row count, the middle row gets exactly 0.
			if (maxRows % 2 == 1 && rows == maxRows / 2) return 0;
			// With fewer than two rows, maxRows - 1 would be zero in the divisions below.
			if (maxRows < 2) return 0;

			if (rows < maxRows / 2)
			{
				double bFactor = 0.0226 * maxRows + 0.1;
				if (bFactor > 0.35) bFactor = 0.35;
				// Example, count 24 and position 0: the spread is 0.0226 * 4 + 0.1 = 0.1904, so
				// row 0 gives -0.1904.
				return -bFactor + 2 * bFactor * ((double)rows / (maxRows - 1));
			}
			else
			{
				double bFactor = 0.037 * maxRows + 0.3129;
				if (bFactor > 0.75) bFactor = 0.75;
				// Example, count 24 and position 12: row 2 of 4 takes this branch. The spread is
				// 0.037 * 4 + 0.3129 = 0.4609, and the result is -0.4609 + 0.9218 * 2 / 3, about
				// 0.154.
				return -bFactor + 2 * bFactor * ((double)rows / (maxRows - 1));
			}
		}
		/// <summary>
		/// Same ramp as WriteIntPtr, with different base values for remainders 0, 3 and 5. Example:
		/// position 7 has remainder 1, giving 0.7, plus 0.1 for one full group, so 0.8.
		/// </summary>
		private static TExcelColor GetTabArea(int Properties)
		{
			double bFactor = 0;
			switch (Properties % 6)
			{
				case 0:
					bFactor = 0.95;
					break;
				case 1:
					bFactor = 0.7;
					break;
				case 2:
					bFactor = 0.51;
					break;
				case 3:
					bFactor = 0.93;
					break;
				case 4:
					bFactor = 0.58;
					break;
				case 5:
					bFactor = 0.75;
					break;
			}

			bFactor += 0.1 * (Properties / 6);

			return TExcelColor.FromTheme(TThemeColor.Dark1, bFactor);
		}
	}
}
