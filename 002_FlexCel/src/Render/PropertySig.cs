/*
 * Maps a ChartStyle Id and an InsideBehavior value to a UrlTarget, and maps a ChartStyle Id with
 * an item index and a count to a TExcelColor. WriteReport and CompareSelect choose, for each
 * behavior, which private table supplies the theme color, the double and the int. AddTagSet picks
 * a color by the Id's position within a group of eight and then computes a tint from the index and
 * the count. Ids are handled in ranges, most often split at 16, 32, 34 and 40, and several tables
 * repeat one pattern for every group of eight ids. Every helper depends only on its arguments.
 */
using System;
using System.Runtime.CompilerServices;
using FlexCel.Core;
using FlexCel.Render;
using GdkRectangle = System.Double;


namespace FlexCel.Render
{
	internal static class PropertySig
    {
        /// <summary>
        /// GdkRectangle is an alias of System.Double, so this returns its argument unchanged.
        /// </summary>
        private static double ToGdkRectangle(double Cells)
        {
            return Cells;
        }

        /// <summary>
        /// Negates its argument; it is the source of every -0.25 below.
        /// </summary>
        private static double Prefers(double MatrixIndex)
        {
            return -MatrixIndex;
        }

		internal static UrlTarget WriteReport(InsideBehavior WriterSettings, ChartStyle CompensateId)
		{
			// Listed groups that return (TFormattingType)(-1), None, 0, 0 get nothing from the
			// style, while values not listed fall to the parameterless UrlTarget.
			switch (WriterSettings)
			{
				case InsideBehavior.CronEx:
				case InsideBehavior.PublicGetters:
				case InsideBehavior.Unauthorized:
				case InsideBehavior.StepIn:
				case InsideBehavior.HmacSha384:
				case InsideBehavior.FnDo13:
					return new UrlTarget((TFormattingType)(-1), TThemeColor.None, 0, 0);

				case InsideBehavior.RestRootUrl:
					// Example Id 13: WithinCircle gives Subtle, GetMethods gives Accent1+2 and
					// ShowNodeTree gives 0.25; for Pack2, TestUnaryMinus gives Accent1+2 and
					// ToGdkColor gives -0.25.
					return new UrlTarget(WithinCircle(CompensateId.Id), GetMethods(CompensateId.Id), ShowNodeTree(CompensateId.Id), 1);

				case InsideBehavior.Pack2:
					return new UrlTarget(WithinCircle(CompensateId.Id), TestUnaryMinus(CompensateId.Id), ToGdkColor(CompensateId.Id), 1);

				case InsideBehavior.Formatters:
					return new UrlTarget(TFormattingType.Subtle, GetErrmsg(CompensateId.Id), IndentLine(CompensateId.Id), 1);

				case InsideBehavior.Assignment:
					return new UrlTarget(TFormattingType.Subtle, TryReadAnyOf(CompensateId.Id), GetLines1(CompensateId.Id, CompensateId.IsExtended), 1);

				case InsideBehavior.PrettyPrinter:
				case InsideBehavior.CommitLimit:
                case InsideBehavior.PackagesFile:
				case InsideBehavior.DeleteName:
				case InsideBehavior.SessionType:
				case InsideBehavior.Quality:
					return new UrlTarget((TFormattingType)(-1), TThemeColor.None, 0, 0);

                case InsideBehavior.SumFlushDelay:
                case InsideBehavior.BadOtp:
					return new UrlTarget((TFormattingType)(-1), TThemeColor.None, 0, 0);

				default:
					break;
			}

			return new UrlTarget();
		}

		private static TFormattingType WithinCircle(int IsVerbatim)
		{
			// Zero and negative ids fall into the first branch; Id 20 gives Intense and Id 36
			// gives Subtle.
			if (IsVerbatim <= 16)
				return TFormattingType.Subtle;
			else
				if (IsVerbatim <= 32)
					return TFormattingType.Intense;
				else
					if (IsVerbatim <= 40)
						return TFormattingType.Subtle;
					else
						return TFormattingType.Intense;
		}

