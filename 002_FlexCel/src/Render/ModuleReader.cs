/*
 * Maps a chart style Id, a number that the range checks below treat as running from 1 to 48 with
 * larger values falling through, to formatting settings and theme colors. IsSaneTest and Complete1
 * switch on an EditTextBox value and build a Model4 from a formatting type, a theme color, a
 * number and an int, using small private range tables keyed on the style Id. InvocableRule2
 * instead builds a TExcelColor for one item out of a count, choosing a theme color and a tint from
 * the style Id, the item index and the count. NoCache and InsertText are the only way the tables
 * produce numbers, so every negative value comes from InsertText.
 */
using System;
using FlexCel.Core;
using FlexCel.Render;

namespace FlexCel.Render
{
	internal static class ModuleReader
	{
		public static void ExpandGitAcl(byte[] Factories, DbiDbgHdr EmitEnabled)
		{
		}
	}

	internal static class MainClass
	{
		/// <summary>
		/// Returns its argument unchanged; InsertText returns it negated, so 0.25 passed there
		/// becomes -0.25.
		/// </summary>
		private static Double NoCache(Double Stylizer)
		{
			return Stylizer;
		}
		
		private static Double InsertText(Double FindNews)
		{
			return -FindNews;
		}
	  
		/// <summary>
		/// Only RetryLimit, ObjectName, CreateHandler and Defaulto compute values from the style;
		/// every other listed case yields None, None, 0.0 and 0.
		/// </summary>
		internal static Model4 IsSaneTest(EditTextBox NotFor, ChartStyle BlacklistHosts)
		{
			switch(NotFor)
			{
				case EditTextBox.BlockBlob:
				case EditTextBox.VerifierBox:
				case EditTextBox.Pack2:
				case EditTextBox.BaseReader:
				case EditTextBox.WriteRoles:
				case EditTextBox.PftNegative:
					return new Model4(TFormattingType.None, TThemeColor.None, 0.0, 0);
				case EditTextBox.RetryLimit:
					// Example: Id 5 gives Intense? No: 5 is at most 16, so Subtle, theme color
					// 4+(5-3)=6, number 0.25 and last argument 1.
					return new Model4((TFormattingType)Process1(BlacklistHosts.Id), (TThemeColor)TestTrue(BlacklistHosts.Id), SetMember(BlacklistHosts.Id), 1);
				case EditTextBox.ObjectName:
					return new Model4((TFormattingType)Process1(BlacklistHosts.Id), (TThemeColor)SplitAndTrim(BlacklistHosts.Id), Start1(BlacklistHosts.Id), 1);
				case EditTextBox.CreateHandler:
					return new Model4((TFormattingType)(int)TFormattingType.Subtle, (TThemeColor)CountChunks(BlacklistHosts.Id), BeginScope(BlacklistHosts.Id), 1);
				case EditTextBox.Defaulto:
					return new Model4((TFormattingType)(int)TFormattingType.Subtle, (TThemeColor)CountDown(BlacklistHosts.Id), ReadUInt8(BlacklistHosts.Id, BlacklistHosts.IsExtended), 1);
				case EditTextBox.Separators:
				case EditTextBox.WriteObjectID:
				case EditTextBox.Notice:
				case EditTextBox.InstanceId:
				case EditTextBox.MatchDocument:
				case EditTextBox.GoodbyeMessage:
					return new Model4(TFormattingType.None, TThemeColor.None, 0.0, 0);
				case EditTextBox.Intensity:
				case EditTextBox.MethodData:
					return new Model4(TFormattingType.None, TThemeColor.None, 0.0, 0);
				default:
					// Values outside the listed cases get Model4's parameterless constructor
					// rather than the explicit None tuple.
					return new Model4();
			}
		}

