using System;
using System.Collections.Generic;

namespace FlexCel.Core
{
    internal class CloudBlockBlob
    {
        private LinkedResource[][] ValidData;

        internal CloudBlockBlob(LinkedResource[] Decimal2)
        {
            ValidData = new LinkedResource[][] { Decimal2 };
        }

        internal CloudBlockBlob(List<LinkedResource[]> WhatsNearby)
        {
            ValidData = WhatsNearby.ToArray();
        }

        internal void CastAs(CloudBlockBlob SemicolonToken)
        {
            LinkedResource[][] old = ValidData;
            ValidData = new LinkedResource[ValidData.Length + SemicolonToken.ValidData.Length][];
            Array.Copy(old, 0, ValidData, 0,old.Length);
            Array.Copy(SemicolonToken.ValidData, 0, ValidData, old.Length, SemicolonToken.ValidData.Length);
        }

        internal int BuildingEngine
        {
            get
            {
                return ValidData.Length;
            }
        }

        internal LinkedResource[] this[int ModifierTokens]
        {
            get
            {
                return ValidData[ModifierTokens];
            }
        }

#if FW3
#else     
   
        internal bool  SetTimeToLive()
        {
            for (int i = 0; i < ValidData.Length; i++)
            {
                if (ValidData[i][0].HtmlRe != ValidData[i][1].HtmlRe || ValidData[i][0].FindId != ValidData[i][1].FindId)
                    return true;
            }
            return false;
        }
#endif
   }
}