		private static TThemeColor GetMethods(int OnKeyword)
		{
			// Up to 32, the first two ids of each group of eight give Dark1 and the other six add
			// an offset 0 to 5 to Accent1, so 27 gives Accent1 and 32 gives Accent1+5. Ids 33-40
			// and 42 give Light1.
			if (OnKeyword <= 2)
				return TThemeColor.Dark1;
			else
				if (OnKeyword <= 8)
					return TThemeColor.Accent1 + (OnKeyword - 3);
				else
					if (OnKeyword <= 10)
						return TThemeColor.Dark1;
					else
						if (OnKeyword <= 16)
							return TThemeColor.Accent1 + (OnKeyword - 11);
						else
							if (OnKeyword <= 18)
								return TThemeColor.Dark1;
							else
								if (OnKeyword <= 24)
									return TThemeColor.Accent1 + (OnKeyword - 19);
								else
									if (OnKeyword <= 26)
										return TThemeColor.Dark1;
									else
										if (OnKeyword <= 32)
											return TThemeColor.Accent1 + (OnKeyword - 27);
										else
											if (OnKeyword <= 40)
												return TThemeColor.Light1;
											else
												if (OnKeyword <= 41)
													return TThemeColor.Dark1;
												else
													if (OnKeyword <= 42)
														return TThemeColor.Light1;
													else
														if (OnKeyword <= 48)
															return TThemeColor.Accent1 + (OnKeyword - 43);
														else
															return TThemeColor.Dark1;
		}

		/// <summary>
		/// Values are mostly 0.25, with 0.5 on the second id of each band.
		/// </summary>
		private static GdkRectangle ShowNodeTree(int DerivedPerson)
		{
			// Ids 33-40, 42 and those above 48 give 1, while 41 and 43-48 give 0.25. Ids 9, 17 and
			// 25 have branches of their own that return the same 0.25 as the rest of their group.
			if (DerivedPerson <= 1)
				return ToGdkRectangle(0.25);
			else
				if (DerivedPerson <= 2)
					return ToGdkRectangle(0.5);
				else
					if (DerivedPerson <= 8)
						return ToGdkRectangle(0.25);
					else
						if (DerivedPerson <= 9)
							return ToGdkRectangle(0.25);
						else
							if (DerivedPerson <= 10)
								return ToGdkRectangle(0.5);
							else
								if (DerivedPerson <= 16)
									return ToGdkRectangle(0.25);
								else
									if (DerivedPerson <= 17)
										return ToGdkRectangle(0.25);
									else
										if (DerivedPerson <= 18)
											return ToGdkRectangle(0.5);
										else
											if (DerivedPerson <= 24)
												return ToGdkRectangle(0.25);
											else
												if (DerivedPerson <= 25)
													return ToGdkRectangle(0.25);
												else
													if (DerivedPerson <= 26)
														return ToGdkRectangle(0.5);
													else
														if (DerivedPerson <= 32)
															return ToGdkRectangle(0.25);
														else
															if (DerivedPerson <= 40)
																return ToGdkRectangle(1);
															else
																if (DerivedPerson <= 41)
																	return ToGdkRectangle(0.25);
																else
																	if (DerivedPerson <= 42)
																		return ToGdkRectangle(1);
																	else
																		if (DerivedPerson <= 48)
																			return ToGdkRectangle(0.25);
																		else
																			return ToGdkRectangle(1);
		}