		/// <summary>
		/// Subtle for 16 and below, Intense for 17 to 32, Subtle for 33 to 40, Intense above 40.
		/// </summary>
		private static TFormattingType Process1(int CanWrite)
		{
			if (CanWrite <= 16)
				return TFormattingType.Subtle;

			if (CanWrite <= 32)
				return TFormattingType.Intense;

			if (CanWrite <= 40)
				return TFormattingType.Subtle;

			return TFormattingType.Intense;
		}

		/// <summary>
		/// Ids 1 to 32 form four blocks of eight: the first two Ids of a block give Dark1, the
		/// other six give color values 4 to 9, so Id 13 gives 4+(13-11)=6. Ids 33 to 40 and 42 give
		/// Light1, and 43 to 48 again give 4 to 9.
		/// </summary>
		private static TThemeColor TestTrue(int RotationZ)
		{
			if (RotationZ <= 2)
				return TThemeColor.Dark1;

			if (RotationZ <= 8)
				return (TThemeColor)(4 + (RotationZ - 3));

			if (RotationZ <= 10)
				return TThemeColor.Dark1;

			if (RotationZ <= 16)
				return (TThemeColor)(4 + (RotationZ - 11));

			if (RotationZ <= 18)
				return TThemeColor.Dark1;

			if (RotationZ <= 24)
				return (TThemeColor)(4 + (RotationZ - 19));

			if (RotationZ <= 26)
				return TThemeColor.Dark1;

			if (RotationZ <= 32)
				return (TThemeColor)(4 + (RotationZ - 27));

			if (RotationZ <= 40)
				return TThemeColor.Light1;

			if (RotationZ <= 41)
				return TThemeColor.Dark1;

			if (RotationZ <= 42)
				return TThemeColor.Light1;

			if (RotationZ <= 48)
				return (TThemeColor)(4 + (RotationZ - 43));

			return TThemeColor.Dark1;
		}

		/// <summary>
		/// Within each block of eight the second Id gets 0.5 and the rest 0.25; Ids 33 to 40, 42
		/// and anything above 48 get 1.0.
		/// </summary>
		private static Double SetMember(int StaticName)
		{
			if (StaticName <= 1)
				return NoCache(0.25);

			if (StaticName <= 2)
				return NoCache(0.5);

			if (StaticName <= 8)
				return NoCache(0.25);

			if (StaticName <= 9)
				return NoCache(0.25);

			if (StaticName <= 10)
				return NoCache(0.5);

			if (StaticName <= 16)
				return NoCache(0.25);

			if (StaticName <= 17)
				return NoCache(0.25);

			if (StaticName <= 18)
				return NoCache(0.5);

			if (StaticName <= 24)
				return NoCache(0.25);

			if (StaticName <= 25)
				return NoCache(0.25);

			if (StaticName <= 26)
				return NoCache(0.5);

			if (StaticName <= 32)
				return NoCache(0.25);

			if (StaticName <= 40)
				return NoCache(1.0);

			if (StaticName <= 41)
				return NoCache(0.25);

			if (StaticName <= 42)
				return NoCache(1.0);

			if (StaticName <= 48)
				return NoCache(0.25);

			return NoCache(1.0);
		}

		/// <summary>
		/// Same as TestTrue up to 32, but 33 to 40 is split like the earlier blocks, so 35 to 40
		/// map to 4 to 9 instead of Light1.
		/// </summary>
		private static TThemeColor SplitAndTrim(int EmailHash)
		{
			if (EmailHash <= 2)
				return TThemeColor.Dark1;

			if (EmailHash <= 8)
				return (TThemeColor)(4 + (EmailHash - 3));

			if (EmailHash <= 10)
				return TThemeColor.Dark1;

			if (EmailHash <= 16)
				return (TThemeColor)(4 + (EmailHash - 11));

			if (EmailHash <= 18)
				return TThemeColor.Dark1;

			if (EmailHash <= 24)
				return (TThemeColor)(4 + (EmailHash - 19));

			if (EmailHash <= 26)
				return TThemeColor.Dark1;

			if (EmailHash <= 32)
				return (TThemeColor)(4 + (EmailHash - 27));

			if (EmailHash <= 34)
				return TThemeColor.Dark1;

			if (EmailHash <= 40)
				return (TThemeColor)(4 + (EmailHash - 35));

			if (EmailHash <= 42)
				return TThemeColor.Dark1;

			if (EmailHash <= 48)
				return (TThemeColor)(4 + (EmailHash - 43));

			return TThemeColor.Dark1;
		}

