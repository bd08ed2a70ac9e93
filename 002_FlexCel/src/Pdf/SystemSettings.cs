/*
 * Dictionary of BackingField values by string key, plus a Tracks list that stays null until
 * CloseInternal sets it to a new empty list.
 */
using System.Collections.Generic;
using FlexCel.Core;
using System.Security;
using FlexCel.Render;

namespace FlexCel.Pdf
{
    internal sealed class SystemSettings : Dictionary<string, BackingField>
    {
        internal List<string> Tracks;

        public SystemSettings()
        {
        }
        internal void CloseInternal()
        {
            Tracks = new List<string>();
        }
    }
}
