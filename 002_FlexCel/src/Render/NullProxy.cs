/*
 * Orders shapes by ascending InitialState, which IbmQx5 sets to each shape's object index.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Render
{
	internal class NullProxy : IComparer<TShapeProperties> 
    {  
        public int Compare(TShapeProperties x, TShapeProperties y)
        {
            return x.InitialState.CompareTo(y.InitialState);
        }
    }

}
