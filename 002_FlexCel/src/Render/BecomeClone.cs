/*
 * Bundles a workbook with a name, an index, an array of cell ranges, a MagicProperty set and a
 * flag, all fixed at construction. PostProcess builds a new InsertedNode from the given writer and
 * the stored name on every call.
 */
using System.IO;
using FlexCel.Core;

namespace FlexCel.Render
{
    internal class BecomeClone
    {
        internal int IsCachePublic;
        internal ExcelFile StatIndex;
        internal FlexCel.Core.TXlsCellRange[] TheRawUrl;
        internal MagicProperty Storey;
       
        internal string SkydriveUpdate;
        internal bool ShadowSize;

        internal BecomeClone(ExcelFile workbook, string name, int index, FlexCel.Core.TXlsCellRange[] ranges, MagicProperty properties,
            bool option)
        {
            StatIndex = workbook;
            SkydriveUpdate = name;
            IsCachePublic = index;
            TheRawUrl = ranges;
            Storey = properties;
            ShadowSize = option;
        }

        internal InsertedNode PostProcess(TextWriter writer)
        {
            InsertedNode z = new InsertedNode(writer, SkydriveUpdate);
            return  z;
        }
    }

}
