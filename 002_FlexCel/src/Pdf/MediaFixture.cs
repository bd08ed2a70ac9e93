/*
 * Names a list of AXmlText items and adds no members.
 */
using System.Collections.Generic;

namespace FlexCel.Pdf
{
    internal sealed class MediaFixture :List<AXmlText>
    {
        
    }
}
