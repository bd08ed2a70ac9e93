/*
 * A KeyUtil subclass that builds a sheet from an empty workbook template embedded in the assembly
 * as a zip resource. RotateImageCW creates an instance with a new Guid, and GetTooltip then loads
 * the template entry chosen by file format. GetTooltip reads records until one with HttpErrorMask
 * 10, passes the reader and that result to GetDecimal, and then calls CreateMenu and GetCookieName
 * for every PropertiesFile entry. ModuleCompiled reports Dialog or Worksheet. ReplaceChar3
 * requires BasePath and IsBase to be loaded.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using FlexCel.Core;


namespace FlexCel.XlsAdapter
{
	internal class Flattening : KeyUtil
	{
		internal Flattening (TCustomTableStyleData LastExtentSize, bool AutoScroll, bool TypeElements, Guid HoistedThis)
			: base (LastExtentSize, AutoScroll, TypeElements, HoistedThis, false)
		{
            // After the base constructor, which gets false as its fifth argument, PolyType is set
            // on EntityTooLarge only when that object exists.
            if (EntityTooLarge != null) EntityTooLarge.PolyType = true;
		}

        /// <summary>
        /// The base class uses this factory to create more instances of this same subclass.
        /// </summary>
        protected override KeyUtil TestProperty(TCustomTableStyleData FSNormalize, bool SpaRoom4, bool SpaDeepTissue, System.Guid NeedLocation)
        {
            return new Flattening(FSNormalize, SpaRoom4, SpaDeepTissue, NeedLocation);
        }

        internal override TSheetType ModuleCompiled
        {
            get
            {
                // Dialog is reported only when MiniWeb exists and its AllowDocking.KeyboardId is
                // true; otherwise the sheet is a Worksheet.
                return MiniWeb != null && MiniWeb.AllowDocking.KeyboardId ? TSheetType.Dialog : TSheetType.Worksheet;
            }
        }

        internal override void GetObjectType()
        {
            base.GetObjectType();
        }

        internal override void GetByNumber(JReMatcher SyncingFolder, CompletionData RequiredInput)
        {
            // Without a range, SessionEnded gets null. The overload below passes its range through
            // and ignores AuthorAge.
            SessionEnded(SyncingFolder, RequiredInput, null);
        }

        internal override void GetWikiById(JReMatcher GuidProperty, CompletionData SubscriptionId, int AuthorAge, FlexCel.Core.TXlsCellRange HasProperties)
        {
            SessionEnded(GuidProperty, SubscriptionId, HasProperties);
        }


		internal override void ReplaceChar3(OidGenerator UpdateObject, WriteDelegate LoginLabel)
		{
			// Either missing part throws ErrSectionNotLoaded. The calls after it assume MiniWeb,
			// EntityTooLarge, ValueDocument and PropertiesFile[0] exist, so PropertiesFile needs
			// at least one element.
			if (BasePath == null || IsBase == null)  XlsMessages.ThrowException(XlsErr.ErrSectionNotLoaded);

			BasePath.CallReset(UpdateObject, 0, LoginLabel);
			MiniWeb.EqualityEnum(UpdateObject, LoginLabel);
			EntityTooLarge.TestDateOnly(UpdateObject, LoginLabel);
            ValueDocument.GetTreeHeight(UpdateObject, LoginLabel);
            PropertiesFile[0].LoadVimRc3(UpdateObject, LoginLabel);
			PropertiesFile[0].Admin.TestBsonInt64(UpdateObject, LoginLabel);
			IsBase.CallReset(UpdateObject, 0, LoginLabel);
		}


        /// <summary>
        /// Opens the embedded "FlexCel.XlsAdapter.EmptyFiles.zip" and throws ErrInternal if it is
        /// missing. The zip entry is chosen from the file format: the v2021 case reads the same
        /// entry as v2019, and any unlisted format uses EmptyWorkbook.xls. Each entry is copied to
        /// memory before the zip is disposed, so the returned stream stays readable.
        /// </summary>
        internal static Stream AddDevice(TExcelFileFormat LowerDashes)
        {
            Stream Result;
            using (TZippyReader zip = new TZippyReader(true))
            {
                Stream s = AssemblyHelper.GetFlexCelAssembly().GetManifestResourceStream("FlexCel.XlsAdapter.EmptyFiles.zip");
                if (s == null) FlxMessages.ThrowException(FlxErr.ErrInternal);
                zip.Open(s, true);

                switch (LowerDashes)
                {
                    case TExcelFileFormat.v2007:
                        using (Stream hz = zip.GetFile("EmptyWorkbook2007.xls")) 
                        {
                            Result = HeaderCulture(hz);
                        }
                        break;
                    case TExcelFileFormat.v2010:
                        using (Stream hz = zip.GetFile("EmptyWorkbook2010.xls"))
                        {
                            Result = HeaderCulture(hz);
                        }
                        break;
                    case TExcelFileFormat.v2013:
                        using (Stream hz = zip.GetFile("EmptyWorkbook2013.xls"))
                        {
                            Result = HeaderCulture(hz);
                        }
                        break;
                    case TExcelFileFormat.v2016:
                        using (Stream hz = zip.GetFile("EmptyWorkbook2016.xls"))
                        {
                            Result = HeaderCulture(hz);
                        }
                        break;
                    case TExcelFileFormat.v2019:
                        using (Stream hz = zip.GetFile("EmptyWorkbook2019.xls"))
                        {
                            Result = HeaderCulture(hz);
                        }
                        break;
                    case TExcelFileFormat.v2021:
                        using (Stream hz = zip.GetFile("EmptyWorkbook2019.xls"))
                        {
                            Result = HeaderCulture(hz);
                        }
                        break;
                    case TExcelFileFormat.v2023:
                        using (Stream hz = zip.GetFile("EmptyWorkbook2023.xls"))
                        {
                            Result = HeaderCulture(hz);
                        }
                        break;
                    default:
                        using (Stream hz = zip.GetFile("EmptyWorkbook.xls"))
                        {
                            Result = HeaderCulture(hz);
                        }
                        break;
                }
            }
            return Result;
        }

        private static Stream HeaderCulture(Stream BundleInit)
        {
            // The capacity is the entry length plus 16. The checked cast and add throw
            // OverflowException if the length does not fit an int.
            MemoryStream mem = new MemoryStream(checked((int)BundleInit.Length + 16));
            Sh.CopyStream(BundleInit, mem);
            // Rewinding to 0 lets the caller read the copy from its start.
            mem.Position = 0;
            return mem;
        }

		internal static Flattening RotateImageCW(TCustomTableStyleData QuotedName, TXlsBiffVersion CalculatedSize, TExcelFileFormat IsPublicAPI)
		{
			// Each call uses a fresh Guid, so two sheets built this way get different identifiers.
			Flattening Ex = new Flattening(QuotedName, false, false, System.Guid.NewGuid());
			Ex.GetTooltip(QuotedName, CalculatedSize, IsPublicAPI);
			return Ex;
		}

		#region Private Methods	
		private void GetTooltip(TCustomTableStyleData InstanceCache, TXlsBiffVersion KbQuestion, TExcelFileFormat AsBsonDocument)
		{
			FlexCel.Core.WrappingReader ChartFiller1 = new FlexCel.Core.WrappingReader(null);
            using (Stream s = AddDevice(AsBsonDocument))
            {
                using (NullProxy book = new NullProxy(s))
                {
                    // Selects the "Workbook" stream inside the template before the record reader
                    // is built on top of it.
                    book.ImportType("Workbook");
                    DestValue cell = new EsDriveInfo(book, InstanceCache.EmptyMember, InstanceCache.IntRange, InstanceCache.ParentSpaceId, InstanceCache.LineTerminator,
                        InstanceCache.IsCharSetAnsi, ChartFiller1, KbQuestion, InstanceCache.NewLineType, null,
                        InstanceCache.Pack1, InstanceCache);

                    cell.SetIsRequired();
                    HexFixture next = null;
                    // Records are read one after another, and each overwrites next. The loop stops
                    // at the first record whose HttpErrorMask is 10.
                    do
                    {
                        next = cell.OnCodeChanged();
                    } while (next.HttpErrorMask != 10);

                    // The reader and this result are handed to GetDecimal while the template
                    // streams are still open; CreateMenu follows.
                    MessageOpcode auth = cell.WriteAsJson();

                    GetDecimal(cell, auth);
                    CreateMenu();
                }
            }

            // This runs after the template streams are disposed, with false for every index of
            // PropertiesFile.
            for (int i = 0; i < PropertiesFile.Length; i++)
                GetCookieName(i, false);
		}	
		#endregion
	}
}
