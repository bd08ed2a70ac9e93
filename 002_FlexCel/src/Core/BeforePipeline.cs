/*
 * Adds two doubles and a flag that starts true to LayerPosition.
 */
namespace FlexCel.Core
{
    internal class BeforePipeline: LayerPosition
    {
        internal double JScript;
        internal double TokenList;
        internal bool FolderClosed = true;
    }
}
