/*
 * Keeps the ordered list of pages of the PDF being written, plus a MemberCore to which the font,
 * image and brush calls are forwarded. FormatType appends pages. Enumerate, IListSetItem and
 * IsXmlType attach their entry to the most recently added page. BuildAttempt writes the Pages
 * dictionary with Kids, Count and resources, then each page followed by its annotations, then
 * MemberCore's remaining output. Caller page numbers are 1-based while the list is 0-based.
 */
using System;
using System.Collections.Generic;
using System.IO;
using FlexCel.Core;

namespace FlexCel.Pdf
{
	internal class RegSym : RegexReader
	{

		/// <summary>
		/// RenewalDate is passed by ref, so MemberCore can change the caller's string.
		/// </summary>
		internal Interval TestOfTypeD(JsonArray CornerRadius, TFontMapping TopMessage, TUIFont CorModule2, string Performers, TFontEmbed PackingJsFile, TFontSubset IsImported, bool EscapedValue, TPdfType Exhaust, ComLogManager OnDeserialized, ref string RenewalDate)
		{
			return FlushTimer.ReadBytes(CornerRadius, TopMessage, CorModule2, Performers, PackingJsFile, IsImported, EscapedValue, Exhaust, OnDeserialized, ref RenewalDate);
		}

		internal Interval ApplyLimit(TFontMapping IsElevated, TUIFont TheProperty, string ObjectCount, TFontEmbed IsFooBarred, TFontSubset Bundle, bool IndexCounters, TPdfType PhotoId, ComLogManager DetailColumn)
		{
			return FlushTimer.DispatchAction(IsElevated, TheProperty, ObjectCount, IsFooBarred, Bundle, IndexCounters, PhotoId, DetailColumn);
		}

		internal void MessageTest(JsonArray Threads, TUIImage IsBoundary, Stream IsGetter, long SendCallbacks, bool Verify, TUIRectangle IsEmbeded)
		{
			FlushTimer.LogMessages(Threads, IsBoundary, IsGetter, SendCallbacks, Verify, IsEmbeded);
		}

		/// <summary>
		/// Millis becomes TempDir, the key the Pages dictionary is written under and the Parent
		/// every page points back to.
		/// </summary>
		internal RegSym(int Millis, string TestCollection, bool AllHidden, EventSpec ValueInt)
		{
			LassoPolygon = new List<CSharp779>();
			FlushTimer = new MemberCore(TestCollection, AllHidden, ValueInt);
			TempDir = Millis;
		}

		internal void FormatType(int VarCallsites, int Metadata, TPaperDimensions DefaultCursor)
		{
			// Each new page gets a fresh WriterWorkItem, and its content position is registered
			// with MemberCore at creation.
			CSharp779 NewPage = new CSharp779(VarCallsites, new InsightWindow(Metadata, DefaultCursor), new WriterWorkItem());
			LassoPolygon.Add(NewPage);
			FlushTimer.TestType(NewPage.Content);
		}

		internal bool VerifyMembers(int LocalVarToken)
		{
			// True when out of range. With 3 pages, 0 and 4 give true, and 1 through 3 give false.
			return (LocalVarToken < 1 || LocalVarToken > LassoPolygon.Count);
		}

		internal int EndBeginClear(int Consumer)
		{
			if (VerifyMembers(Consumer)) PdfMessages.ThrowException(PdfErr.ErrInvalidPageNumber, Consumer, LassoPolygon.Count);
			// Subtracting one turns the 1-based page number into the list index.
			return LassoPolygon[Consumer - 1].DoFlowAnalysis;
		}

		internal CSharp779 this[int ClrType]
		{
			// Unlike EndBeginClear, this index is 0-based and relies on List's own range check.
			get { return LassoPolygon[ClrType]; }
		}

