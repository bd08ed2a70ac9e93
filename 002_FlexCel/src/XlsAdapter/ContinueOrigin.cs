/*
 * Holds an optional array of FacebookGraph entries and builds a copy whose array is newly
 * allocated, with each entry copied through PushColor; a null array stays null in the copy.
 */
using System.Diagnostics.CodeAnalysis;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    internal class ContinueOrigin
    {
        #region Fields
        internal FacebookGraph[] BadOtp = null;
        #endregion

        #region Properties
        #endregion

        #region Methods

        internal ContinueOrigin PrepareText()
        {
            ContinueOrigin copy = new ContinueOrigin
				();
            if (BadOtp != null)
            {
                copy.BadOtp = new FacebookGraph[BadOtp.Length];
                // PushColor is called on every entry with no null check, so every slot must be
                // filled before copying.
                for (int i = 0; i < BadOtp.Length; i++) copy.BadOtp[i] = BadOtp[i].PushColor();
            }

            return copy;
        }
        #endregion
    }
}
