/*
 * Ordinary worksheet. It reports itself as a worksheet, or as a dialog when a flag in DefaultUser
 * is set, and saves through DoImpersonate or, for pxl, through a fixed sequence of parts.
 * CheckExists builds an empty worksheet from an empty workbook template that is embedded in the
 * assembly inside a zip. MixedGeneric picks the template for the requested file format, and
 * TestSerializer reads it with a BIFF8 loader into the new sheet and then processes each
 * IntentProperty entry.
 */
using System;
using System.IO;

using FlexCel.Core;
using FlexCel.Render;

namespace FlexCel.XlsAdapter
{
    //************************************************************
    /// <summary>
    ///NOT PART OF THE PUBLIC API.
    ///HERE BE DRAGONS. USE IT AT YOUR OWN RISK.
    /// </summary>
    internal class TWorksheet: TSheet 
    //************************************************************
    {
        internal TWorksheet(TWorkbookGlobals parent, bool background, bool formula, Guid localUri):
            base (parent, background, formula, localUri, false)
      {
          // LocalId may be null after the base constructor, so the flag is set only when it
          // exists.
          if (LocalId != null)
          {
              LocalId.VisitedFile = true;
          }
        }

         protected override TSheet OnMouseClick(TWorkbookGlobals parent, bool background, bool formula, Guid localUri)
        {
            
               return new TWorksheet(parent, background, formula, localUri);
      }

         internal override TSheetType SubPath
        {
            get
            {

                // When DefaultUser is null the sheet is always reported as a Worksheet.
                if (DefaultUser != null && DefaultUser.MachineKeyImpl.IncludesFilter) return TSheetType.Dialog;
                
                
                return TSheetType.Worksheet;

            }
        }


        internal override void MatchFor()
        {
            base.MatchFor();
        }

       internal override void Setting (IXlsStreamWriter recordAndFormatting, TSaveData backChainType)
        {

            DoImpersonate(recordAndFormatting, backChainType, null);

        }

         internal override void ObjectEvents(IXlsStreamWriter recordAndFormatting, TSaveData backChainType, int itemPointID, TXlsCellRange convertGuid)
        {
            // Same as Setting, except that convertGuid is passed on; Setting passes null.
            DoImpersonate(recordAndFormatting, backChainType, convertGuid);

        }


       internal override void SaveToPxl(TPxlStream lease, TPxlSaveData count)
       {
           // Both parts must already be loaded. The writes below also use DefaultUser, LocalId and
           // IntentProperty without checks.
           if (apiType == null || secPathSegment == null) XlsMessages.ThrowException(XlsErr.ErrSectionNotLoaded);

           apiType.SaveToPxl(lease, 0, count);
           DefaultUser.GetCtorTypes(lease, count);
            
           LocalId.CreateBinding(lease, count);

           FindContact.LineUp3(lease, count);
            
           // Only the first IntentProperty entry is written here.
           IntentProperty[0].ScanProperties(lease, count);

           IntentProperty[0].OriginalColor.TestAddRange(lease, count); 

           secPathSegment.SaveToPxl(lease, 0, count);

       }

       internal static Stream MixedGeneric(TExcelFileFormat expectedHandleValue)
       {
           using (TZippyReader zip = new TZippyReader(true))
           {

               // The empty workbook templates come from this embedded zip, and a missing resource
               // raises ErrInternal.
               Stream strm = AssemblyHelper.GetFlexCelAssembly().GetManifestResourceStream("FlexCel.XlsAdapter.EmptyFiles.zip");
               if (strm == null) FlxMessages.ThrowException(FlxErr.ErrInternal);

               zip.Open(strm, true);

               switch (expectedHandleValue)
               {
                   case TExcelFileFormat.v2007:
                       using (Stream s = zip.GetFile("EmptyWorkbook2007.xls"))
                       {
                           return KeyEquals(s);
                       }

                   case TExcelFileFormat.v2010:
                       using (Stream s = zip.GetFile("EmptyWorkbook2010.xls"))
                       {
                           return KeyEquals(s);
                       }
                      
                   case TExcelFileFormat.v2013:
                       using (Stream s = zip.GetFile("EmptyWorkbook2013.xls"))
                       {
                           return KeyEquals(s);
                       }
                      
                   case TExcelFileFormat.v2016:
                       using (Stream s = zip.GetFile("EmptyWorkbook2016.xls"))
                       {
                           return KeyEquals(s);
                       }
                   
                   case TExcelFileFormat.v2019:
                       using (Stream s = zip.GetFile("EmptyWorkbook2019.xls"))
                       {
                           return KeyEquals(s);
                       }
                   
                   case TExcelFileFormat.v2021:
                       using (Stream s = zip.GetFile("EmptyWorkbook2019.xls")) //Excel 2021 gets the same file as 2019. There are no changed records in the format.
                       {
                           return KeyEquals(s);
                       }
                   case TExcelFileFormat.v2023:
                       using (Stream s = zip.GetFile("EmptyWorkbook2023.xls"))
                       {
                           return KeyEquals(s);
                       }

                   // Any format without a case of its own uses EmptyWorkbook.xls.
                   default:
                       using (Stream s = zip.GetFile("EmptyWorkbook.xls"))
                       {
                           return KeyEquals(s);
                       }
                      
               }


           }
       }

         private static Stream KeyEquals(Stream s)
         {
             // The entry is copied into memory so the returned stream stays usable after the entry
             // stream and the zip are disposed. Capacity is the entry length plus 16 bytes.
             MemoryStream workbook = new MemoryStream((int)s.Length + 16);
             Sh.CopyStream(s, workbook);
             // Rewinds so the caller reads from the start of the copy.
             workbook.Position = 0;
             return workbook;
         }

         static internal TWorksheet CheckExists(TWorkbookGlobals globals, TXlsBiffVersion requestedHost, TExcelFileFormat fileType)
       {
            // Each new sheet gets a fresh Guid.
            TWorksheet ret = new TWorksheet(globals, false, false, Guid.NewGuid());
            ret.TestSerializer(globals, requestedHost, fileType);
            return ret;
       }

        private void TestSerializer(TWorkbookGlobals globals, TXlsBiffVersion requestedHost, TExcelFileFormat fileType)
         {
             TEncryptionData fmt = new TEncryptionData(null);

             using (Stream workbook = MixedGeneric(fileType))
             {
                 using (TOle2File context = new TOle2File(workbook))
                 {
                     // Selects the "Workbook" stream of the OLE2 container, which the loader then
                     // reads from.
                     context.ToVendor("Workbook");
                     TRecordLoader workbookSheet = new TBiff8Loader(context, globals.XFIndexMap, globals.SharedStrings,
                         globals.Xls, globals.Borders, globals.Fills, fmt, requestedHost, globals.Names, null, globals.TimeSpanField, globals);

                         workbookSheet.SearchMulti();
                         TXlsRecord inFile = null;
                         // Skips records until one has OriginalAsset equal to 10. SendRaw then
                         // reads the BOF record that follows.
                         do
                         {
                             inFile = workbookSheet.SendNull();
                         } while (inFile.OriginalAsset != 10);

                         TBofRecord x = workbookSheet.SendRaw();



                         // The sheet reads its own records from the loader, starting from this BOF
                         // record.
                         ShowErrorBox(workbookSheet, x);


                         SetTop();

                 }
             }

             // Runs after the template stream is closed and puts every IntentProperty entry
             // through FromStringTest with false.
             for (int i = 0; i < IntentProperty.Length; i++)
             {
                 FromStringTest(i, false);
             }
         }

    }
}