		/// <summary>
		/// Per block of eight: first Id 0.85, second 0.95, the remaining six -0.25; Id 42 and
		/// anything above 48 give 1.0 instead.
		/// </summary>
		private static Double Start1(int OfType)
		{
			if (OfType <= 1)
				return NoCache(0.85);

			if (OfType <= 2)
				return NoCache(0.95);

			if (OfType <= 8)
				return InsertText(0.25);

			if (OfType <= 9)
				return NoCache(0.85);

			if (OfType <= 10)
				return NoCache(0.95);

			if (OfType <= 16)
				return InsertText(0.25);

			if (OfType <= 17)
				return NoCache(0.85);

			if (OfType <= 18)
				return NoCache(0.95);

			if (OfType <= 24)
				return InsertText(0.25);

			if (OfType <= 25)
				return NoCache(0.85);

			if (OfType <= 26)
				return NoCache(0.95);

			if (OfType <= 32)
				return InsertText(0.25);

			if (OfType <= 33)
				return NoCache(0.85);

			if (OfType <= 34)
				return NoCache(0.95);

			if (OfType <= 40)
				return InsertText(0.25);

			if (OfType <= 41)
				return NoCache(0.85);

			if (OfType <= 42)
				return NoCache(1.0);

			if (OfType <= 48)
				return InsertText(0.25);

			return NoCache(1.0);
		}

		/// <summary>
		/// The branch for 33 to 34 and the one for 35 to 40 both return Light1, so Ids 33 to 40
		/// share one result.
		/// </summary>
		private static TThemeColor CountChunks(int SubFlowMode)
		{
			if (SubFlowMode <= 32)
				return TThemeColor.Background1;

			if (SubFlowMode <= 34)
				return TThemeColor.Light1;

			if (SubFlowMode <= 40)
				return TThemeColor.Light1;

			return TThemeColor.Dark1;
		}

		/// <summary>
		/// The argument is not used; the result is always 1.0.
		/// </summary>
		private static Double BeginScope(int FlushCount)
		{
			return NoCache(1.0);
		}

		private static TThemeColor CountDown(int NotMapped2)
		{
			if (NotMapped2 <= 32)
				return TThemeColor.Background1;

			if (NotMapped2 <= 34)
				return TThemeColor.Dark1;

			if (NotMapped2 <= 40)
				return (TThemeColor)(4 + (NotMapped2 - 35));

			return TThemeColor.Dark1;
		}

		/// <summary>
		/// The flag only matters for Ids 35 to 40, where true gives 0.2 and false 1.0.
		/// </summary>
		private static Double ReadUInt8(int ConverterType, bool OriginalItems)
		{
			if (ConverterType <= 32)
				return NoCache(1.0);

			if (ConverterType <= 34)
				return NoCache(0.2);

			if (ConverterType <= 40)
			{
				if (OriginalItems)
					return NoCache(0.2);

				return NoCache(1.0);
			}

			return NoCache(0.95);
		}

