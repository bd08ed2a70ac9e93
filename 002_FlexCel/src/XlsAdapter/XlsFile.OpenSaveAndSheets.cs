/*
 * Opens workbooks from Open XML, Pxl and delimited text sources, and saves them as Xls, Xlsx,
 * Xlsm, Pxl or text. It also exposes the properties of the active sheet and window. Loading fills
 * the HttpPortCmd model, points UsingClauses at the active sheet and records the source format in
 * SpeedOrders, which later serves as the fallback save format. Open XML loading also sets
 * ClassProps, the container bytes that Xls saving starts from. Saving resolves the format and the
 * template flag, sets per-window sheet flags, recalculates and then hands off to the writer for
 * that format. Public sheet indexes are 1-based and are shifted down by one before they reach
 * HttpPortCmd.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Security.Cryptography;
using System.Runtime.InteropServices;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using FlexCel.Core;
using CV_Column = FlexCel.XlsCrypto.CV_Column;

namespace FlexCel.XlsAdapter
{
    public partial class XlsFile: ExcelFile
    {
        /// <summary>
        /// Loads an Open XML package into HttpPortCmd. It returns false without loading anything
        /// when the reader reports InsertOrMerge. In that case CaptionText has already been cleared
        /// but no other state has changed. On success it leaves ClassProps, UsingClauses and
        /// SpeedOrders set so that the workbook can be saved.
        /// </summary>
        private bool CreateProfile(Stream txt, bool isVbaNoColumns)
        {
			CaptionText = null;
			bool xlsm;
			
			// The reader is disposed at the end of the block, so everything needed from it,
			// including Annotation, must be taken inside the block.
			using (TOpenXmlReader ud = new TOpenXmlReader(txt, isVbaNoColumns, new TEncryptionData(Protection), ActiveFileName, ErrorActions, RecoveryMode, true, ref LeftButton))
			{
				if (ud.InsertOrMerge) return false;

				OnKey.SetFields();

				HttpPortCmd.ZeroInZeroOut();

                // The shared string table and the cell reader are built before the TXlsxReader
                // that receives them, and the model is filled by OnInlineSByte.
                TSharedStringTable resourcePath = ExecuteHook(HttpPortCmd);
                TVirtualCellReader int32Enum = DivRem();
                TXlsxReader n = new TXlsxReader(ud, this, resourcePath, int32Enum);
                HttpPortCmd.OnInlineSByte(n, Protection, out xlsm);
                // Runs after the whole package has been read, so it reports on the completed load.
                n.TestException();

                // Annotation is kept because both the Open XML writer and SaveForHashing write it
                // out again.
                Annotation = ud.CanInlineInto();
			}
            SystemVersion = null;
            ScrollTarget = null;

			// An Open XML source has no binary container, so a fresh one is built. Saving as Xls
			// needs it, and AsRange throws ErrNotConnected while ClassProps is null.
			ClassProps = OnAgeChanged();

			ActiveBuffer2();

			// NugetFile is 1-based, so sheet 1 maps to Sheets[0].
			UsingClauses = HttpPortCmd.Sheets[NugetFile - 1];

			// The xlsm flag comes from OnInlineSByte. It decides which Open XML format a later
			// Save with Automatic falls back to.
			if (xlsm) 
                SpeedOrders = TFileFormats.Xlsm; 
            else 
                SpeedOrders = TFileFormats.Xlsx;

            return true;
        }

		/// <summary>
		/// Every "now" in this file comes from here. OnNewLine passes the same value for both
		/// times, so they are identical.
		/// </summary>
		private static DateTime GetSentences3()
        {
            return DateTime.UtcNow;
        }

        /// <summary>
        /// Builds an empty binary container from the v2007 template stream. Its summary stream gets
        /// the current time, and the copy is written to memory.
        /// </summary>
        private static byte[] OnAgeChanged()
        {
            using (Stream stream = TWorksheet.MixedGeneric(TExcelFileFormat.v2007))
            {
                using (MemoryStream ms = new MemoryStream()) 
                {
                    using (TOle2File bc = new TOle2File(stream))
                    {
						// Both flags are true, so ApplyBinding receives the delete request for
						// both summary streams on a fresh container.
						OnNewLine(bc, true, true);
                        // The copy is written to ms, with "Workbook" as the stream whose contents
                        // the later writer supplies.
                        bc.GetCharAt(ms, "Workbook", ValidateResult.GetStringIndex<string>());
                    }
                    return ms.ToArray();
                }
            }
        }

        private static void OnNewLine(TOle2File bc, bool deleteSummaryInformation, bool deleteDocumentSummaryInformation)
        {
			// The binding is applied only when the container already has a summary information
			// stream. Otherwise the container is left as it is.
			if (bc.SoftWait("\x05" + "SummaryInformation", true))
			{

				TOlePropertySet ss = new TOlePropertySet();
				var now = GetSentences3();
				ss.ApplyBinding(bc, now, now, deleteSummaryInformation, deleteDocumentSummaryInformation);
			}
		}

		/// <summary>
		/// Loads a Pxl stream into a temporary TWorkbook, then moves it into HttpPortCmd. It
		/// returns false, before any transfer, when the loader fails.
		/// </summary>
		private bool CastNegation(Stream stream, bool isVbaNoColumns)
        {
            // The loader collects sheet range references here. They can only be bound after the
            // sheets exist in HttpPortCmd, which is why binding happens after the using block.
            TSheetRangeReferenceList named = new TSheetRangeReferenceList();
            
            TWorkbook wanted = new TWorkbook(this, OnKey);

            using (wanted.Globals.NotEmpty())
            {
                // Starts from a one-sheet file, so the sheet insertion below only has to add the
                // missing sheets.
                NewFile(1);

                TSharedStringTable resourcePath = ExecuteHook(wanted);
                TVirtualCellReader int32Enum = DivRem();
                TPocketExcelLoader u = new TPocketExcelLoader(stream, named, new TEncryptionData(Protection), resourcePath, this, wanted.Globals.Borders, wanted.Globals.Fills, this, wanted.Globals.XFIndexMap, HttpPortCmd.Globals.RawImageStream.WideLongValueMemoryStream, HttpPortCmd.Globals.Names, int32Enum, wanted.Globals);

				if (!u.FixAllTypes()) 
					return false;

				wanted.LengthRange(u, Protection);

                // For example, with 3 loaded sheets, 2 sheets are inserted before sheet 2. The new
                // file then has 3 sheets, matching the loaded workbook before BodyDelegate takes
                // over its contents.
                if (wanted.Sheets.Count > 1) InsertAndCopySheets(0, 2, wanted.Sheets.Count - 1);
                
                HttpPortCmd.BodyDelegate(wanted);
            }

            for (int i = 0; i < named.Count; i++)
            {
                // This binding uses the final sheet count and external references of HttpPortCmd,
                // so it must follow BodyDelegate.
                named[i].BindNull(HttpPortCmd.Globals.SheetCount, HttpPortCmd.Globals.ExternalReferences);
            }


			ActiveBuffer2();

			UsingClauses = HttpPortCmd.Sheets[NugetFile - 1];


			SpeedOrders = TFileFormats.Pxl;
            return true;
        }

        /// <summary>
        /// Replaces the workbook with a single sheet filled from delimited text, using '"' as the
        /// text qualifier. Marking it as Xls makes Xls the fallback format when saving with
        /// Automatic.
        /// </summary>
        void BuildDatabase(StreamReader reader, char delimiter, int firstRow, int firstCol, ColumnImportType[] columnFormats, string[] dateFormats)
        {
            NewFile(1);
            UnaryMutator.VisitTag(reader, this, delimiter, '"', firstRow, firstCol, columnFormats, dateFormats);
            SpeedOrders = TFileFormats.Xls;
        }

        /// <summary>
        /// An explicit format always wins. Otherwise the extension decides, compared
        /// case-insensitively: "Book.XLTM" lowercases to ".xltm" and gives Xlsm. A null name or an
        /// unlisted extension falls back to DefaultFileFormat, which may itself still be Automatic.
        /// </summary>
        private TFileFormats PushNewItem(string? fileName, TFileFormats fileFormat)
        {
            if (fileFormat != TFileFormats.Automatic) return fileFormat;

            if (fileName != null)
            {
                switch (Path.GetExtension(fileName).ToLowerInvariant())
                {
                    case ".xlsx":
                    case ".xltx":
                        return TFileFormats.Xlsx;
                    case ".xlsm":
                    case ".xltm":
                        return TFileFormats.Xlsm;
                    case ".xls":
                    case ".xlt":
                        return TFileFormats.Xls;
                    case ".csv":
                        return TFileFormats.Text;
                    case ".txt":
                        return TFileFormats.Text;
                    case ".pxl":
                        return TFileFormats.Pxl;
                }
            }

            return DefaultFileFormat;
        }

        /// <summary>
        /// Template extensions give true and the normal workbook extensions give false. Any other
        /// extension, such as ".csv", or a null name keeps the current IsXltTemplate value.
        /// </summary>
        private bool ReadFromXml(string? aFileName)
        {
            if (aFileName != null )
            {
                switch (Path.GetExtension(aFileName).ToLowerInvariant())
                {
                    case ".xlsx":
                    case ".xlsm":
                    case ".xls":
                        return false; 

                    case ".xltx":
                    case ".xltm":
                    case ".xlt":
                        return true;
                }
            }

            return IsXltTemplate;
        }

        #region ExcelFile Members


        /// <summary>
        /// Imports into the existing sheet without calling NewFile, unlike BuildDatabase, and
        /// leaves SpeedOrders unchanged.
        /// </summary>
        public override void Import(TextReader aTextReader, int firstRow, int firstCol, char delimiter, char textQualifier, ColumnImportType[] columnFormats, string[] dateFormats)
        {
            UnaryMutator.VisitTag(aTextReader, this, delimiter, textQualifier, firstRow, firstCol, columnFormats, dateFormats);
        }

        public override void Import(TextReader aTextReader, int firstRow, int firstCol, int[] columnWidths, ColumnImportType[] columnFormats, string[] dateFormats)
        {
            ValueResolver.CheckOut(aTextReader, this, columnWidths, firstRow, firstCol, columnFormats, dateFormats);
        }

		/// <summary>
		/// The template flag derived from fileName applies only for the duration of this save. The
		/// finally block restores it even when writing throws.
		/// </summary>
		public override void Save(string? fileName, TFileFormats fileFormat, char delimiter, Encoding? fileEncoding)
		{
            try
            {
                bool newIsXlt;
				bool oldise = IsXltTemplate;
                fileFormat = GetRuntimeMain(fileName, fileFormat, out newIsXlt);
                try
                {
                IsXltTemplate = newIsXlt;
			
					// Without AllowOverwritingFiles, CreateNew makes an existing file raise
					// IOException instead of being replaced.
					FileMode fm = FileMode.CreateNew;
					if (AllowOverwritingFiles) fm = FileMode.Create;
					FileAccess fa = FileAccess.Write;
					// Only Xlsx and Xlsm get read-write access; every other format opens the file
					// for writing only.
					if (fileFormat == TFileFormats.Xlsx || fileFormat == TFileFormats.Xlsm) fa = FileAccess.ReadWrite;
					using (FileStream fs = new FileStream(fileName!, fm, fa))
					{
						Save(fs, fileFormat, delimiter, fileEncoding);
					}
                }
                finally
                {
                    IsXltTemplate = oldise;
                }
            }
            catch (IOException)
            {
                // IOException is rethrown without deleting anything, so a file that CreateNew
                // refused to replace stays intact.
                throw;
            }
            catch (FlexCelException)
            {
                // A FlexCelException that occurs after the file was created deletes the partial
                // output before it propagates.
                File.Delete(fileName!);
                throw;
            }

            // CommandMargin records the name only after a save that did not throw.
            CommandMargin = fileName;            
        }		
        
        /// <summary>
        /// Smart mode needs recalculation only when NeedsRecalc is set. Forced and OnEveryChange
        /// always need it, and any other mode never does.
        /// </summary>
        private bool AfterRollback()
        {
            return (RecalcMode == TRecalcMode.Smart && NeedsRecalc) || RecalcMode == TRecalcMode.Forced || RecalcMode == TRecalcMode.OnEveryChange;
        }        

        public override void Save(Stream aStream, TFileFormats fileFormat, char delimiter, Encoding? fileEncoding)
        {
        
			Logical3();
			bool newIsXlt;
			bool oldise = IsXltTemplate;
            // Only a FileStream gives a name. For other streams, the template flag keeps its
            // current value and an Automatic format resolves to DefaultFileFormat, or to
            // SpeedOrders if that is also Automatic.
            string? fileName = (aStream as FileStream)?.Name;
			fileFormat = GetRuntimeMain(fileName, fileFormat, out newIsXlt);
			try
			{
				IsXltTemplate = newIsXlt;
				AsRange(aStream, fileFormat, delimiter, fileEncoding);
			}
			finally
			{
				IsXltTemplate = oldise;
			}
        }

		/// <summary>
		/// Requires ClassProps to be set by a load. It updates the window flags of each sheet and
		/// recalculates before writing in the resolved format, which must no longer be Automatic.
		/// </summary>
		private void AsRange(Stream stream, TFileFormats fileFormat, char delimiter, Encoding? fileEncoding)
		{
			if (ClassProps == null) FlxMessages.ThrowException(FlxErr.ErrNotConnected);

			// i indexes the windows. In window 0 the active sheet is flagged true. In every
			// window, hidden sheets are flagged false, while visible non-active sheets keep their
			// flags.
			for (int i = 0; i < HttpPortCmd.Globals.ClauseHandlers.Length; i++)
			{
                int visibleSheetIndex = -1;
                bool noneEscaped = false;

				for (int j = 0; j < SheetCount; j++)
				{
					if (j == NugetFile - 1 && i == 0) HttpPortCmd.Sheets[j].FromStringTest(i, true);
					else if (HttpPortCmd.Globals.ChannelGetter(j) != TXlsSheetVisible.Visible)
						HttpPortCmd.Sheets[j].FromStringTest(i,false);

					// Only windows after the first are checked for a sheet that reports
					// DoEscapeTest. The first visible sheet is recorded as the fallback.
					if (i > 0 && HttpPortCmd.Sheets[j].DoEscapeTest(i)) noneEscaped = true;
                    if (visibleSheetIndex == -1 && HttpPortCmd.Globals.ChannelGetter(j) == TXlsSheetVisible.Visible) visibleSheetIndex = j;
				}

				// When no sheet did so in a window after the first, the first visible sheet gets
				// FromStringTest(i, true). Nothing happens when every sheet is hidden (index
				// stays -1).
				if (i > 0 && !noneEscaped && visibleSheetIndex > -1)
				{
					HttpPortCmd.Sheets[visibleSheetIndex].FromStringTest(i, true);
				}
			}
			
			// Recalculation runs once, after the window flags are set and before any format is
			// written.
			Recalc(false);	

			switch(fileFormat)
			{
				case TFileFormats.Automatic:
                    XlsMessages.ThrowException(XlsErr.ErrInternal);
					return;
  			
				case TFileFormats.Xls:
                    // IsLoadLine returns a new array, so ClassProps itself stays unchanged by the
                    // Xls save.
                    using (MemoryStream ms = new MemoryStream(IsLoadLine(ClassProps!)))
                    using (TOle2File bc = new TOle2File(ms))
                    {   
						string password = Protection.OpenPassword;
						// When there is no open password but a workbook password is set, the file
						// is still encrypted, using this fixed password.
						if (password.Length == 0 && Protection.HasWorkbookPassword) password = "VelvetSweatshop";
						if (password.Length > 0)
						{
							// The cipher is chosen by EncryptionType. An unsupported type throws
							// before anything is written to the stream.
							switch (Protection.EncryptionType)
							{
								case TEncryptionType.XorStandard:
                                    bc.EncryptionData.Cipher = new EFunction(password);
                                    break;
								case TEncryptionType.Standard:
                                    bc.EncryptionData.Cipher = new CV_Column(password, false);
                                    break;
								case TEncryptionType.Strong:
                                    bc.EncryptionData.Cipher = new FacebookClient(password, false);
                                    break;
								default:
                                    XlsMessages.ThrowException(XlsErr.ErrNotSupportedEncryption);
                                    break;
							}

						}

						// The container copy goes to the output stream. The workbook records are
						// then written through bc.
						bc.GetCharAt(stream, "Workbook", ValidateResult.GetStringIndex<string>());
						HttpPortCmd.GetRecordCount(bc, new TSaveData(this, HttpPortCmd.Globals.Borders, HttpPortCmd.Globals, XlsBiffVersion, ErrorActions));
					}
					return;
  
				case TFileFormats.Text:
					// EncodingNotNull supplies an encoding when fileEncoding is null.
					using (StreamWriter sw = new StreamWriter(new FlexCel.Core.BatchSample(stream), EncodingNotNull(fileEncoding)))
					{
						UnaryMutator.CreateTestPlan(sw, this, delimiter, true, BaseType.Median);
					}
					return;
				
				case TFileFormats.Pxl:
					HttpPortCmd.SaveToPxl(new TPxlStream(stream));
					return;

				case TFileFormats.Xlsx:
					EmitLoad(stream, false, IsXltTemplate);
					return;

				case TFileFormats.Xlsm:
					// Strict Open XML can be saved as Xlsx but not as Xlsm; the Xlsm case throws
					// instead.
					if (StrictOpenXml) FlxMessages.ThrowException(FlxErr.ErrCantSaveStrictXlsm);

					EmitLoad(stream, true, IsXltTemplate);
					return;

				default:
					XlsMessages.ThrowException(XlsErr.ErrFileIsNotSupported);
					return;
			}

		}

		/// <summary>
		/// Returns the container bytes for an Xls save: first the summary streams are rewritten
		/// from the document properties, then OnNewLine is applied unless both stored dates are to
		/// be kept.
		/// </summary>
		private byte[] IsLoadLine(byte[] stream)
		{
			stream = SetSummaryStreams(stream);
			bool hasLoadMethod1 = false;
			bool hasLoadAlteration = false;
			
			if (OnKey.Floating != null) 
			{
				hasLoadMethod1 = OnKey.Floating.Method1 && OnKey.Floating.MarkLocalA.HasValue;
				hasLoadAlteration = OnKey.Floating.Alteration && OnKey.Floating.FnDo18.HasValue;
			}

			// For example, if Method1 is set with MarkLocalA present but Alteration is off, the
			// call below becomes OnNewLine(bc, false, true).
			if (hasLoadMethod1 && hasLoadAlteration) return stream;

			using (MemoryStream stream1 = new MemoryStream(stream))
			{
				using (TOle2File bc = new TOle2File(stream1)) 
				{
					OnNewLine(bc, !hasLoadMethod1, !hasLoadAlteration);
				}
				return stream1.ToArray();
			}
		}
		
		/// <summary>
		/// Once the document properties were set (OnKey.Floating and OnKey.FdFamily hold them), the summary streams of the
		/// container are written anew from them. A container without such a stream gets one where its directory has a free entry.
		/// </summary>
		private byte[] SetSummaryStreams(byte[] stream)
		{
			// With neither property source set, the bytes are returned unchanged. Otherwise, a
			// missing source is replaced by an empty instance so that its fields read as null.
			if (OnKey.Floating == null && OnKey.FdFamily == null) return stream;
			Indirection f = OnKey.Floating ?? new Indirection();
			XmlDocRenderer d = OnKey.FdFamily ?? new XmlDocRenderer();
			SortedList<uint, object> si = new SortedList<uint, object>();
			// The values of property ids 2 (title) to 13 (last saved date); 10, the editing time, isn't kept.
			object[] values = { f.TcpEnvelope, f.OffParent, f.LeakDetector, f.Synchronous, f.CallCache, d.EventMessage, f.LastValueSent, f.UniqueChains, null, f.TheModel, f.MarkLocalA ?? GetSentences3(), f.FnDo18 ?? GetSentences3() };
			// A value is added only when it is non-null and not an empty string. Index i becomes
			// id i + 2, so values[0] gets id 2, values[11] gets id 13, and the null at index 8
			// leaves id 10 out.
			for (int i = 0; i < values.Length; i++) if (values[i] != null && !"".Equals(values[i])) si.Add(checked((uint)i + 2), values[i]);
			// The creating application is added under its own enum id, outside the 2 to 13 range
			// filled above.
			if (!string.IsNullOrEmpty(f.TokenList)) si.Add((uint)TPropertyId.NameOfCreatingApplication, f.TokenList);
			// The format id is that of the summary information property set. Only the main section
			// is written, so custom is null.
			stream = SetSummaryStream(stream, InsertCommand.TypesEmitted, new Guid("F29F85E0-4FF9-1068-AB91-08002B27B3D9"), si, null);

			SortedList<uint, object> dsi = new SortedList<uint, object>();
			object[] docValues = { f.UnlockedValue, d.NiSource, d.Queue, f.ResolveResults };
			TPropertyId[] docIds = { TPropertyId.Category, TPropertyId.Manager, TPropertyId.Company, TPropertyId.Status };
			// The enum values for these ids sit 65535 above the ids stored in the stream, so that
			// offset is subtracted. The checked cast throws if a value were ever below the offset.
			for (int i = 0; i < docIds.Length; i++) if (!string.IsNullOrEmpty((string)docValues[i])) dsi.Add(checked((uint)docIds[i] - 65535u), docValues[i]);
			// The version is read back as the stream's integer (VT_I4).
			if (int.TryParse(f.LightResource, out int version)) dsi.Add(checked((uint)TPropertyId.Version - 65535u), version);

			// The custom properties (of a custom properties part) go in the user defined section, numbered from 2; so does the
			// links base, as the blob "_PID_LINKBASE" (a null-terminated UTF-16 string) that the reader takes it from.
			SortedList<uint, object> custom = null;
			// Without custom properties and without a links base, custom stays null and only the
			// main section is written.
			bool linkBase = !string.IsNullOrEmpty(d.CapturedName);
			if ((OnKey.ColBegin != null && OnKey.ColBegin.HeaderKeyPress()) || linkBase)
			{
				SortedList<uint, string> names = new SortedList<uint, string>();
				// Entry 0 holds the id-to-name dictionary. Values start at id 2, so names.Count +
				// 2 gives 2, 3, 4 and so on.
				custom = new SortedList<uint, object> { { 0u, names } };
				foreach (string name in OnKey.ColBegin?.AllChars1() ?? new string[0])
				{
					TDocumentCustomProperty p = OnKey.ColBegin.EvaluateNode(name);
					object value = TOlePropertySet.CustomValue(p);
					// Properties that CustomValue cannot express are skipped. When a links base
					// exists, an existing "_PID_LINKBASE" property is skipped too, so that it is
					// written only once, from CapturedName.
					if (value == null || (linkBase && p.Name == "_PID_LINKBASE")) continue;
					uint id = checked((uint)names.Count + 2);
					names.Add(id, p.Name);
					custom.Add(id, value);
				}
				// For example, with two custom properties at ids 2 and 3, the links base gets id
				// 4.
				if (linkBase) { uint id = checked((uint)names.Count + 2); names.Add(id, "_PID_LINKBASE"); custom.Add(id, System.Text.Encoding.Unicode.GetBytes(d.CapturedName + "\0")); }
			}
			return SetSummaryStream(stream, InsertCommand.RunOnce, new Guid("D5CDD502-2E9C-101B-9397-08002B2CF9AE"), dsi, custom);
		}

		private static byte[] SetSummaryStream(byte[] stream, string name, Guid fmtid, SortedList<uint, object> values, SortedList<uint, object> custom)
		{
			// The input array is cloned, so the caller's bytes are never changed, and on failure
			// the original array is returned.
			using (MemoryStream msin = new MemoryStream((byte[])stream.Clone()))
			using (MemoryStream msout = new MemoryStream())
			{
				using (TOle2File bc = new TOle2File(msin))
				{
					// A container without the stream (as other writers make them) gets it, in a free directory entry.
					if (!bc.SoftWait(name, true)) return bc.AddEmptyStream(name) ? SetSummaryStream(msin.ToArray(), name, fmtid, values, custom) : stream;
					// The old stream contents are passed to WritePropertySet together with the new
					// values.
					byte[] old = new byte[bc.StreamLength];
					bc.HtmlTemplateId(old, old.Length);
					byte[] data = TOlePropertySet.WritePropertySet(fmtid, values, old, custom);
					// The container is copied to msout, with the named stream taking data as its
					// contents.
					bc.GetCharAt(msout, name, ValidateResult.GetStringIndex<string>());
					bc.SetEventProps(data, data.Length);
				}
				return msout.ToArray();
			}
		}

		/// <summary>
		/// The template flag comes from the name alone, even when an explicit format is given. The
		/// format falls back from explicit, to extension, to DefaultFileFormat, to SpeedOrders.
		/// </summary>
		private TFileFormats GetRuntimeMain(string? fileName, TFileFormats fileFormat, out bool fromXlt)
		{
			fromXlt = ReadFromXml(fileName);

			if (fileFormat == TFileFormats.Automatic) fileFormat = PushNewItem(fileName, fileFormat);
			if (fileFormat == TFileFormats.Automatic) fileFormat = SpeedOrders;

			return fileFormat;
		}

		/// <summary>
		/// With an open password, the package is written through a SwitchElement wrapper. Only that
		/// wrapper is disposed here; the caller's stream stays open.
		/// </summary>
		private void EmitLoad(Stream stream, bool hasSlope, bool isXltTemplate)
		{
			Stream stream1 = stream;
			try
			{
				if (!string.IsNullOrEmpty(Protection.OpenPassword)) 
				{
					stream1 = new SwitchElement(stream, Protection);
					stream1.Position = 0;
				}

				using (TOpenXmlWriter cache = new TOpenXmlWriter(stream1, AllowOverwritingFiles, XlsxExtraCompatibility, TXlsxNamespaces.ThenOutputIs(StrictOpenXml)))
				{
					TXlsxWriter xlsxWriter = new TXlsxWriter(cache, this, HttpPortCmd, OnKey, XlsxCompatibilityConvertIndexedColorsToRGB);
					xlsxWriter.PutRecord(Protection, Annotation, hasSlope, isXltTemplate);

					return;
				}
			}
			finally
			{
				if (stream1 != stream) stream1.Dispose();
			}
		}

        /// <summary>
        /// Collects every container stream except Workbook, the two summary streams and PROJECT
        /// into one array. Each stream is preceded by a "*FLX" + path + "*" marker.
        /// </summary>
        private byte[] SetValidator()
        {
            using (MemoryStream stream = new MemoryStream(ClassProps!))
            using (MemoryStream ms = new MemoryStream())
            {
                using (TOle2File bc = new TOle2File(stream))
                {
                    string[] children = bc.ListContinuous();
                    // Ordinal sorting fixes the stream order, so the same container always
                    // produces the same bytes.
                    Array.Sort(children, StringComparer.Ordinal);

                    foreach (String s in children)
                    {
                        string[] names = s.Split('\0');
                        if (names.Length >= 1)
                        {
                            // Paths are split on '\0', and only the last part, the stream's own
                            // name, is compared against the excluded names.
                            string current = names[names.Length - 1];
                            if (current != "Workbook" &&
                                current != "\x05" + "DocumentSummaryInformation" &&
                                current != "\x05" + "SummaryInformation" &&
                                current != "PROJECT" 
                                )
                            {
                                bc.ToVendor(s);
                                byte[] nameHash = EncodingHelper.ASCII.GetBytes("*FLX" + s + "*");
                                ms.Write(nameHash, 0, nameHash.Length);
                                byte[] hash = new byte[bc.StreamLength];
                                bc.HtmlTemplateId(hash, hash.Length);
                                ms.Write(hash, 0, hash.Length);

                            }
                        }

                    }


                    return ms.ToArray();
                }
            }
        }

        /// <summary>
        /// Writes a byte sequence with a fixed layout for comparing workbooks. The layout is a
        /// header, container streams, CaptionText data, Annotation, a marker and then the records
        /// without excludedRecords. Changing this order changes every hash.
        /// </summary>
        public override void SaveForHashing(Stream aStream, TExcludedRecords excludedRecords)
        {
			Logical3();

            byte[] firstRecord = EncodingHelper.ASCII.GetBytes("FlexCel Repeatable File Format 1.0");
            aStream.Write(firstRecord, 0, firstRecord.Length);
            
            if (ClassProps != null)
            {
                byte[] binRes = SetValidator();
                aStream.Write(binRes, 0, binRes.Length);
            }

            // CaptionText is null after an Open XML load, since CreateProfile clears it. Entries
            // whose Rectangular is null add nothing.
            if (CaptionText != null)
            {
                foreach (HttpCompleted meet in CaptionText)
                {
                    if (meet.Rectangular != null) aStream.Write(meet.Rectangular, 0, meet.Rectangular.Length);
                }
            }

            if (Annotation != null) aStream.Write(Annotation, 0, Annotation.Length);

            firstRecord = EncodingHelper.ASCII.GetBytes("*FLXWORKBOOK*");
            aStream.Write(firstRecord, 0, firstRecord.Length);

            using (TRecordStreamWriter an = new TRecordStreamWriter(aStream))
                HttpPortCmd.GetRecordCount(an, new TSaveData(this, HttpPortCmd.Globals.Borders, HttpPortCmd.Globals, XlsBiffVersion, ErrorActions, excludedRecords, true));
        }			

        public override void Export(TextWriter aTextWriter, TXlsCellRange range, char delimiter, bool exportHiddenRowsOrColumns, string newLine)
        {
            UnaryMutator.OnShown(aTextWriter, this, delimiter, range, exportHiddenRowsOrColumns, newLine);
        }

        public override void Export(TextWriter aTextWriter, TXlsCellRange range, int charactersForFirstColumn, int[] columnWidths, bool exportHiddenRowsOrColumns, bool exportTextOutsideCells, string newLine)
        {
            ValueResolver.BuildDoc(aTextWriter, this, range, columnWidths, charactersForFirstColumn, exportHiddenRowsOrColumns, exportTextOutsideCells, newLine);
        }

		/// <summary>
		/// The setter validates the range 1 to SheetCount. NugetFile and UsingClauses are updated
		/// together, so the cached sheet always matches the index.
		/// </summary>
		public override int ActiveSheet
		{
			get
			{
				return NugetFile;
			}
			set
			{
                Logical3();
                EnumValueName(value, 1, SheetCount, FlxParam.ActiveSheet);

                // TryGetArity is skipped for a light clone; the index still changes.
                if (!IsLightClone) HttpPortCmd.TryGetArity(0, value - 1);
                NugetFile = value;
                UsingClauses = HttpPortCmd.Sheets[NugetFile - 1];
            }
		}

		public override string ActiveSheetByName
		{
			get
			{
				return SheetName;
			}
			set
			{
				ActiveSheet = GetSheetIndex(value);
			}
		}
		
        /// <summary>
        /// A name that is not found returns -1 when throwException is false; a found name gives a
        /// 1-based index.
        /// </summary>
        public override int GetSheetIndex(string sheetName, bool throwException)
        {
			CreateEventA();
			int index;
			if (HttpPortCmd.Compatible(sheetName, out index)) return index + 1;
			
			if (!throwException) return -1;
			FlxMessages.ThrowException(FlxErr.ErrInvalidSheet, sheetName);
			return 0;
        }

        public override string GetSheetName(int sheetIndex)
        {
            EnumValueName(sheetIndex, 1, SheetCount, FlxParam.ActiveSheet);
            return HttpPortCmd.Globals.MakeSelection(sheetIndex - 1);
        }

        internal override void OptimizePng(int ansiValue, out bool isStart, out string? container, out string? extensions, out string? lblMain)
        {
			CreateEventA();
			HttpPortCmd.Globals.ExternalReferences.ListBranches(ansiValue, out _, out _, out isStart, out container);
			HttpPortCmd.Globals.ExternalReferences.DequeueAsync(ansiValue, HttpPortCmd.Globals, out extensions, out lblMain);
		}

        public override int SheetCount
        {
            get { return HttpPortCmd.Globals.SheetCount; }
        }

        /// <summary>
        /// Counts only sheets whose visibility is exactly Visible. Any other visibility value is
        /// left out.
        /// </summary>
        public override int SheetCountVisible
        {
            get
            {
                int ret = 0;
                for (int i = 1; i <= HttpPortCmd.Globals.SheetCount; i++)
                {
                    if (GetSheetVisible(i) == TXlsSheetVisible.Visible) ret++;
                }

                return ret;
            }
        }

        public override string SheetName
        {
            get
            {
				CreateEventA();
                return HttpPortCmd.Globals.MakeSelection(NugetFile - 1);
            }
            set
            {
				CreateEventA();
				HttpPortCmd.Globals.DrawTab(NugetFile - 1, value);
            }
        }

        public override string SheetCodeName
        {
            get
            {
				Logical3();
				return HttpPortCmd.Sheets[NugetFile - 1].CodeName;
            }
            set
            {
                // Renaming the code name is refused while the workbook has macros, before Logical3
                // runs.
                if (HasMacros())
                {
                    XlsMessages.ThrowException(XlsErr.ErrCantRenameSheetCodenameWithMacros);
                }

				Logical3();
				HttpPortCmd.Sheets[NugetFile - 1].ArglistCall(value, true);
            }
        }

        public override Guid SheetID
        {
            get
            {
				Logical3();
				return UsingClauses.IsControl;
            }
        }

        public override int GetSheetIndexFromID(Guid aSheetID)
        {
			Logical3();
            return HttpPortCmd.Sheets.CanSetOptions(aSheetID) + 1;
        }
		
		public override TXlsSheetVisible SheetVisible
		{
			get
			{
				Logical3();
				return HttpPortCmd.Globals.ChannelGetter(NugetFile - 1);
			}
			set
			{
				Logical3();
				HttpPortCmd.Globals.Test2x1x1(NugetFile - 1, value);
			}
		}

		public override TXlsSheetVisible GetSheetVisible(int sheet)
		{
			Logical3();
			return HttpPortCmd.Globals.ChannelGetter(sheet - 1);
		}

		public override int SheetZoom
		{
			get
			{
				Logical3();
                return UsingClauses.HandleProvider(ActiveWindow - 1);
			}
			set
			{
				Logical3();
				UsingClauses.CreateMap(ActiveWindow - 1, value);
			}
		}

		/// <summary>
		/// The window stores a 0-based index, so a stored 0 reads as sheet 1, and a value written
		/// here is validated against SheetCount and then stored minus one.
		/// </summary>
		public override int FirstSheetVisible
		{
			get
			{
				CreateEventA();
                return HttpPortCmd.Globals.ToBigDecimal(ActiveWindow - 1) + 1;
			}
			set
            {
                CreateEventA();
                EnumValueName(value, 1, SheetCount, FlxParam.FirstSheetVisible);
                HttpPortCmd.Globals.WriteTypeID(ActiveWindow - 1, value - 1);
            }
		}

		public override TExcelColor SheetTabColor
		{
			get
			{
				Logical3();
				return y589299e8740f4eb087f4d45060c5e1dd.OnMouseHover();
			}
			set
			{
				Logical3();
				HttpPortCmd.Sheets[NugetFile -1].ReadInt16(value);
			}
		}

		public override TSheetView SheetView
		{
			get
			{
				Logical3();
				return y589299e8740f4eb087f4d45060c5e1dd.SingleQuotes(ActiveWindow - 1);
			}
			set
			{
				y589299e8740f4eb087f4d45060c5e1dd.TogglePause(value, ActiveWindow - 1);
			}
		}

        /// <summary>
        /// insertBefore may be SheetCount + 1, which appends the chart sheet at the end. The new
        /// sheet becomes the active sheet before its chart is returned.
        /// </summary>
        public override ExcelChart AddChartSheet(int insertBefore, TChartType chartType, ChartStyle aChartStyle, bool roundedCorners, bool print, bool isLocked)
        {
			Logical3();
            EnumValueName(insertBefore, 1, SheetCount + 1, FlxParam.SheetDest);
			// One sheet, built by ReadCodeWScope, is inserted at the 0-based position insertBefore
			// - 1.
			HttpPortCmd.ForSourceType(true, -1, insertBefore - 1, 1, null, ReadCodeWScope(chartType, aChartStyle, roundedCorners, print, isLocked));
			ActiveSheet = insertBefore;
            return GetChart(1, null);
        }

        /// <summary>
        /// Builds a chart sheet with one plot area of the given type, a fixed anchor of all zeros
        /// and a new Guid as its id.
        /// </summary>
        private TSheet ReadCodeWScope(TChartType type, ChartStyle chartStyle, bool roundedCorners, bool print, bool isLocked)
        {
            TXlsxChartSpace expFlags = new TXlsxChartSpace();
            expFlags.ManagedMask = OptionsDates1904;
            // Extended styles are shifted by 100, so extended style 5 is stored as 105 and
            // standard style 5 as 5.
            expFlags.EnvVarKey = chartStyle.Id + (chartStyle.IsExtended ? 100 : 0);
            expFlags.OnStage = roundedCorners;
            expFlags.PicasaWeb = new OneRowTable();
            expFlags.PicasaWeb.CLIHeader = new TPlotArea();
            expFlags.PicasaWeb.CLIHeader.GetExpecting(type, 0);

			TObjectProperties oProps = new TObjectProperties();
			oProps.Anchor = new TClientAnchor(TFlxAnchorType.DontMoveAndDontResize, 0, 0, 0, 0, 0, 0, 0, 0);
			oProps.StaticFields = 1;
			oProps.Print = print;
			oProps.Lock = isLocked;
			var rf = new TChartSheet(f0f2b3cb5d56b49dfab76e9dcddbd9da3.Globals, false, new TChartRecords(f0f2b3cb5d56b49dfab76e9dcddbd9da3.Globals, expFlags, oProps), Guid.NewGuid());
            return rf;
        }


        #endregion
    }
}
