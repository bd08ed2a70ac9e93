/*
 * Plain holder for a header/footer position, a filename, a second string, a flag and an image
 * format, all set by the constructor.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Render
{
    class OutputBehavior
    {
        internal THeaderAndFooterPos IsJson;
        internal String Filename;
        internal string Immediatev1;
        internal bool IsNonUserCode;
        internal THtmlImageFormat Fullname;

        /// <summary>
        /// The arguments are not in field order: the fourth goes to Fullname and the fifth to
        /// Immediatev1.
        /// </summary>
        internal OutputBehavior(THeaderAndFooterPos FunctionToken, string AddinManager, bool ImportPaths, THtmlImageFormat AnyElement, string CountChanging)
        {
            IsJson = FunctionToken;
            Filename = AddinManager;
            IsNonUserCode = ImportPaths;
            Fullname = AnyElement;
            Immediatev1 = CountChanging;
        }
    }
}
