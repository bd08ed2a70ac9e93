/*
 * Holds a set of image rendering options; SomeList starts as TUIColor.Empty and the rest at their
 * type defaults.
 */
using System;
using FlexCel.Core;

#pragma warning disable 1591 //  Missing XML comment for publicly visible type or member
namespace FlexCel.Render
{
    #region CV_PMFR32_NVMA
    internal class CV_PMFR32_NVMA : ICloneable
    {
        internal double OriginalColor;
        internal TUISmoothingMode NFileSizeLow;
        internal TUIInterpolationMode CausedBy;
        internal bool Reordering;
        internal TImageNaming Event1;
        internal TUIColor SomeList;
        internal bool Rethrow;

        internal CV_PMFR32_NVMA()
        {
            SomeList = TUIColor.Empty;
        }

        #region ICloneable Members

        /// <summary>
        /// Copies every field into a new instance; a field added to the class must be added here
        /// too, or clones will lose it.
        /// </summary>
        public object Clone()
        {
            return new CV_PMFR32_NVMA()
            {
                OriginalColor = OriginalColor,
                NFileSizeLow = NFileSizeLow,
                CausedBy = CausedBy,
                Reordering = Reordering,
                Event1 = Event1,
                SomeList = SomeList,
                Rethrow = Rethrow
            };
        }

        #endregion
    } 
    #endregion
}