		private static TThemeColor TestUnaryMinus(int ValueUser)
		{
			// Repeats the GetMethods accent pattern through every group up to 48, so 34 gives
			// Dark1, 35 gives Accent1 and 48 gives Accent1+5.
			if (ValueUser <= 2)
				return TThemeColor.Dark1;
			else
				if (ValueUser <= 8)
					return TThemeColor.Accent1 + (ValueUser - 3);
				else
					if (ValueUser <= 10)
						return TThemeColor.Dark1;
					else
						if (ValueUser <= 16)
							return TThemeColor.Accent1 + (ValueUser - 11);
						else
							if (ValueUser <= 18)
								return TThemeColor.Dark1;
							else
								if (ValueUser <= 24)
									return TThemeColor.Accent1 + (ValueUser - 19);
								else
									if (ValueUser <= 26)
										return TThemeColor.Dark1;
									else
										if (ValueUser <= 32)
											return TThemeColor.Accent1 + (ValueUser - 27);
										else
											if (ValueUser <= 34)
												return TThemeColor.Dark1;
											else
												if (ValueUser <= 40)
													return TThemeColor.Accent1 + (ValueUser - 35);
												else
													if (ValueUser <= 42)
														return TThemeColor.Dark1;
													else
														if (ValueUser <= 48)
															return TThemeColor.Accent1 + (ValueUser - 43);
														else
															return TThemeColor.Dark1;
		}

		private static GdkRectangle ToGdkColor(int FriendlyName)
		{
			// The first id of each group gives 0.85, the second 0.95 and the other six -0.25; 42
			// and ids above 48 give 1 instead. Id 12 gives -0.25.
			if (FriendlyName <= 1)
				return ToGdkRectangle(0.85);
			else
				if (FriendlyName <= 2)
					return ToGdkRectangle(0.95);
				else
					if (FriendlyName <= 8)
						return Prefers(0.25);
					else
						if (FriendlyName <= 9)
							return ToGdkRectangle(0.85);
						else
							if (FriendlyName <= 10)
								return ToGdkRectangle(0.95);
							else
								if (FriendlyName <= 16)
									return Prefers(0.25);
								else
									if (FriendlyName <= 17)
										return ToGdkRectangle(0.85);
									else
										if (FriendlyName <= 18)
											return ToGdkRectangle(0.95);
										else
											if (FriendlyName <= 24)
												return Prefers(0.25);
											else
												if (FriendlyName <= 25)
													return ToGdkRectangle(0.85);
												else
													if (FriendlyName <= 26)
														return ToGdkRectangle(0.95);
													else
														if (FriendlyName <= 32)
															return Prefers(0.25);
														else
															if (FriendlyName <= 33)
																return ToGdkRectangle(0.85);
															else
																if (FriendlyName <= 34)
																	return ToGdkRectangle(0.95);
																else
																	if (FriendlyName <= 40)
																		return Prefers(0.25);
																	else
																		if (FriendlyName <= 41)
																			return ToGdkRectangle(0.85);
																		else
																			if (FriendlyName <= 42)
																				return ToGdkRectangle(1);
																			else
																				if (FriendlyName <= 48)
																					return Prefers(0.25);
																				else
																					return ToGdkRectangle(1);
		}

		private static TThemeColor GetErrmsg(int ConnectionId)
		{
			if (ConnectionId <= 32)
				return TThemeColor.Background1;
			else
				if (ConnectionId <= 34)
					return TThemeColor.Light1;
				else
					if (ConnectionId <= 40)
						return TThemeColor.Light1;
					else
						return TThemeColor.Dark1;
		}

		private static double IndentLine(int OperationState)
		{
			// Ignores the Id and always gives 1.
			return ToGdkRectangle(1);
		}

		private static TThemeColor TryReadAnyOf(int OriginalEvent)
		{
			if (OriginalEvent <= 32)
				return TThemeColor.Background1;
			else
				if (OriginalEvent <= 34)
					return TThemeColor.Dark1;
				else
					if (OriginalEvent <= 40)
						return TThemeColor.Accent1 + (OriginalEvent - 35);
					else
						return TThemeColor.Dark1;
		}

