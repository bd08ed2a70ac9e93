/*
 * Specialises FakeController for a sheet that reports itself as a worksheet or a dialog, and
 * builds a new one from an empty workbook template embedded in the assembly. FindWith creates the
 * instance, and GenLocal picks the template for the requested file format and copies it into
 * memory. GetImageUrl then reads the template record by record up to the record with CShort 10,
 * hands the reader to SubscribeToAll and WrapPong, and runs ExecuteBatch over every ParentHost
 * entry. Content removal goes through RemoveJob, or through the section-by-section removal in
 * DownloadItem.
 */
using System;
using System.IO;
using FlexCel.Core;
using FlexCel.Render;
using FlexCel.Pdf;
using FlexCel.Report;

namespace FlexCel.XlsAdapter
{
	internal class IndexInfo: FakeController
	{

		/// <summary>
		/// The last base argument is false here. DocsList gets LastStatement set only when the base
		/// constructor left it non-null.
		/// </summary>
		internal IndexInfo(VBLexerMemento IsCovariant, bool InstanceType, bool EncryptedKey, Guid BinaryValue)
			: base(IsCovariant, InstanceType, EncryptedKey, BinaryValue, false)
		{
			if (DocsList != null)
				DocsList.LastStatement = true;
		}

		/// <summary>
		/// Overrides the base factory so that instances created through it are IndexInfo too.
		/// </summary>
		protected override FakeController FindOrders(VBLexerMemento InPath, bool SetIsSpecified, bool LayoutProperty, Guid Attendee)
		{
			return new IndexInfo(InPath, SetIsSpecified, LayoutProperty, Attendee);
		}

		internal override TSheetType FloatValue
		{
			get
			{
				// A Dialog type needs MethodGroup loaded with its Pipeline flag GroupExpansion
				// set. Anything else, including a null MethodGroup, is a Worksheet.
				if (MethodGroup != null && MethodGroup.Pipeline.GroupExpansion)
					return TSheetType.Dialog;
				return TSheetType.Worksheet;
			}
		}

		internal override void DeleteCalendar()
		{
			base.DeleteCalendar();
		}

		internal override void ParseEmpty(PragmaCmd HoistedReturn, OutlineData VersionFile)
		{
			RemoveJob(HoistedReturn, VersionFile, null);
		}

		#region Recalc Stuff

		/// <summary>
		/// Differs from ParseEmpty only in passing InsertSQL to RemoveJob instead of null.
		/// </summary>
		internal override void LaunchProcess(PragmaCmd IsBuiltIn, OutlineData IsOnce, int WrappedMap, FlexCel.Core.TXlsCellRange InsertSQL)
		{
			RemoveJob(IsBuiltIn, IsOnce, InsertSQL);
		}

		#endregion
		
		internal override void DownloadItem(MatcherHelpers AreaName, AFnImpl UrlReferrer)
		{
			// Both CommandResult and ContextKey must be loaded; otherwise ErrSectionNotLoaded is
			// reported before anything is removed.
			if (CommandResult == null || ContextKey == null)
				XlsMessages.ThrowException(XlsErr.ErrSectionNotLoaded);

			// CommandResult is handled first and ContextKey last, with the other sections in
			// between, all with the same AreaName and UrlReferrer.
			CommandResult.RemoveOrThrow(AreaName, 0, UrlReferrer);

			MethodGroup.BindInt64(AreaName, UrlReferrer);
			DocsList.EndOfWord4 (AreaName, UrlReferrer);
			OriginalBounds.InferInPhases(AreaName, UrlReferrer);
			ParentHost[0].Sentiment(AreaName, UrlReferrer);
			ParentHost[0].GenericExecute.ExecuteView(AreaName, UrlReferrer);

			ContextKey.RemoveOrThrow(AreaName, 0, UrlReferrer);
		}