		/// <summary>
		/// Same shape as IsSaneTest but with a different case table; MethodData reuses the exact
		/// computation of the first group.
		/// </summary>
		internal static Model4 Complete1(EditTextBox RestartMessage, ChartStyle ImagePathName)
		{
			switch (RestartMessage)
			{
				case EditTextBox.BlockBlob:
				case EditTextBox.VerifierBox:
				case EditTextBox.Pack2:
				case EditTextBox.BaseReader:
				case EditTextBox.WriteRoles:
					return new Model4((TFormattingType)(int)TFormattingType.Subtle, (TThemeColor)GenBodyCode(ImagePathName.Id), VersionHeader(ImagePathName.Id, ImagePathName.IsExtended), 1);
				case EditTextBox.Intensity:
					// This case carries no theme color; its computed value goes in the last
					// argument instead.
					return new Model4((TFormattingType)(int)TFormattingType.Subtle, TThemeColor.None, 0.0, BindTake(ImagePathName.Id));
				case EditTextBox.RetryLimit:
				case EditTextBox.ObjectName:
					return new Model4((TFormattingType)(int)TFormattingType.Subtle, (TThemeColor)ReadUnicode(ImagePathName.Id), BindGetMember(ImagePathName.Id), ReadTypeID(ImagePathName.Id));
				case EditTextBox.CreateHandler:
					return new Model4((TFormattingType)(int)TFormattingType.Subtle, (TThemeColor)RootDirectory(ImagePathName.Id), GetSpaceAsync(ImagePathName.Id), BuildParameter(ImagePathName.Id));
				case EditTextBox.Separators:
				case EditTextBox.WriteObjectID:
					return new Model4((TFormattingType)(int)TFormattingType.Subtle, (TThemeColor)TryComplete(ImagePathName.Id), PaserBoolean(ImagePathName.Id, ImagePathName.IsExtended), 1);
				case EditTextBox.Notice:
					return new Model4((TFormattingType)(int)TFormattingType.Subtle, (TThemeColor)SelectSource(ImagePathName.Id, ImagePathName.IsExtended), GetMaxOf(ImagePathName.Id), 1);
				case EditTextBox.PftNegative:
				case EditTextBox.Defaulto:
				case EditTextBox.InstanceId:
				case EditTextBox.MatchDocument:
				case EditTextBox.GoodbyeMessage:
					return new Model4(TFormattingType.None, TThemeColor.None, 0.0, 0);
				case EditTextBox.MethodData:
					return new Model4((TFormattingType)(int)TFormattingType.Subtle, (TThemeColor)GenBodyCode(ImagePathName.Id), VersionHeader(ImagePathName.Id, ImagePathName.IsExtended), 1);
				default:
					return new Model4();
			}
		}

		/// <summary>
		/// 3 for Ids up to 8, 5 for 9 to 24, 7 for 25 to 32, 5 above.
		/// </summary>
		private static int BindTake(int HasWarnings)
		{
			if (HasWarnings <= 8)
				return 3;

			if (HasWarnings <= 24)
				return 5;

			if (HasWarnings <= 32)
				return 7;

			return 5;
		}

		/// <summary>
		/// Only Ids 35 to 40 with the flag false get -0.25; all other inputs give 1.0.
		/// </summary>
		private static Double VersionHeader(int IsConstant, bool ConversationId)
		{
			if (IsConstant >= 35 && IsConstant <= 40 && !ConversationId)
				return InsertText(0.25);

			return NoCache(1.0);
		}

		private static TThemeColor GenBodyCode(int PossiblyEmpty)
		{
			if (PossiblyEmpty <= 32)
				return TThemeColor.Foreground1;

			if (PossiblyEmpty <= 34)
				return TThemeColor.Dark1;

			if (PossiblyEmpty <= 40)
				return TThemeColor.Dark1;

			return TThemeColor.Light1;
		}

		/// <summary>
		/// Ids 17 to 32 and above 40 give None, so the color slot can come back empty for these
		/// styles.
		/// </summary>
		private static TThemeColor ReadUnicode(int SUCCEEDED)
		{
			if (SUCCEEDED <= 16)
				return TThemeColor.Foreground1;

			if (SUCCEEDED <= 32)
				return TThemeColor.None;

			if (SUCCEEDED <= 34)
				return TThemeColor.Dark1;

			if (SUCCEEDED <= 40)
				return (TThemeColor)(4 + (SUCCEEDED - 35));

			return TThemeColor.None;
		}