		private static double GetLines1(int Acknowledged, bool ExternAliases)
		{
			// Only ids 35-40 consult the flag; Id 36 gives 0.20 when extended and 1 otherwise.
			if (Acknowledged <= 32)
				return ToGdkRectangle(1);
			else
				if (Acknowledged <= 34)
					return ToGdkRectangle(0.20);
				else
					if (Acknowledged <= 40)
						if (!ExternAliases)
							return ToGdkRectangle(1);
						else
							return ToGdkRectangle(0.20);
					else
						return ToGdkRectangle(0.95);
		}

		internal static UrlTarget CompareSelect(InsideBehavior MainRuleSet, ChartStyle RequestedSeats)
		{
			// The groups differ from WriteReport: CronEx through HmacSha384 and BadOtp get style
			// values here, while FnDo13 and Assignment get none. SumFlushDelay fills only the int.
			switch (MainRuleSet)
			{
				case InsideBehavior.CronEx:
				case InsideBehavior.PublicGetters:
				case InsideBehavior.Unauthorized:
				case InsideBehavior.StepIn:
				case InsideBehavior.HmacSha384:
					return new UrlTarget(TFormattingType.Subtle, BeforeTest(RequestedSeats.Id), CleanUpName(RequestedSeats.Id, RequestedSeats.IsExtended), 1);

				case InsideBehavior.SumFlushDelay:
					return new UrlTarget(TFormattingType.Subtle, TThemeColor.None, 0, GetNextWidth(RequestedSeats.Id));

				case InsideBehavior.RestRootUrl:
				case InsideBehavior.Pack2:
					// Ids 17-32 and those above 40 get None from CreateEdge and 0 from
					// WriteEndObject, so only the double from MultiPolygon is left.
					return new UrlTarget(TFormattingType.Subtle, CreateEdge(RequestedSeats.Id), MultiPolygon(RequestedSeats.Id), WriteEndObject(RequestedSeats.Id));

				case InsideBehavior.Formatters:
					return new UrlTarget(TFormattingType.Subtle, SimpleFieldSet(RequestedSeats.Id), GoToTab(RequestedSeats.Id), RollbackTo(RequestedSeats.Id));

				case InsideBehavior.PrettyPrinter:
				case InsideBehavior.CommitLimit:
					return new UrlTarget(TFormattingType.Subtle, GetFirstBatch(RequestedSeats.Id), DeleteDB(RequestedSeats.Id, RequestedSeats.IsExtended), 1);

                case InsideBehavior.PackagesFile:
					return new UrlTarget(TFormattingType.Subtle, SetSetting(RequestedSeats.Id, RequestedSeats.IsExtended), ShiftTest(RequestedSeats.Id), 1);

				case InsideBehavior.FnDo13:
				case InsideBehavior.Assignment:
				case InsideBehavior.DeleteName:
				case InsideBehavior.SessionType:
				case InsideBehavior.Quality:
					return new UrlTarget((TFormattingType)(-1), TThemeColor.None, 0, 0);

                case InsideBehavior.BadOtp:
					return new UrlTarget(TFormattingType.Subtle, BeforeTest(RequestedSeats.Id), CleanUpName(RequestedSeats.Id, RequestedSeats.IsExtended), 1);

				default:
					break;
			}

			return new UrlTarget();
		}

		private static int GetNextWidth(int NotFor)
		{
			// Id 5 gives 3, 20 gives 5, 30 gives 7 and 45 gives 5.
			if (NotFor <= 8)
				return 3;
			else
				if (NotFor <= 24)
					return 5;
				else
					if (NotFor <= 32)
						return 7;
					else
						return 5;
		}

		private static double CleanUpName(int TryToken, bool LockStatistics)
		{
			// Only non-extended ids 35-40 give -0.25; everything else gives 1.
			if (TryToken >= 35 && TryToken <= 40 && !LockStatistics)
				return Prefers(0.25);
			else
				return ToGdkRectangle(1);
		}

		private static TThemeColor BeforeTest(int ColumnType)
		{
			if (ColumnType <= 32)
				return TThemeColor.Foreground1;
			else
				if (ColumnType <= 34)
					return TThemeColor.Dark1;
				else
					if (ColumnType <= 40)
						return TThemeColor.Dark1;
					else
						return TThemeColor.Light1;
		}