		internal static Stream GenLocal(TExcelFileFormat StreetName)
		{
			Stream RetIgnoreCase;

			using (var Zip = new TZippyReader(true))
			{
				// A null resource stream is reported as ErrInternal.
				Stream EmbStream = AssemblyHelper.GetFlexCelAssembly().GetManifestResourceStream("FlexCel.XlsAdapter.EmptyFiles.zip");
				if (EmbStream == null)
					FlxMessages.ThrowException(FlxErr.ErrInternal);

				Zip.Open(EmbStream, true);

				// v2021 reads the 2019 template, and any format without its own case gets
				// EmptyWorkbook.xls.
				switch (StreetName)
				{
					case TExcelFileFormat.v2007:
						using (Stream Fmt = Zip.GetFile("EmptyWorkbook2007.xls"))
							RetIgnoreCase = OnToolRemoved(Fmt);
						break;

					case TExcelFileFormat.v2010:
						using (Stream Fmt = Zip.GetFile("EmptyWorkbook2010.xls"))
							RetIgnoreCase = OnToolRemoved(Fmt);
						break;

					case TExcelFileFormat.v2013:
						using (Stream Fmt = Zip.GetFile("EmptyWorkbook2013.xls"))
							RetIgnoreCase = OnToolRemoved(Fmt);
						break;

					case TExcelFileFormat.v2016:
						using (Stream Fmt = Zip.GetFile("EmptyWorkbook2016.xls"))
							RetIgnoreCase = OnToolRemoved(Fmt);
						break;

					case TExcelFileFormat.v2019:
						using (Stream Fmt = Zip.GetFile("EmptyWorkbook2019.xls"))
							RetIgnoreCase = OnToolRemoved(Fmt);
						break;

					case TExcelFileFormat.v2021:
						using (Stream Fmt = Zip.GetFile("EmptyWorkbook2019.xls"))
							RetIgnoreCase = OnToolRemoved(Fmt);
						break;

					case TExcelFileFormat.v2023:
						using (Stream Fmt = Zip.GetFile("EmptyWorkbook2023.xls"))
							RetIgnoreCase = OnToolRemoved(Fmt);
						break;

					default:
						using (Stream Fmt = Zip.GetFile("EmptyWorkbook.xls"))
							RetIgnoreCase = OnToolRemoved(Fmt);
						break;
				}

 
			}
			// The template was copied into a MemoryStream, so the returned stream can still be
			// read after the zip reader is disposed.
			return RetIgnoreCase;
		}

		private static Stream OnToolRemoved(Stream MenuOrder)
		{
			// The capacity is the source length plus 16, and the position is reset to 0 so that
			// callers read from the start.
			MemoryStream ContainingType = new MemoryStream((int)MenuOrder.Length + 16);
			Sh.CopyStream(MenuOrder, ContainingType);
			ContainingType.Position = 0;
			return ContainingType;
		}

		internal static IndexInfo FindWith(VBLexerMemento DurationType, TXlsBiffVersion IntegralSets, TExcelFileFormat Counter2)
		{
			// Each new workbook gets a fresh Guid, and both of its flags are false.
			IndexInfo parseNotSync = new IndexInfo(DurationType, false, false,  System.Guid.NewGuid());

			parseNotSync.GetImageUrl(DurationType, IntegralSets, Counter2);
			return parseNotSync;
		}


		private void GetImageUrl(VBLexerMemento JsonEncode, TXlsBiffVersion TextBackground, TExcelFileFormat RelativePath)
		{
			var SkipEmailCheck = new DummyTool(null);
			using (Stream s = GenLocal(RelativePath))
			using (TfBased w = new TfBased (s))
			{
				w.LoadCardJson("Workbook");
				
				MyBinaryWriter ExtractResult = new JoinConfig(w, JsonEncode.Values2, JsonEncode.StartDate, JsonEncode.PersonType, JsonEncode.Endtime, JsonEncode.ForeignKeys, SkipEmailCheck, TextBackground, JsonEncode.BarValue2, null, JsonEncode.BadLength, JsonEncode);
				ExtractResult.GetIntProperty();

				UnaryPixelOp Record = null;
				// Records are read and discarded until one with CShort 10 arrives; SetElement is
				// called only after that point.
				do
				{
					Record = ExtractResult.ShowStores();
				} while (Record.CShort != 10);

				SqlBuilder ColonPlus = ExtractResult.SetElement();

				SubscribeToAll(ExtractResult, ColonPlus);
				WrapPong();
			}
		

			// Runs after the template stream and reader are disposed, once for every ParentHost
			// entry, with false as the second argument.
			for (int i = 0; i < ParentHost.Length; i++) 
				ExecuteBatch(i, false);
		}
	}
}