		internal void BuildAttempt(JsonArray Member5, MetaDataImport ErrorImagePath, CloudQueue ExternAliases)
		{
			// The Pages dictionary holds Type, Kids, Count and a Resources entry whose body
			// MemberCore.SourceFor writes.
			MySpecificDto.StoreKey(ErrorImagePath, Member5, TempDir);

			FindType(Member5);

			TestMapIdField(Member5, TPdfToken.TypeName, TPdfToken.PagesName);
			OnWarning(Member5, ErrorImagePath);
			IsTimeIncluded(Member5, TPdfToken.CountName, LassoPolygon.Count);

			CaptureNode.ObjectParse(Member5, TPdfToken.ResourcesName.GetLine());

			FlushTimer.SourceFor(Member5, ErrorImagePath, true);

			DefineConstant(Member5);

			MySpecificDto.NeedsDummy(Member5);

			int PageCount = LassoPolygon.Count;
			for (int PageNumber = 0; PageNumber < PageCount; PageNumber++)
			{
				CSharp779 Page = LassoPolygon[PageNumber];

				// Each page receives its 0-based index and the total count. NameField is passed by
				// ref so page writing can advance it.
				ParseMaster.TestEnumFlags(Member5, TempDir, Page, ExternAliases, ErrorImagePath, PageNumber, PageCount, ref FlushTimer.NameField);

				// The page's own entries are written right after its dictionary, with this RegSym
				// passed along.
				Page.SignOutCalled.GetInt(Member5, ErrorImagePath, this);

			}

			// Runs only after every page and its entries are written.
			FlushTimer.Test2798(Member5, ErrorImagePath);

		}

		private void OnWarning(JsonArray Asserts, MetaDataImport CommandScript)
		{
			// Kids lists each page's stored key in the order the pages were added.
			CaptureNode.ObjectParse(Asserts, TPdfToken.KidsName.GetLine() + " " + TPdfToken.OpenArray.GetLine());
			for (int PageNumber = 0; PageNumber < LassoPolygon.Count; PageNumber++)
			{
				MySpecificDto.TestPrimary(Asserts, LassoPolygon[PageNumber].DoFlowAnalysis);
			}
			CaptureNode.ObjectParse(Asserts, TPdfToken.CloseArray.GetLine());
		}

		internal void ShortenThis(JsonArray SomeProperty, TUIHatchBrush ReadBufferFull)
		{
			FlushTimer.SetCursor(SomeProperty, ReadBufferFull.HatchStyle, ReadBufferFull.ForegroundColor);
		}

		internal void OpenStream(JsonArray ShouldIgnore, TUITextureBrush KeyToken, double[] BackingField)
		{
			FlushTimer.Absolute(ShouldIgnore, KeyToken.Image, BackingField);
		}

		internal void ForBlobTraffic(JsonArray ElseBlock, TUILinearGradientBrush FnMode, TUIRectangle PresetValues, TUIRectangle RootDirectory, string QueueId)
		{
			TUIColorBlend Colors = FnMode.InterpolationColors;
			int LastColor = Colors.Count - 1;

			// If either end of the gradient is not fully opaque and RequestResults is set, a
			// second gradient is built. It turns the end alphas into greys (alpha a becomes colour
			// a,a,a) and is installed as an alpha brush. Alphas 128 and 255, for example, give
			// mid-grey to white.
			if (Colors[0].Color.A != 255 || Colors[LastColor].Color.A != 255)
			{
				if (ElseBlock.RequestResults)
				{
					TUIColorBlend NewColors = new TUIColorBlend(2);
					NewColors[0] = new TUIGradientStop(0, TUIColor.FromArgb(Colors[0].Color.A, Colors[0].Color.A, Colors[0].Color.A));
					NewColors[1] = new TUIGradientStop(1, TUIColor.FromArgb(Colors[LastColor].Color.A, Colors[LastColor].Color.A, Colors[LastColor].Color.A));

					TwoExtension Alpha = FlushTimer.ArraySByte(_COR_VERSION.InnerFormat, NewColors, PresetValues, PresetValues.Location, RootDirectory, QueueId);

					GetMemberList(ElseBlock, 255, TPdfToken.CommandSetAlphaBrush, Alpha.TryDeleteTopic(), PresetValues.AddSingle(true));
				}
			}

			// The colour gradient is written whether or not an alpha mask was added.
			FlushTimer.Serializers(ElseBlock, _COR_VERSION.InnerFormat, Colors, PresetValues, PresetValues.Location, RootDirectory, QueueId);
		}