		private static TThemeColor CreateEdge(int MoreData)
		{
			if (MoreData <= 16)
				return TThemeColor.Foreground1;
			else
				if (MoreData <= 32)
					return TThemeColor.None;
				else
					if (MoreData <= 34)
						return TThemeColor.Dark1;
					else
						if (MoreData <= 40)
							return TThemeColor.Accent1 + (MoreData - 35);
						else
							return TThemeColor.None;
		}

		private static double MultiPolygon(int HmacLength)
		{
			if (HmacLength >= 35 && HmacLength <= 40)
				return Prefers(0.25);
			else
				return ToGdkRectangle(1);
		}

		private static int WriteEndObject(int MeetingInfo)
		{
			if (MeetingInfo <= 16)
				return 1;
			else
				if (MeetingInfo <= 32)
					return 0;
				else
					if (MeetingInfo <= 40)
						return 1;
					else
						return 0;
		}

		/// <summary>
		/// Same ranges and results as BeforeTest.
		/// </summary>
		private static TThemeColor SimpleFieldSet(int DoubleValue)
		{
			if (DoubleValue <= 32)
				return TThemeColor.Foreground1;
			else
				if (DoubleValue <= 34)
					return TThemeColor.Dark1;
				else
					if (DoubleValue <= 40)
						return TThemeColor.Dark1;
					else
						return TThemeColor.Light1;
		}

		private static double GoToTab(int BestPhoto)
		{
			// Ids above 40 get 0 here and 0 from RollbackTo.
			if (BestPhoto <= 40)
				return ToGdkRectangle(0.75);
			else
				return ToGdkRectangle(0);
		}

		private static int RollbackTo(int SubCategory)
		{
			if (SubCategory <= 40)
				return 1;
			else
				return 0;
		}

		private static TThemeColor GetFirstBatch(int TabCount)
		{
			if (TabCount <= 32)
				return TThemeColor.Foreground1;
			else
				return TThemeColor.Dark1;
		}

		private static double DeleteDB(int BaseReader, bool DummyProp)
		{
			// The Id is ignored and only the flag decides.
			if (DummyProp)
				return ToGdkRectangle(0.75);
			else
				return ToGdkRectangle(0);
		}

		private static TThemeColor SetSetting(int WriteCallCount, bool NewScreenshot)
		{
			if (NewScreenshot && WriteCallCount >= 33)
				return TThemeColor.Dark1;
			else
				return TThemeColor.Foreground1;
		}

		private static double ShiftTest(int CuisinesGerman)
		{
			if (CuisinesGerman <= 40)
				return ToGdkRectangle(0.5);
			else
				return ToGdkRectangle(0.9);
		}

        internal static TExcelColor AddTagSet(int UsingScope, ChartStyle WebMethod, int AdditionalKeys)
		{
			// Id 41 is tested first, since 41 % 8 is 1 and would otherwise reach InflateTypes.
			if (WebMethod.Id == 41)
				return IsIPv6Loopback(UsingScope);

			switch (WebMethod.Id % 8)
			{
				case 1:
					return InflateTypes(UsingScope);

				case 2:
					return GenerateId(UsingScope, AdditionalKeys);

				default:
					// Ids whose remainder is 3-7 or 0 get the accent (Id-3) % 8 steps from
					// Accent1; Id 13 gives Accent1+2 and Id 16 gives Accent1+5.
					return SwitchMode2((TThemeColor)(TThemeColor.Accent1 + (WebMethod.Id - 3) % 8), UsingScope, AdditionalKeys);

				}

		}

		private static TExcelColor SwitchMode2(TThemeColor Mutator, int DialogType, int KnownKeys)
		{
            double TintAndShade = ParsePath(DialogType, KnownKeys);

            return TExcelColor.FromTheme(Mutator, TintAndShade);
        }

