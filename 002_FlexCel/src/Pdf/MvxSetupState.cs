using System;
using System.IO;
using System.Diagnostics.CodeAnalysis;

#if (MONOTOUCH || MONODROID || WINDOWS_PHONE || (METRO && !XAMARIN_FORMS))
using NullTextWriter = System.IO.TextWriter;
#else
#endif

namespace FlexCel.Pdf
{
    internal class MvxSetupState : IComparable
    {
        #region Private Variables
        internal uint Unloaded;
        internal uint StepRanges;
        internal uint Epochs;
        internal uint DwMajor;
        internal uint RightRole;
        #endregion

        #region Constructors
        internal MvxSetupState(uint Rulers, uint CloseOutput, uint IfNoneMatch, uint LastRecord, uint CodeSize)
        {
            Unloaded = Rulers;
            StepRanges = CloseOutput;
            Epochs = IfNoneMatch;
            DwMajor = LastRecord;
            RightRole = CodeSize;
        }
        #endregion

        #region Interfaces
        public int CompareTo(object Postcode)
        {
            MvxSetupState o = Postcode as MvxSetupState;
            if (o == null) return -1;

            return StepRanges.CompareTo(o.StepRanges);
        }
        #endregion

    }
}
