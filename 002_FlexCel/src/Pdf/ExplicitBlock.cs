/*
 * Holds two ushort values and a GraphVizNode array that OpenFileMethod sizes and CreateTopic fills
 * one index at a time; CreateTopic fails until OpenFileMethod has run.
 */
using FlexCel.Core;

namespace FlexCel.Pdf
{
    internal class ExplicitBlock
    {
        internal ushort LastUsedAt;
        internal ushort CtorDef;
        internal GraphVizNode[] Polygons;

        public void OpenFileMethod(int TooltipText)
        {
            Polygons = new GraphVizNode[TooltipText];
        }

        public void CreateTopic(int PostProperty, GraphVizNode Addresses)
        {
            Polygons[PostProperty] = Addresses;
        }
    }
}