		private static double ParsePath(int InternalHttpIp, int HRefType)
		{
			// Integer division: a count of 0 or 1 gives half 0, and every item then gets tint 0.
			int half = HRefType / 2;

			if (half < 1)
				return 0;

			// Items before the middle get negative tints rising from -0.35, and later ones get
			// positive tints. With count 10, index 0 gives -0.35, 4 gives -0.07, 5 gives 0 and 9
			// gives 0.6.
			if (InternalHttpIp < half)
				return 0.35 * (InternalHttpIp - half) / half;

			return 1.5 * (InternalHttpIp - half) / HRefType;
		}

        private static TExcelColor InflateTypes(int IncludeGym)
		{
			double TintAndShade = 0;
			// The table value is picked by index % 6, and each full cycle of six adds 0.1 with no
			// upper limit; index 7 gives 0.7 + 0.1 = 0.8.
			switch (IncludeGym % 6)
			{
				case 0:
					TintAndShade = 0.38;
					break;

				case 1:
					TintAndShade = 0.7;
					break;

				case 2:
					TintAndShade = 0.51;
					break;

				case 3:
					TintAndShade = 0.31;
					break;

				case 4:
					TintAndShade = 0.58;
					break;

				case 5:
					TintAndShade = 0.855;
					break;
			}

			TintAndShade += 0.1 * (IncludeGym / 6);

            return TExcelColor.FromTheme(TThemeColor.Dark1, TintAndShade);
        }

		private static TExcelColor GenerateId(int InferenceScore, int FilterChain)
		{
            double TintAndShade = EmitMain(InferenceScore, FilterChain);

			// Items 0-5 get Accent1 to Accent1+5, and index 6 starts again at Accent1 on the next
			// row.
			return TExcelColor.FromTheme((TThemeColor)(TThemeColor.Accent1 + (InferenceScore % 6)), TintAndShade);
		}

		private static double EmitMain(int IsInProgress, int MoreBlarg)
		{
			// mod is the item's row of six, and diag is the number of rows, rounded up: count 13
			// gives 3.
			int mod = IsInProgress / 6;
			int diag = (MoreBlarg + 5) / 6;

			// With an odd number of rows the middle row keeps the plain accent. With Count 13,
			// diag is 3 and index 6 has mod 1 = 3/2, so it gets tint 0.
			if ((diag % 2) == 1 && (mod == diag / 2))
				return 0;

			if (diag < 2)
				return 0;

			// With count 12, diag is 2: index 0 gives -0.1452 from the first formula, and index 6
			// gives 0.3869 from the second.
			if (mod < diag / 2)
			{
				double maxdist = 0.0226 * diag + 0.1;

				// Both caps first apply at diag 12.
				if (maxdist > 0.35)
					maxdist = 0.35;
				return -maxdist + 2 * maxdist * (mod / (double)(diag - 1));
			}
			else
			{
				double maxdist = 0.037 * diag + 0.3129;

				if (maxdist > 0.75)
					maxdist = 0.75;
				return -maxdist + 2 * maxdist * (mod / (double)(diag - 1));
			}
		}

        private static TExcelColor IsIPv6Loopback(int IsSynthetic)
		{
			double TintAndShade = 0;
			// Same shape as InflateTypes with a table of its own; index 6 gives 0.95 + 0.1 = 1.05,
			// as nothing limits the sum.
			switch (IsSynthetic % 6)
			{
				case 0:
					TintAndShade = 0.95;
					break;

				case 1:
					TintAndShade = 0.7;
					break;

				case 2:
					TintAndShade = 0.51;
					break;

				case 3:
					TintAndShade = 0.93;
					break;

				case 4:
					TintAndShade = 0.58;
					break;

				case 5:
					TintAndShade = 0.75;
					break;
			}
			TintAndShade += 0.1 * (IsSynthetic / 6);

            return TExcelColor.FromTheme(TThemeColor.Dark1, TintAndShade);
        }
    }
}
