/*
 * Caches computed cell formats and conditional formats for a fixed block of cells, along with one
 * byte flag per row and per column. All entries are addressed by sheet row and column, offset from
 * the block's top-left corner. UnApply tells whether a cell lies inside the block. The two format
 * setters ignore cells outside it, while the getters and the row and column flag methods index the
 * arrays directly, so the caller must check first.
 */
using System;
using System.Diagnostics.CodeAnalysis;

using FlexCel.Core;
using FlexCel.Report;
using FlexCel.XlsAdapter;
using FlexCel.Render;



namespace FlexCel.Render

{
    /// <summary>
    /// Row, column indexed array of formats and range of rows and columns needed to be rendered. 
    /// </summary>
    internal class JsonResponse
    {
        #region Private Members
        private TFlxFormat[,] ErrorCount;
        private TDrawingConditionalFormat[,] Md5Mismatch;

        //row and col of upper left cell.
        private int MemberRole;
        private int ContentCanvas;
        private int DwLowDateTime;
        private int EnabledName;

        private Byte[] AttemptResolve;
        private Byte[] Remove;
        #endregion

        #region Constructors
        /// <summary>
        /// Each count is enlarged by one. A block starting at row 5, column 1 with counts 3 and 2
        /// accepts rows 5 to 8 and columns 1 to 3.
        /// </summary>
        internal JsonResponse(int Brightness, int Addresses, int AsBsonDateTime, int ExpirationDate)
        {
            MemberRole = Brightness;
            ContentCanvas = Addresses;
            DwLowDateTime = AsBsonDateTime + 1;
            EnabledName = ExpirationDate + 1;
            ErrorCount = new TFlxFormat[DwLowDateTime, EnabledName];
            // The conditional format grid stays null until SimpleParseAt stores its first entry.
            Md5Mismatch = null;
            AttemptResolve = new Byte[DwLowDateTime];
            Remove = new Byte[EnabledName];
        }		
        #endregion
        
        #region Public Methods
        internal bool UnApply(int AllVariables, int IsAcquired)
        {
            // Both lower bounds are inclusive and both upper bounds exclusive.
            return AllVariables >= MemberRole && AllVariables < MemberRole + DwLowDateTime && IsAcquired >= ContentCanvas && IsAcquired < ContentCanvas + EnabledName;
        }
        internal bool FSharpDocument(int Javascript, int RawImage)
        {
            // A null entry means no format has been stored yet for that cell.
            return UnApply(Javascript, RawImage) && ErrorCount[Javascript - MemberRole, RawImage - ContentCanvas] != null;
        }
        internal void AddLeaseAction(int IsExpanded, int StatsPeriodSec, TFlxFormat NextCommandId)
        {
            if (!UnApply(IsExpanded, StatsPeriodSec)) return;
            ErrorCount[IsExpanded - MemberRole, StatsPeriodSec - ContentCanvas] = NextCommandId;
        }
        internal void SimpleParseAt(int WriteState, int IsCharSetAuto, TDrawingConditionalFormat ThreadPoolType)
        {
            if (!UnApply(WriteState, IsCharSetAuto)) return;
            if (Md5Mismatch == null) Md5Mismatch = new TDrawingConditionalFormat[DwLowDateTime, EnabledName];
            Md5Mismatch[WriteState - MemberRole, IsCharSetAuto - ContentCanvas] = ThreadPoolType;
        }
        internal TFlxFormat ToGuid(int AllHidden, int Performers)
        {
            return ErrorCount[AllHidden - MemberRole, Performers - ContentCanvas];
        }
        internal TDrawingConditionalFormat ToValue(int HttpForbidden, int HasError)
        {
            // Until a conditional format has been stored, every cell returns null.
            if (Md5Mismatch == null) return null;
            return Md5Mismatch[HttpForbidden - MemberRole, HasError - ContentCanvas];
        }

        internal Byte UpdateStates(int FolderSize)
        {
            // A zero here means the row's flag has not been set yet.
            return AttemptResolve[FolderSize - MemberRole];
        }

        internal Byte AbortCopy(int PrimaryKey)
        {
            return Remove[PrimaryKey - ContentCanvas];
        }

        internal void EndObject(int TranslationKey, Byte IsAttached)
        {
            AttemptResolve[TranslationKey - MemberRole] = IsAttached;
        }

        internal void GetRuntimeMain(int ParamType, Byte SystemCore)
        {
            Remove[ParamType - ContentCanvas] = SystemCore;
        }

        #endregion
    }

}
