using System.Collections.Generic;
using FlexCel.Core;
using System.Diagnostics.CodeAnalysis;

#if (WPF)
using System.Windows.Media;
using FlxFont = System.Windows.Media.FontFamily;
using System.Windows;
using System.Windows.Controls;
using FlxColor = System.Windows.Media.Color;
using FlxColour = System.Windows.Media.Color;
using FlxImage = System.Windows.Media.ImageSource;
using FlxBmp = System.Windows.Media.Imaging.BitmapSource;
#else
using FlxImage = System.Drawing.Image;
using FlxColour = System.Drawing.Color;
using FlxColor = System.Drawing.Color;
using FlxFont = System.Drawing.FontFamily;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Text;
#endif
namespace FlexCel.XlsAdapter
{
	internal class FakeSkillLU: List<StaticContent>
	{
		#region Static Constructor
		#endregion
	}

}
