using System;
using System.IO;
using System.Diagnostics.CodeAnalysis;

#if (MONOTOUCH || MONODROID || WINDOWS_PHONE || (METRO && !XAMARIN_FORMS))
using NullTextWriter = System.IO.TextWriter;
#else
#endif

namespace FlexCel.Pdf
{
    internal class MemberBookmark : IComparable
    {
        #region Private Variables
        internal int Column;
        internal int ReadForStage;
        #endregion

        #region Constructors
        internal MemberBookmark(int ChildProperty, int Attendance)
        {
            Column = ChildProperty;
            ReadForStage = Attendance;
        }
        #endregion

        #region Interfaces
        public int CompareTo(object CopyMerged)
        {
            MemberBookmark b = CopyMerged as MemberBookmark;
            if (b == null) return -1;
            return Column.CompareTo(b.Column);
        }
        #endregion
    }
}
