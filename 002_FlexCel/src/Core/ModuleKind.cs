/*
 * A tree node whose MakeType produces a deep copy. The byte array is copied into a new array.
 * HasWarned and FlagAbstract are assigned as references. Each child in EmailTextBox is copied
 * recursively, so the new tree shares no list or node with the source.
 */
using System;
using System.Collections.Generic;

namespace FlexCel.Core
{
    internal class ModuleKind
    {
        internal ModuleKind MakeType()
        {
            ModuleKind ModuleKind = new ModuleKind();
            if (this.PipelineCount != null)
            {
                ModuleKind.PipelineCount = new byte[this.PipelineCount.Length];
                Array.Copy(this.PipelineCount, ModuleKind.PipelineCount, ModuleKind.PipelineCount.Length);
            }

            ModuleKind.HasWarned = this.HasWarned;
            ModuleKind.FlagAbstract = this.FlagAbstract;

            // If EmailTextBox has been set to null, the copy keeps the new empty list from its
            // field initializer.
            if (this.EmailTextBox != null)
            {
                for (int k = 0; k < this.EmailTextBox.Count; k++)
                {
                    ModuleKind.EmailTextBox.Add(this.EmailTextBox[k].MakeType());
                }
            }

            return ModuleKind;
        }
        internal byte[] PipelineCount;
        internal string HasWarned;
        internal SystemStart FlagAbstract;
        internal List<ModuleKind> EmailTextBox = new List<ModuleKind>();
    }
}
