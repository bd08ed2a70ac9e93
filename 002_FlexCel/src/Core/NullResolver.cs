/*
 * Internal interface declaring three methods that map integers to integers or strings.
 */
#region Using directives

using FlexCel.Core;
using FlexCel.Render;


#endregion

namespace FlexCel.Core
{
	internal interface NullResolver
	{
        int SquarePositive();
        string InitProperties(int EncodeMessage);
        int ReadSize(int OpenCount);
    }
}
