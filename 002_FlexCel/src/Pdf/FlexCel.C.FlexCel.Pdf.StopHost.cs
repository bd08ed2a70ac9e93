/*
 * Dictionary that maps strings to BigModel pairs, created empty.
 */
using System.Collections.Generic;

using FlexCel.Core;
using FlexCel.Pdf;

namespace FlexCel.Pdf
{
    internal sealed class StopHost: Dictionary<string, BigModel>
    {
        public StopHost()
        {    
            
        }
    }
}
