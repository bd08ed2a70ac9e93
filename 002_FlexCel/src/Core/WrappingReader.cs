using System;
using System.Collections.Generic;

#if (WPF)
using System.Windows;

#if (WINDOWS_UWP)
using Windows.UI;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Media;
#else
#endif	
#else
#endif


namespace FlexCel.Core
{
    internal class WrappingReader : IComparer<TUIGradientStop>
    {
        public static readonly WrappingReader StructLayout = new WrappingReader();
        #region IComparer Members

        public int Compare(TUIGradientStop MatchCaseText, TUIGradientStop TheItems)
        {
            return MatchCaseText.Position.CompareTo(TheItems.Position);
        }
        #endregion
    }
}
