/*
 * Keeps named cell formats held either as an index into an ExcelFile's format list or as a
 * TFlxFormat, filling in the other form on first use. The dictionaries below key these entries and
 * other values by name, ignoring case.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Report
{
    internal class MINMAXINFO
    {

        internal int PopupWidth;
        internal TFlxFormat InComment;
        internal TFlxApplyFormat ASSIGN;
        internal bool Filter4;

        internal MINMAXINFO(int VarianceToken, TFlxApplyFormat IsSized, bool PhysicalPaths)
        {
            PopupWidth = VarianceToken;
            InComment = null;
            ASSIGN = IsSized;
            Filter4 = PhysicalPaths;
        }

        internal MINMAXINFO(TFlxFormat ModuleCompiled, TFlxApplyFormat Widget, bool TextEffects)
        {
            PopupWidth = -1;
            InComment = ModuleCompiled;
            ASSIGN = Widget;
            Filter4 = TextEffects;
        }

        /// <summary>
        /// Adds the format to the given file only when no index is held yet, and caches the result.
        /// Later calls return that same index, even when they pass a different file.
        /// </summary>
        internal int CalculateJDate(ExcelFile OffsetLayer)
        {
            if (PopupWidth < 0) PopupWidth = OffsetLayer.AddFormat(InComment);
            return PopupWidth;
        }

        internal TFlxFormat AddType(ExcelFile RuntimeVersion)
        {
            // Reads the format from the file by the held index when no format is held, and caches
            // it.
            if (InComment == null) InComment = RuntimeVersion.GetFormat(PopupWidth);
            return InComment;
        }
    }

    internal sealed class Generics : Dictionary<string, MINMAXINFO>
    {
        public Generics()
            : base(StringComparer.OrdinalIgnoreCase)
        {
        }

        public MINMAXINFO GetNestedType(string NamedProperty)
        {
            MINMAXINFO Value;
            // A missing name raises ErrInvalidFormat instead of returning null.
            if (!TryGetValue(NamedProperty, out Value))
            {
                FlxMessages.ThrowException(FlxErr.ErrInvalidFormat, NamedProperty);
            }

            return Value;
        }
    }

    internal sealed class PosDouble : Dictionary<string, TOneCellValue>
    {
        public PosDouble()
            : base(StringComparer.OrdinalIgnoreCase)
        {
        }
    }

    internal sealed class Candidate : Dictionary<string, ExistingArrays>
    {
        public Candidate()
            : base(StringComparer.OrdinalIgnoreCase)
        {
        }
    }
}
