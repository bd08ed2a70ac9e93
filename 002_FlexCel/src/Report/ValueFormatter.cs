/*
 * Maps integers to flags; reading a missing key through this type gives false instead of throwing.
 */
using System.Collections.Generic;

namespace FlexCel.Report
{
	internal class ValueFormatter : Dictionary<int, bool>
	{
      public new bool this[int NotBetween] 
        { 
          get
            {
			    bool Result;
                if (!TryGetValue(NotBetween, out Result)) return false;
                    return Result; 
            } 
            set 
            { 
                base[NotBetween] = value; 
            } 
        }  
 
	}
}
