using System;

using FlexCel.Core;
using FlexCel.Render;


namespace FlexCel.XlsAdapter
{
    //************************************************************
    /// <summary>
    ///NOT PART OF THE PUBLIC API.
    ///HERE BE DRAGONS. USE IT AT YOUR OWN RISK.
    /// </summary>
    internal class CustomStore: TSheet 
    //************************************************************
    {
        /// <summary>
        /// Macro sheet. It passes true as the last base argument and, unlike TWorksheet, sets the
        /// VisitedFile flag without a null check, so LocalId must exist by now.
        /// </summary>
        public CustomStore(TWorkbookGlobals parent, bool background, bool formula, Guid localUri)
            : base (parent, background, formula, localUri, true)
      {
         LocalId.VisitedFile = true;
      }

         protected override TSheet OnMouseClick(TWorkbookGlobals parent, bool background, bool formula, Guid localUri)
        {
            
               return new CustomStore(parent, background, formula, localUri);
      }

         internal override TSheetType SubPath
        {
            get
            {
               return TSheetType.Macro;
            }
        }

        private bool bIgnoreable = false;
        /// <summary>
        /// Plain stored flag, false until set; nothing in this class reads it.
        /// </summary>
        internal override bool IsIgnoreable
        {
            get
            {
                return bIgnoreable;

            }
            set
            {
                bIgnoreable = value;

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
            DoImpersonate(recordAndFormatting, backChainType, convertGuid);

        }

        /// <summary>
        /// Left empty on purpose: macro sheets add nothing in this step.
        /// </summary>
        internal override void SaveToPxl(TPxlStream lease, TPxlSaveData count)
        {
        }

    }
    }