		private static Double BindGetMember(int Expiration)
		{
			if (Expiration >= 35 && Expiration <= 40)
				return InsertText(0.25);

			return NoCache(1.0);
		}

		/// <summary>
		/// 1 for Ids up to 16 and 33 to 40, 0 otherwise; paired with ReadUnicode, the 0 cases line
		/// up with its None results.
		/// </summary>
		private static int ReadTypeID(int Hierarchical)
		{
			if (Hierarchical <= 16)
				return 1;

			if (Hierarchical <= 32)
				return 0;

			if (Hierarchical <= 40)
				return 1;

			return 0;
		}

		/// <summary>
		/// Returns the same result as GenBodyCode for every input.
		/// </summary>
		private static TThemeColor RootDirectory(int IsLiteral)
		{
			if (IsLiteral <= 32)
				return TThemeColor.Foreground1;

			if (IsLiteral <= 34)
				return TThemeColor.Dark1;

			if (IsLiteral <= 40)
				return TThemeColor.Dark1;

			return TThemeColor.Light1;
		}

		private static Double GetSpaceAsync(int DurationType)
		{
			if (DurationType <= 40)
				return NoCache(0.75);

			return NoCache(0.0);
		}

		private static int BuildParameter(int NextRowKey)
		{
			if (NextRowKey <= 40)
				return 1;

			return 0;
		}

		private static TThemeColor TryComplete(int IsError)
		{
			if (IsError <= 32)
				return TThemeColor.Foreground1;

			return TThemeColor.Dark1;
		}

		/// <summary>
		/// The Id argument is not used; only the flag decides between 0.75 and 0.0.
		/// </summary>
		private static Double PaserBoolean(int IncludeOutput, bool HttpPort)
		{
			if (HttpPort)
				return NoCache(0.75);

			return NoCache(0.0);
		}

		/// <summary>
		/// Dark1 needs both the flag and an Id of 33 or more; 32 with the flag set still gives
		/// Foreground1.
		/// </summary>
		private static TThemeColor SelectSource(int ConferenceId, bool RunCount)
		{
			if (RunCount && ConferenceId >= 33)
				return TThemeColor.Dark1;

			return TThemeColor.Foreground1;
		}

		private static Double GetMaxOf(int BeginColumn)
		{
			if (BeginColumn <= 40)
				return NoCache(0.5);

			return NoCache(0.9);
		}

		/// <summary>
		/// Id 41 uses its own tint table; otherwise Id % 8 picks a path: 1 gives Dark1 tints, 2
		/// cycles six theme colors, anything else a fixed theme color shaded by position.
		/// </summary>
		internal static TExcelColor InvocableRule2(int Trigger, ChartStyle ShowMinimized, int LastSendTime)
		{
			if (ShowMinimized.Id == 41)
				return LayoutWidgets(Trigger);

			switch (ShowMinimized.Id % 8)
			{
				case 1:
					return Tailoff(Trigger);
				case 2:
					return TestTDelegate(Trigger, LastSendTime);
				default:
					// Example: Id 5 gives theme color 4+(2%8)=6, Id 11 gives 4+0=4.
					return AddCssAsset((TThemeColor)(4 + ((ShowMinimized.Id - 3) % 8)), Trigger, LastSendTime);
			}
		}

		private static TExcelColor AddCssAsset(TThemeColor CanTransform, int UrlData, int Manifest)
		{
			Double pos = GetFileSet(UrlData, Manifest);
			return TExcelColor.FromTheme(CanTransform, pos);
		}