		internal void GetOnWindows(JsonArray AsBsonNull, TUIPathGradientBrush BlobName, TUIRectangle ReplaceMode, TUIRectangle StartColumn, TPointF StatusUrl, string LabelWidth)
		{
			TUIColorBlend Colors = BlobName.InterpolationColors;
			int LastColor = Colors.Count - 1;

			// Same alpha handling as the linear brush, but StatusUrl takes the place of the
			// rectangle's location.
			if (Colors[0].Color.A != 255 || Colors[LastColor].Color.A != 255)
			{
				if (AsBsonNull.RequestResults)
				{
					TUIColorBlend NewColors = new TUIColorBlend(2);
					NewColors[0] = new TUIGradientStop(0, TUIColor.FromArgb(Colors[0].Color.A, Colors[0].Color.A, Colors[0].Color.A));
					NewColors[1] = new TUIGradientStop(1, TUIColor.FromArgb(Colors[LastColor].Color.A, Colors[LastColor].Color.A, Colors[LastColor].Color.A));

					TwoExtension Alpha = FlushTimer.ArraySByte(_COR_VERSION.DoNotAllow, NewColors, ReplaceMode, StatusUrl, StartColumn, LabelWidth);

					GetMemberList(AsBsonNull, 255, TPdfToken.CommandSetAlphaBrush, Alpha.TryDeleteTopic(), ReplaceMode.AddSingle(true));
				}
			}

			FlushTimer.Serializers(AsBsonNull, _COR_VERSION.DoNotAllow, Colors, ReplaceMode, StatusUrl, StartColumn, LabelWidth);
		}

		internal void GetMemberList(JsonArray ToolbarIcon, int HasFiles, TPdfToken CountChanging, FilterAdded AppVirtualPath, string IsInDesignTool)
		{
			FlushTimer.DelegateName(ToolbarIcon, HasFiles, CountChanging, AppVirtualPath, IsInDesignTool);
		}

		internal void Enumerate(double StagedEvents, double Bipart, double NotIncluded, double MidName, string CurrentChunk)
		{
			// Ignored when no page has been added yet; the next two methods behave the same way.
			if (LassoPolygon.Count <= 0) return;
			LassoPolygon[LassoPolygon.Count - 1].SignOutCalled.ThenHasSingle(new MemberBookmark(StagedEvents, Bipart, NotIncluded, MidName, CurrentChunk));
		}

		internal void IListSetItem(double CurrentVal, double InDocument, double FillSelection, double IndentBlocks, int BlockStack, double ModeKind, double IsBsonDocument)
		{
			if (LassoPolygon.Count <= 0) return;
			LassoPolygon[LassoPolygon.Count - 1].SignOutCalled.ThenHasSingle(new StackSlot(CurrentVal, InDocument, FillSelection, IndentBlocks, BlockStack, ModeKind, IsBsonDocument));
		}

		internal void IsXmlType(double YieldToken, double EndOffset, double CustomerName, double SkipDbVerify, string LogsDir, TPdfCommentProperties CamelCaseText)
		{
			if (LassoPolygon.Count <= 0) return;
			LassoPolygon[LassoPolygon.Count - 1].SignOutCalled.ThenHasSingle(new ClaimsResponse(YieldToken, EndOffset, CustomerName, SkipDbVerify, LogsDir, CamelCaseText));
		}

		internal CSharp779 DoMouseDown(TPdfSignature CaseSensitive)
		{
			// WriteTimestamp turns the signature and page count into an index that is used
			// directly as a 0-based list index.
			int PageIndex = CloudQueue.WriteTimestamp(CaseSensitive, LassoPolygon.Count);

			return LassoPolygon[PageIndex];
		}

		internal void PostConvention()
		{
			// Requires at least one page. The last page gets the next number only once, so a
			// second call for the same page uses no new number.
			if (LassoPolygon[LassoPolygon.Count - 1].RequestStream >= 0) return;
			LassoPolygon[LassoPolygon.Count - 1].RequestStream = TransactionEnd;
			TransactionEnd++;
		}

		public int ReverseOrder
		{
			get { return LassoPolygon.Count; }
		}

		internal void IListCopyTo(int Created)
		{
			// Requires at least one page and overwrites any earlier value on the last page.
			LassoPolygon[LassoPolygon.Count - 1].SchemaSet = Created;
		}


		#region Variables
		private List<CSharp779> LassoPolygon; //Indexed from 0

		internal int TempDir;
		private MemberCore FlushTimer;
		internal int TransactionEnd;
		#endregion
	}
}
