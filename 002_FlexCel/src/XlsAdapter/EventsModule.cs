/*
 * Static helpers that run formula token streams (SetChannel) through several passes. They build a
 * stream from bytes with TFormulaKind.SerializeCore, scan it for particular token classes, rewrite
 * it through ConnegEndpoint or DynamicProxy, and encode it back to bytes after a length check.
 * Every scan starts with BlockCopyChars and reads tokens with GetShared until TestOfTypeC reports
 * the end. The two boolean scans first save the position with GetStreamHead and restore it with
 * SetFontFamily in a finally block, so the caller's read position survives. OnSetup walks the
 * tokens and records indexes in the FLOAT10 passed to it.
 */
using System;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal static class EventsModule
	{
		/// <summary>
		/// Returns the parsed stream and hands SerializeCore's two flags back to the caller; it
		/// passes false where NextToken passes true.
		/// </summary>
		public static FlexCel.Core.SetChannel TestElements(SensorData AllowNullItems, int HourlyWage, int HasReturnLabel, byte[] ViewBag, int Yellow, int TargetForm, bool ContextColumn, TypePair CommandSuffix, out bool ListenPort, out bool CharValue)
		{
			TFormulaKind ContainerName = new TFormulaKind();
			return ContainerName.SerializeCore(AllowNullItems, HourlyWage, HasReturnLabel, ViewBag, Yellow, TargetForm, ContextColumn, out ListenPort, out CharValue, false, CommandSuffix);
		}

		internal static FlexCel.Core.SetChannel NextToken(SensorData VolumeInfo, int IsUnix, int RefireCount, byte[] Contexts, int HttpPort, int InternalId, bool TopLeftPoint, TypePair UseV1MD5)
		{
			TFormulaKind ContainerName = new TFormulaKind();

			// The two flags are required by SerializeCore's signature, but their values are
			// discarded.
			bool ConfidenceScore, WhiteHouse;

			return ContainerName.SerializeCore(VolumeInfo, IsUnix, RefireCount, Contexts, HttpPort, InternalId, TopLeftPoint, out ConfidenceScore,  out WhiteHouse, true, UseV1MD5);
		}

		/// <summary>
		/// Returns true as soon as a GlobalLevel, ClearJobs or Width token appears; when HandleSize
		/// is set, a Progress token also counts.
		/// </summary>
		internal static bool UnscaleScalar(FlexCel.Core.SetChannel WasDisposed, bool HandleSize)
		{
			// The saved position is restored in the finally block, which also runs on the early
			// returns inside the loop.
			int PositionV = WasDisposed.GetStreamHead();
			try
			{
				WasDisposed.BlockCopyChars();
				while(!WasDisposed.TestOfTypeC())
				{
					var evn = WasDisposed.GetShared().ClassName;
					if (evn == ProxyDetector.GlobalLevel || evn == ProxyDetector.ClearJobs || evn == ProxyDetector.Width) return true;
					if (HandleSize && evn == ProxyDetector.Progress) return true;
				}
			}
			finally
			{
				WasDisposed.SetFontFamily(PositionV);
			}

			return false;
		}

		/// <summary>
		/// Returns true only when a GlobalLevel, ClearJobs or Width token carries an OriginalString
		/// index that MaximumSize.WithIndex rejects; with a null MaximumSize it scans to the end
		/// and returns false.
		/// </summary>
		internal static bool AsTypes(FlexCel.Core.SetChannel AllFolders, AuthorityFake MaximumSize)
		{
			int Prev = AllFolders.GetStreamHead();
			try
			{
				AllFolders.BlockCopyChars();
				while (!AllFolders.TestOfTypeC())
				{
					FlexCel.Core.CountComparer GetValue = AllFolders.GetShared();
					var evn = GetValue.ClassName;
					if (evn == ProxyDetector.GlobalLevel || evn == ProxyDetector.ClearJobs || evn == ProxyDetector.Width)
					{
						if (MaximumSize != null)
						{
							int PrevRow = GetValue.OriginalString;
							if (!MaximumSize.WithIndex(PrevRow)) return true;
						}
					}
				}
			}
			finally
			{
				AllFolders.SetFontFamily(Prev);
			}

			return false;
		}

		internal static void AssetRewrite(FlexCel.Core.SetChannel ExpiresColumn, TXlsCellRange Dropped, int SmtpServer, int FoundRoutes, int OsVersion, int HasElements, int ShowTitleBar, int IntProperty, OperatorCast CompletionTime, bool Snapshot, TriggerState OptionName)
		{
			ConnegEndpoint ConnegEndpoint = new ConnegEndpoint(Dropped, OsVersion, HasElements, ShowTitleBar, IntProperty, CompletionTime, false, Snapshot, SmtpServer, FoundRoutes, OptionName);
			// The last argument is true when the OperatorCast's Handler1Mock equals its
			// CommandKind.
			ConnegEndpoint.GetSpans8(CompletionTime.Person, ExpiresColumn, CompletionTime.Handler1Mock == CompletionTime.CommandKind);
		}

		internal static void UploadText(FlexCel.Core.SetChannel DateTimeUtc, TXlsCellRange CanAccept, int SpaWaxing, int UndoPrimitives, int QuoteName, int FeatureArgs, OperatorCast CustomerName, TriggerState FollowUpDays)
		{
			DynamicProxy TransformerFunction = new DynamicProxy(CanAccept, SpaWaxing, UndoPrimitives, QuoteName, FeatureArgs, CustomerName, FollowUpDays);
			TransformerFunction.GetSpans8(CustomerName.Person, DateTimeUtc, CustomerName.Handler1Mock == CustomerName.CommandKind);
		}

		internal static void GetStartOffset(FlexCel.Core.SetChannel StateValue, OperatorCast ImageLoader)
		{
			// Uses the range (0, 0, -1, -1), zero offsets and a null TriggerState, with both
			// boolean options set to true.
			ConnegEndpoint ConnegEndpoint = new ConnegEndpoint(new TXlsCellRange(0, 0, -1, -1), 0, 0, 0, 0, ImageLoader, true, true, 0, 0, null);
			ConnegEndpoint.GetSpans8(ImageLoader.Person, StateValue, ImageLoader.Handler1Mock == ImageLoader.CommandKind);
		}

		internal static void OnSetup(FlexCel.Core.SetChannel LinkMetaData, FLOAT10 WriteLineImpl)
		{
			// Unlike the boolean scans, this walk does not restore the stream position, so the
			// stream is left at its end.
			LinkMetaData.BlockCopyChars();
			while(!LinkMetaData.TestOfTypeC())
			{
				var readResponse = LinkMetaData.GetShared();
				var enp = readResponse as FormatChunk;
				if (enp != null)
				{
					// For FormatChunk tokens whose settings have NElectrons set, MakePost looks up
					// an index; a negative result means nothing is recorded.
					if (enp.AllSettings1().NElectrons)
					{
						int ptgExpRow = WriteLineImpl.SharedPrefix.MakePost(-1, enp.AllSettings1().AccessToken);
					 	if (ptgExpRow >= 0) WriteLineImpl.AsWrite(ptgExpRow);
					}
				}
				else
				{
					// Each of the two handlers ignores tokens that are not of its own type, so a
					// token can be acted on by one, both or neither.
					NooZone(WriteLineImpl, readResponse);
					RangePad(LinkMetaData, WriteLineImpl, readResponse);
				}
			}
		}

		private static void RangePad(FlexCel.Core.SetChannel QuoteChar, FLOAT10 IsDefinition, FlexCel.Core.CountComparer Pencil)
		{
			var ReadyData = Pencil as NewEvent;
			if (ReadyData == null) return;

			// A negative OriginalString skips the WithIndex filter; a non-negative one must pass
			// it, or the token is ignored.
			if (ReadyData.OriginalString >= 0)
				if (!IsDefinition.EventsCreate.WithIndex(ReadyData.OriginalString)) return;

			if (!IsDefinition.AlphaChannel)
				CsvHeaderTest(QuoteChar, ReadyData, IsDefinition);
		}

		/// <summary>
		/// Returns at once on null or empty text; a non-negative result from Consume also returns,
		/// and only a negative result leads to ToInt32 on the stream.
		/// </summary>
		private static void CsvHeaderTest(FlexCel.Core.SetChannel JobStoreClass, NewEvent PassedModules, FLOAT10 IsDefType)
		{
			string s = PassedModules.WriterList;
			if (string.IsNullOrEmpty(s)) return;

			int parsedOk = IsDefType.SharedPrefix.NoCodec.SourceSpanVar.Consume(s);
			if (parsedOk >= 0) return;

			JobStoreClass.ToInt32();
		}

        private static void NooZone(FLOAT10 OperatorToken, FlexCel.Core.CountComparer IntProperty2)
		{
			ProgressRing SelectedMessage = IntProperty2 as ProgressRing;
			if (SelectedMessage == null) return;

			// Only Width tokens are filtered through EventsCreate; other ProgressRing classes
			// always go on to one of the two handlers.
			if (SelectedMessage.ClassName == ProxyDetector.Width)
				if (!OperatorToken.EventsCreate.WithIndex(SelectedMessage.OriginalString)) return;

			if (OperatorToken.AlphaChannel)
				RemoveConsole(SelectedMessage, OperatorToken);
			else
				EncodeDecode(SelectedMessage, OperatorToken);
		}

		/// <summary>
		/// BitwiseOr is one-based. After the bounds check against DisposingField, the row moves
		/// down by GetEncodedPath. For example, BitwiseOr 10 gives row 9; if GetEncodedPath(9) is
		/// 3, the row becomes 6 and BitwiseOr is stored as 7. A result of 0 leaves it unchanged.
		/// </summary>
		private static void RemoveConsole(ProgressRing IsBsonDateTime, FLOAT10 ShortName)
		{
			int OriginalRow = IsBsonDateTime.BitwiseOr- 1; 

			if (OriginalRow < 0 || OriginalRow >= ShortName.DisposingField) return;

			int OriginalCount = ShortName.GetEncodedPath(OriginalRow);
			if (OriginalCount == 0) return;

			OriginalRow -= OriginalCount;
			IsBsonDateTime.BitwiseOr = OriginalRow + 1;
		}


		private static void EncodeDecode(ProgressRing Fullscreen, FLOAT10 EndCount)
		{
			int RusticManners = Fullscreen.BitwiseOr - 1;

			if (RusticManners < 0 || RusticManners >= EndCount.DisposingField) return;

			// An index that SetWhere already reports as set is skipped, so each index is processed
			// at most once.
			if (EndCount.SetWhere(RusticManners)) return;

			// Marking happens before SerializeUTC, so any later visit to this index stops at the
			// SetWhere check.
			EndCount.AsWrite(RusticManners);
			EndCount.SharedPrefix[RusticManners].SerializeUTC(EndCount);
		}

		/// <summary>
		/// Calls InitCompleted on the stream for each FormattedText or SYNCHRONIZE token.
		/// </summary>
		internal static void StartNow(FlexCel.Core.SetChannel IsBsonSymbol, int IsSilhouette, int BackgroundFill, StackSlot Details)
		{
			IsBsonSymbol.BlockCopyChars();
			while(!IsBsonSymbol.TestOfTypeC())
			{
				var nameEvent = IsBsonSymbol.GetShared().ClassName;
				if (nameEvent == ProxyDetector.FormattedText || nameEvent == ProxyDetector.SYNCHRONIZE)
					IsBsonSymbol.InitCompleted(IsSilhouette, BackgroundFill, Details);
			}
		}


		internal static void IgnoreResponse(FlexCel.Core.SetChannel TimeRangeType, int FireTimestamp, int NotAString, StackSlot ElementNames)
		{
			TimeRangeType.BlockCopyChars();
			while(!TimeRangeType.TestOfTypeC())
			{
				var evnt = TimeRangeType.GetShared().ClassName;
				// The same walk as StartNow, but it also matches AfterUpdate and AfterCommit
				// tokens and calls OpenMaster.
				if (evnt == ProxyDetector.FormattedText || evnt == ProxyDetector.SYNCHRONIZE || evnt == ProxyDetector.AfterUpdate || evnt == ProxyDetector.AfterCommit)
					TimeRangeType.OpenMaster(FireTimestamp, NotAString, ElementNames);
			}
		}

		internal static int ConvertEntity(FlexCel.Core.SetChannel ClassMap, FnMethod HotelTypes)
		{
			// A stream longer than Max_FormulaLen97_2003 throws ErrFormulaTooLong before any
			// encoding.
			if (ClassMap.Opportunities > FlxConsts.Max_FormulaLen97_2003) 
				FlxMessages.ThrowException(FlxErr.ErrFormulaTooLong, TCustomTableStyleList.GetValidator(ClassMap, 0, 0, null, MyService.MoveChain));

			int n;
			// Encodes with a null SensorData and returns only the byte count; the out value is
			// discarded.
			return TXlsxPieChartBase.ImportTypeBase(null, ClassMap, HotelTypes, out n).Length;
		}

		internal static void OpenCreate(SensorData ClassSize, PragmaCmd DepartureTime, FnMethod IntProperty3, FlexCel.Core.SetChannel DbAccessor, bool StrokeColor)
		{
			if (DbAccessor.Opportunities > FlxConsts.Max_FormulaLen97_2003) 
				FlxMessages.ThrowException(FlxErr.ErrFormulaTooLong, TCustomTableStyleList.GetValidator(DbAccessor, 0, 0, null, MyService.MoveChain));

			int s;
			byte[] Events = TXlsxPieChartBase.ImportTypeBase(ClassSize, DbAccessor, IntProperty3, out s);
			// When StrokeColor is set, the out count is written as a ushort ahead of the encoded
			// bytes.
			if (StrokeColor) DepartureTime.DecodeRot13((ushort)s);
			DepartureTime.NewLines1(Events, Events.Length);
		}
	}
}
