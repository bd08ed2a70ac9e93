/*
 * Pairs a workbook format index with its TFlxFormat and fills in whichever is missing when first
 * asked. One constructor starts from an index with no format; the other starts from a format with
 * index -1. Locate adds the format to the workbook and caches the new index, while CreateForSpan
 * reads the format for the index and caches it. TableTriggers, Expiry and LpszClass are carried
 * along unchanged.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Report
{
    [Serializable]
    internal class CopyStatus
    {
        #region Sections Constructors
        internal CopyStatus(int OpenDocuments, TFlxApplyFormat UniqueColumns, bool XOffset)
        {
            Before = OpenDocuments;
            UserInitiated = null;
            TableTriggers = UniqueColumns;
            Expiry = XOffset;
            LpszClass = false;
        }

        internal CopyStatus(TFlxFormat Remote, TFlxApplyFormat ChunkFooter, bool IsEmptyTag, bool MetadataType)
        {
            Before = -1;
            UserInitiated = Remote;
            TableTriggers = ChunkFooter;
            Expiry = IsEmptyTag;
            LpszClass = MetadataType;
        }
        #endregion Sections Constructors
        #region Internal Methods
        internal int Locate(ExcelFile VimBuffer)
        {
            // Only the first Locate after the format-based constructor calls AddFormat; later
            // calls return the cached index.
            if (Before < 0)
                Before = VimBuffer.AddFormat(UserInitiated);
            return Before;
        }

        internal TFlxFormat CreateForSpan(ExcelFile Durable)
        {
            if (UserInitiated == null)
                UserInitiated = Durable.GetFormat(Before);
            return UserInitiated;
        }
        #endregion Internal Methods
        #region Internal Properties
        internal int Before;
        internal TFlxFormat UserInitiated;

        internal TFlxApplyFormat TableTriggers;

        internal bool Expiry;
        internal bool LpszClass;
        #endregion Internal Properties
    }
}
