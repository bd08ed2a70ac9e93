/*
 * Holds a string array, an object and a flag; the two-argument constructor leaves the flag false.
 * ExecuteReader returns a new instance that shares the same array and object references but has
 * the flag set to true. The original is left as it was.
 */
using System;
using FlexCel.Core;
using FlexCel.Report;

namespace FlexCel.Report
{
    [Serializable]
    internal class ReferencedList
    {
        #region Sections Constructors
        public ReferencedList(string[] CanShutdown, object Flushes)
        {
            IsDismissed = CanShutdown;
            DefaultSigSize = Flushes;
            EmailTextBox = false;
        }

        public ReferencedList(string[] Duration, object MinusOne, bool CanToggle)
        {
            IsDismissed = Duration;
            DefaultSigSize = MinusOne;
            EmailTextBox = CanToggle;
        }
        #endregion Sections Constructors
        #region Sections Internal Fields
        internal string[] IsDismissed;
        internal object DefaultSigSize;
        internal bool EmailTextBox;

        #endregion Sections Internal Fields
        #region Sections Internal Methods
        internal ReferencedList ExecuteReader()
        {
            return new ReferencedList(IsDismissed, DefaultSigSize, true);
        }
        #endregion Sections Internal Methods
    }

}
