using System;
#if (WPF)
using System.Windows;
using System.Windows.Media;
#elif (ANDROID)
using Android.Graphics;
using Android.Content;
#else
#endif
using FlexCel.Core;

namespace FlexCel.Pdf
{
    internal class BsonMaxKey
    {
        #region Private Methods
        #region Subsetting

        internal void TestMySql109(DateAuto Subdomain, uint DataType)
        {
            throw new NotImplementedException("FlexCel cannot subset CFF Fonts. Note that fallback fonts are always subsetted, so you can't use a CFF font as fallback font.");
        }
        #endregion
        #region Optimizing
        internal BoolParser AssertMapping(GetHandler ReleaseNotes)
        {
            throw new NotImplementedException("FlexCel cannot subset CFF Fonts. Note that fallback fonts are always subsetted, so you can't use a CFF font as fallback font.");
        }
        #endregion
        #endregion
    }
}
