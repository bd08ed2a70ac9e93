/*
 * Sheet whose content is kept as raw records. On load it reads records into PixClose until the
 * loader reports none pending, and keeps the BOF record it was given. On save it writes that BOF
 * record and then PixClose unchanged, and ApplyTo and SetupContent report the size of the same
 * pair. Nothing is written for it in the pxl format.
 */
using System;

using FlexCel.Core;
using FlexCel.Render;
using System.Linq;

namespace FlexCel.XlsAdapter
{
    //************************************************************
    /// <summary>
    ///NOT PART OF THE API
    /// </summary>
    internal class ModuleReader: TSheet 
    //************************************************************
    {
        public ModuleReader(TWorkbookGlobals parent, bool background, bool formula, Guid localUri)
            : base (parent, background, formula, localUri, false)
      {
      }
         protected override TSheet OnMouseClick(TWorkbookGlobals parent, bool background, bool formula, Guid localUri)
        {
            
               return new ModuleReader(parent, background, formula, localUri);
      }

         internal override TSheetType SubPath
        {
            get
            {
               return TSheetType.Other;
            }
        }

         internal override void ShowErrorBox(TRecordLoader loader, TBofRecord workbook)
         {
             // pendingCount starts at 1 so the loop runs at least once. The loader updates it
             // through ref, and reading stops once it is zero or below.
             int pendingCount = 1;
            do
            {
                 loader.LastOrDefault(PixClose, ref pendingCount);
             } while (pendingCount > 0);

             MatchFor();

             // Kept so Setting can write the BOF record again. Until it is set, Setting throws
             // ErrSectionNotLoaded.
             apiType = workbook;
         }


        internal override void MatchFor()
        {
            base.MatchFor();
        }

       internal override void Setting (IXlsStreamWriter recordAndFormatting, TSaveData backChainType)
        {

            if (apiType == null) XlsMessages.ThrowException(XlsErr.ErrSectionNotLoaded);
            apiType.SaveToStream(recordAndFormatting, backChainType, 0);

           PixClose.SimpleType(recordAndFormatting, backChainType, 0);
        }

        internal override void ObjectEvents(IXlsStreamWriter recordAndFormatting, TSaveData backChainType, int itemPointID, TXlsCellRange convertGuid)
        {
            Setting(recordAndFormatting, backChainType);

        }

       internal override void SaveToPxl(TPxlStream lease, TPxlSaveData count)
       {
       }

        internal override long ApplyTo(TEncryptionData recordAndFormatting, bool preserveFile)
        {
            return apiType.TotalStreamSize() + PixClose.DataSize;
        }

        /// <summary>
        /// The sheet position and range are ignored, so this gives the same size as a full save,
        /// which matches ObjectEvents ignoring the range too.
        /// </summary>
        internal override long SetupContent(int hostKey, TXlsCellRange convertGuid, TEncryptionData recordAndFormatting, bool preserveFile)
        {
            return ApplyTo(recordAndFormatting, preserveFile);
        }

    }
}
