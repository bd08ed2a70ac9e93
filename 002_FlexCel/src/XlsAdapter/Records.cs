/*
 * Declares two internal record classes, MouseHover and StagedTask, which only pass id, raw data
 * and options to their base constructors.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    internal class MouseHover : Grandchild 
    {
        internal MouseHover(int id, byte[] data, OptionValue options) : base(id, data, options) { }
    }

    internal class StagedTask : DockItem 
    {
        internal StagedTask(int id, byte[] data, OptionValue options) : base(id, data, options) { }

    }
}
