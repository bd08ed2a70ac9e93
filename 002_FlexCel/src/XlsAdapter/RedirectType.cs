/*
 * Holds a formula for a defined name, the rectangle it covers, and a cached evaluation result. It
 * is built either from a raw record body (RebuildCache) or from a range and a parsed formula. The
 * formula is changed through StreamConsumer, and token failures are reported as bad-formula errors
 * with 1-based row and column. GetScheduler writes the record. CreateBindings evaluates the
 * formula once and caches the result; GreenChannel and TypeReference track the cache and re-entry,
 * and copies start with both cleared.
 */
using System;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// Represents an value for a defined name.
	/// </summary>
	internal class RedirectType: FileFormat
	{
		internal SelectMany YuiLoaderHttps;

		internal ushort VolatileInt;

		internal object[,] VerBuild;

		internal bool GreenChannel;

		internal bool TypeReference;


		/// <summary>
		/// Expects at least 14 bytes. The layout is: first row at 0, last row at 2, first and last
		/// column as single bytes at 4 and 5, NumLoBounds at 6, and four bytes at 8 to 11 kept as
		/// is. The value at 12 is passed with the formula start offset 14.
		/// </summary>
		private RedirectType(Candidate CaretBlinkTime, int DebugModule, byte[] ReadAs, TextType MoreBlarg)
		{
			this.VolatileInt = (ushort)DebugModule;
			this.AttrRe = TChartFontIndexRecord.TestOneString(ReadAs, 0);
			this.FnDo12 = TChartFontIndexRecord.TestOneString(ReadAs, 2);
			this.InternalIpJson = ReadAs[4];
			this.FlagShadowing = ReadAs[5];
			this.NumLoBounds = (ushort)TChartFontIndexRecord.TestOneString(ReadAs, 6);
			this.Setupv2 = new byte[4];
			Array.Copy(ReadAs, 8, Setupv2, 0, Setupv2.Length);

			bool isExtraInfo;
			bool isUnknown;
			YuiLoaderHttps = StreamConsumer.BindInt64(CaretBlinkTime, -1, -1, ReadAs, 14, TChartFontIndexRecord.TestOneString(ReadAs, 12), false, MoreBlarg, out isExtraInfo, out isUnknown);


		}

		internal static RedirectType RebuildCache(Candidate Business, int OpenWindows, byte[] FireTimestamp, TextType NotBetween)
		{
			return new RedirectType(Business, OpenWindows, FireTimestamp, NotBetween);
		}

		/// <summary>
		/// Setupv2 stays null here, so GetScheduler writes four zero bytes in its place.
		/// </summary>
		internal RedirectType(int BestFriend, TXlsCellRange Relations, SelectMany ShouldRefresh, int PreparedVal)
		{
			YuiLoaderHttps = ShouldRefresh;
			VolatileInt = (ushort)BestFriend;

			AttrRe = Relations.Top;
			FnDo12 = Relations.Bottom;
			InternalIpJson = Relations.Left;
			FlagShadowing = Relations.Right;
			NumLoBounds = (ushort)PreparedVal;
		}

		internal override int AboutMe
		{
			get
			{
				return VolatileInt;
			}
		}

		private int AttrRe;

		internal void OnPreVisiting(int OptionIndex, int BackgroundFill, int ExpectedUser, int SearchTerm, JsonPosition SocketTimeout, TXlsCellRange IsFooBarred)
		{
			CreateDB(OptionIndex, BackgroundFill, IsFooBarred, 0, 0, ExpectedUser, SearchTerm, SocketTimeout);
		}

		internal void GetIListCount(int IsOneInteger, int ILStart, TXlsCellRange VarianceToken, int AutoHideSize, int RetryToolTip, JsonPosition OtherValue)
		{
			CreateDB(IsOneInteger, ILStart, VarianceToken, AutoHideSize, RetryToolTip, 0, 0, OtherValue);
		}

		private void CreateDB(int AuthorCountry, int PurgingStore, TXlsCellRange SomeProperty, int AdoUtil, int Predecessor, int OriginalBar, int RegisterUrl, JsonPosition TitlebarHeight)
		{
			try
			{
				// Both public entry points end here, each filling a different pair of position
				// arguments and passing zero for the other pair.
				StreamConsumer.MakeArray(YuiLoaderHttps, SomeProperty, AuthorCountry, PurgingStore, AdoUtil, Predecessor, OriginalBar, RegisterUrl, TitlebarHeight, true, null);
			}
			catch (ETokenException ex)
			{
				// Row and column are reported 1-based, so position (0, 0) appears as (1, 1).
				Shortie.GetSearchPath(XlsErr.ErrBadFormula, new Object[] { AuthorCountry + 1, PurgingStore + 1, ex.Token });
			}
		}

		internal void OneInZeroOut(int NewLine, int FormKey, TXlsCellRange ShowRoot, int ModFlags, int LockOnInsert, JsonPosition IsAnsiClass)
		{
			UpdateFont(NewLine, FormKey, ShowRoot, ModFlags, LockOnInsert, IsAnsiClass);
		}

		private void UpdateFont(int IsNumeric, int FullText, TXlsCellRange IsExtension, int ReadCallCount, int IsCancel, JsonPosition DebugMessages)
		{
			try
			{
				StreamConsumer.GetValue2(YuiLoaderHttps, IsExtension, IsNumeric, FullText, ReadCallCount, IsCancel, DebugMessages, null);
			}
			catch (ETokenException ex)
			{
				Shortie.GetSearchPath(XlsErr.ErrBadFormula, new Object[] { IsNumeric + 1, FullText + 1, ex.Token });
			}
		}

		private int FnDo12;

		private int InternalIpJson;

		private int FlagShadowing;


		/// <summary>
		/// Number of rows, counting both ends. For example, rows 2 to 5 give 4.
		/// </summary>
		internal int ShowBaseTypes
		{
			get
			{
				return (FnDo12 - AttrRe + 1);
			}
		}

		/// <summary>
		/// Number of columns, counting both ends, in the same way as ShowBaseTypes.
		/// </summary>
		internal int MessageCounter
		{
			get
			{
				return (FlagShadowing - InternalIpJson + 1);
			}
		}

		internal override void ReadFields(GetResult ExcludePaths, ReadProcessor FireInstanceId, int Address1)
		{
			// This record is written only through GetScheduler.
			FlxMessages.ThrowException(FlxErr.ErrInternal);
		}

		private byte[] Setupv2;

		internal ushort NumLoBounds;


		/// <summary>
		/// Writes the header, then the range moved so it starts at row HttpOnly and column
		/// IsCovariant with the same size. For example, HttpOnly 10 with 4 rows writes rows 10 and
		/// 13.
		/// </summary>
		internal void GetScheduler(GetResult Thumbnail, int HttpOnly, int IsCovariant, ReadProcessor RequestedBy)
		{
			Thumbnail.AddEntryMethod(VolatileInt, (ushort)TestInt64());
			Thumbnail.GetBlendOps((ushort)HttpOnly);
			Thumbnail.GetBlendOps((ushort)(HttpOnly + this.ShowBaseTypes - 1));
			// The first column goes in the low byte and the last column in the high byte. For
			// example, column 2 with 3 columns gives 2 + (4 << 8) = 0x0402.
			Thumbnail.GetBlendOps((ushort)(IsCovariant + (((IsCovariant + this.MessageCounter - 1)) << 8)));
			Thumbnail.GetBlendOps(NumLoBounds);

			// Four zero bytes are written when a result is cached or when Setupv2 was never set.
			// Otherwise the four bytes read in are written back.
			if (GreenChannel || Setupv2 == null)
			{
				Thumbnail.GetPrimaryKeys(new Byte[4], 4);
			}
			else
			{
				Thumbnail.GetPrimaryKeys(Setupv2, Setupv2.Length);
			}

			StreamConsumer.GetTypedList(RequestedBy.ReadRes.UnsafeToken, Thumbnail, SQLite3.Generic, YuiLoaderHttps, true);
		}

		protected override FileFormat MyEquals(JsonPosition StreamsToSend)
		{
			// The copy gets its own formula from TryGetArity and an empty cache, so it evaluates
			// again when next asked.
			RedirectType df = (RedirectType)MemberwiseClone();
			df.YuiLoaderHttps = YuiLoaderHttps.TryGetArity();
			df.GreenChannel = false;
			df.TypeReference = false;
			df.VerBuild = null;
			return df;
		}

		private void ValidateHour(TFlxFormulaErrorValue ThisName)
		{
			// Stores the error as a 1 by 1 result.
			VerBuild = new object[1, 1];
			VerBuild[0, 0] = ThisName;
		}

		internal object[,] CreateBindings(SymbolWriter TrackingCommit, SpecificReader SecondsRunning, MimeTypeList ExternalUrl)
		{
			// After one evaluation the cached result is returned without evaluating again.
			if (GreenChannel) return VerBuild;

			// TypeReference is set while evaluating. If it is found set on entry, the evaluation
			// has re-entered itself, so ErrRef is stored and returned.
			if (TypeReference)
			{
				// The re-entered call returns ErrRef without setting GreenChannel. The outer call
				// later overwrites VerBuild with its own result.
				ValidateHour(TFlxFormulaErrorValue.ErrRef);
				return VerBuild;
			}

			TypeReference = true;
			try
			{
				object val = this.YuiLoaderHttps.RespondNull(TrackingCommit, SecondsRunning, ExternalUrl);
				// A result that is not a 2D array is wrapped as a 1 by 1 array.
				VerBuild = val as object[,];
				if (VerBuild == null)
				{
					VerBuild = new object[1, 1];
					VerBuild[0, 0] = val;
				}
			}
			catch (FlexCelException) { ValidateHour(TFlxFormulaErrorValue.ErrNA); }
			catch (FormatException) { ValidateHour(TFlxFormulaErrorValue.ErrValue); }
			catch (ArithmeticException) { ValidateHour(TFlxFormulaErrorValue.ErrValue); }
			catch (ArgumentOutOfRangeException) { ValidateHour(TFlxFormulaErrorValue.ErrNum); }

			// The error cases caught above also end here, so an error value is cached like any
			// other result.
			TypeReference = false;
			GreenChannel = true;
			return VerBuild;
		}

		internal override int TestInt64()
		{
			// Size is the 14-byte fixed part read by the constructor plus the formula length.
			return 14 + StreamConsumer.TwoWay(this.YuiLoaderHttps, SQLite3.Generic);
		}

		internal override int StatusMessage7()
		{
			// Adds four bytes to the size returned by TestInt64.
			return this.TestInt64() + 4;
		}
	}
}