		/// <summary>
		/// The first half of the items get negative tints rising towards 0 and the rest positive
		/// ones. Count 10: barNum 5, item 0 gives 0.35*(-5)/5=-0.35, item 2 gives -0.21, item 5
		/// gives 0, item 9 gives 1.5*4/10=0.6.
		/// </summary>
		private static Double GetFileSet(int AcceptCharset, int SkipLockedRows)
		{
			int barNum = SkipLockedRows / 2;
			// A count of 0 or 1 makes barNum 0, and this return keeps it from being used as a
			// divisor.
			if (barNum < 1) return 0.0;

			if (AcceptCharset < barNum)
			{
				return 0.35 * (AcceptCharset - barNum)/barNum;
			}
			else
			{
				return 1.5 * (AcceptCharset - barNum)/SkipLockedRows;
			}
		}

		/// <summary>
		/// The base tint cycles every six items and each full cycle adds 0.1, so item 7 gets
		/// 0.7+0.1=0.8; nothing caps the sum, and item 17 reaches 1.055.
		/// </summary>
		private static TExcelColor Tailoff(int InnerSteps)
		{
			Double tintLum = 0.0;
			switch (InnerSteps % 6)
			{
				case 0:
					tintLum = 0.38;
					break;
				case 1:
					tintLum = 0.7;
					break;
				case 2:
					tintLum = 0.51;
					break;
				case 3:
					tintLum = 0.31;
					break;
				case 4:
					tintLum = 0.58;
					break;
				case 5:
					tintLum = 0.855;
					break;
			}
			tintLum += 0.1*(InnerSteps/6);
			return TExcelColor.FromTheme(TThemeColor.Dark1, tintLum);
		}

		private static TExcelColor TestTDelegate(int BusinessPhones, int IsShiftMasked)
		{
			// The color index cycles through six theme colors (4 to 9), and the tint distinguishes
			// successive cycles of six.
			Double tint = ReadCss(BusinessPhones, IsShiftMasked);
			return TExcelColor.FromTheme((TThemeColor)(4 + (BusinessPhones % 6)), tint);
		}

		/// <summary>
		/// index is which cycle of six the item falls in; the result spreads those cycles from a
		/// negative to a positive tint.
		/// </summary>
		private static Double ReadCss(int UserInfo, int ReferenceList)
		{
			int index = UserInfo / 6;
			// Number of shade levels needed for this series count. For 13 series this is
			// (13+5)/6 = 3.
			int teams = (ReferenceList + 5)/6;

			// With an odd number of levels the middle cycle stays untinted; a single level also
			// gives 0.
			if (teams % 2 == 1 && index == teams / 2) return 0.0;
			if (teams < 2) return 0.0;
			// Example with 13 items (3 levels): items 0 to 5 get max 0.0226*3+0.1=0.1678 and tint
			// -0.1678, items 6 to 11 are the middle and get 0, item 12 gets max 0.4239 and tint
			// -0.4239+2*0.4239*2/2=0.4239.
			if (index < teams/2)
			{
				Double max = 0.0226 * teams + 0.1;
				if (max > 0.35) max = 0.35;
				return -max + 2*max *((double)(index)/(double)(teams - 1));
			}
			else
			{
				Double max = 0.037 * teams + 0.3129;
				if (max > 0.75) max = 0.75;
				return -max + 2*max *((double)(index)/(double)(teams - 1));
			}
		}


		/// <summary>
		/// Used only for Id 41; works like Tailoff with a different six-entry table, so item 6 gets
		/// 0.95+0.1=1.05.
		/// </summary>
		private static TExcelColor LayoutWidgets(int TagName)
		{
			Double tintLum = 0.0;
			switch (TagName % 6)
			{
				case 0:
					tintLum = 0.95;
					break;
				case 1:
					tintLum = 0.7;
					break;
				case 2:
					tintLum = 0.51;
					break;
				case 3:
					tintLum = 0.93;
					break;
				case 4:
					tintLum = 0.58;
					break;
				case 5:
					tintLum = 0.75;
					break;
			}
			tintLum += 0.1*(TagName/6);
			return TExcelColor.FromTheme(TThemeColor.Dark1, tintLum);
		}

	}
}
