/*
 * Defines bit flags within one int: a low 16-bit mask, four single bits from 0x010000 to 0x080000,
 * and six single bits from 0x1000000 to 0x20000000.
 */
using FlexCel.Core;
using System;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using FlexCel.Render;

namespace FlexCel.Pdf
{
    [FlagsAttribute]
    internal enum InputMessage : int
    {
        /// <summary>
        /// Masking with IsPersistLogs keeps only the low 16 bits, which no other member sets.
        /// </summary>
        IsPersistLogs = 0xFFFF,
        Idxtype = 0x1000000,
        PRIME4 = 0x2000000,
        CursorIds = 0x4000000,
        RootStatement = 0x8000000,
        StateCounter = 0x10000000,
        Operator = 0x20000000,
        TheFolder = 0x080000,
        LeftThumb = 0x040000,
        ColumnLockName = 0x020000,
        MaxDisplaySize = 0x010000,
        /// <summary>
        /// ModalPrompt combines the four middle bits: 0x010000 + 0x020000 + 0x040000 + 0x080000 =
        /// 0x0F0000.
        /// </summary>
        ModalPrompt = MaxDisplaySize | ColumnLockName | LeftThumb | TheFolder
    }
}
