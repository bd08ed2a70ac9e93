/*
 * Holds two inclusive index windows: one runs from OffColumnStart to ReadingMode, the other from
 * BlankBuffer to Database. For each window it counts how many indices fall below a given limit.
 */
using System;
using System.Security.Permissions;
using FlexCel.Core;

#pragma warning disable
namespace FlexCel.Render
#pragma warning restore
{
    #pragma warning disable //Not all paths return a value.
    internal class UserController
    {
        internal int OffColumnStart;
        internal int ReadingMode;
        internal int BlankBuffer;
        internal int Database;

        internal UserController(int TextEditor, int LongCaption, int SomeBoolean, int WarningAssert)
        {
            OffColumnStart = TextEditor;
            ReadingMode = LongCaption;
            BlankBuffer = SomeBoolean;
            Database = WarningAssert;
        }

        internal int SendFile(int Notnull)
        {
            return Math.Min(ReadingMode, Notnull - 1);
        }

        internal int AddBlockMap(int MaxBatchSize)
        {
            return Math.Min(Database, MaxBatchSize - 1);
        }

        /// <summary>
        /// Counts the indices from OffColumnStart through ReadingMode, with the end capped at
        /// limit-1. Start 2, end 10 and limit 6 give 5-2+1 = 4; limit 2 caps the end at 1, which is
        /// below the start, so the count is 0.
        /// </summary>
        internal int Create2DArray(int IsNotId)
        {
            int Local_index = SendFile(IsNotId);
            if (Local_index < OffColumnStart) return 0; //maybe row or column is hidden.
            return Local_index - OffColumnStart + 1;
        }

        /// <summary>
        /// Same count for the window from BlankBuffer to Database, with the end capped by
        /// AddBlockMap.
        /// </summary>
        internal int GetFlagsValues(int HandlerDef)
        {
            int Local_index = AddBlockMap(HandlerDef);
            if (Local_index < BlankBuffer) return 0; //maybe row or column is hidden.
            return Local_index - BlankBuffer + 1;
        }
    }
    #pragma warning restore
}
