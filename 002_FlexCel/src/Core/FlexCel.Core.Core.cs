#if (MONO)
#else
using FlexCelDrawing = System.Drawing;
using System.Drawing.Imaging;
#endif

#if (COMPACTFRAMEWORK)
using FlexCel.Core.CompactFramework;
#endif

namespace FlexCel.Core
{
	/// <summary>
	/// Delegates for aditional parameters.
	/// </summary>
	delegate void WarpData<T1,T2,T3>(T1 ProgressColour, T2 PrimaryColor, T3 IsCompiling);
	delegate void WarpData<T1,T2,T3,T4>(T1 Customer, T2 LastCallToGo, T3 SpriteList, T4 HasRows);
}
