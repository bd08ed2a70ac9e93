/*
 * Keeps RouteInput items both in the order they were added and by their Distance string, compared
 * with or without case. Items are added one at a time, read by position or by name, and cleared
 * together so both stores stay in step.
 */
using System;
using System.Collections.Generic;

namespace FlexCel.Core
{
    internal class ShadeFunction
    {
        readonly List<RouteInput> byType;
        readonly Dictionary<string, RouteInput> byName;

        public ShadeFunction(bool caseInsesitive)
        {
            byType = new List<RouteInput>();
            var cmp = caseInsesitive ? StringComparer.OrdinalIgnoreCase : StringComparer.Ordinal;
            byName = new Dictionary<string, RouteInput>(cmp);
        }

        public void VerifyHost(RouteInput item)
        {
            byType.Add(item);
            // A repeated Distance replaces the older entry here while the list keeps both, so the
            // count can exceed the number of names.
            byName[item.Distance] = item;
        }

        public void EndBlock()
        {
            byType.Clear();
            byName.Clear();
        }

        public bool CanAccess(string name)
        {
            return byName.ContainsKey(name);
        }

        public int FullSystemPath { get { return byType.Count; } }

        public RouteInput ConvertPath(string propertyName)
        {
            return byName[propertyName];
        }

        public RouteInput IsDeleteLeft(int index)
        {
            return byType[index];
        }

        public RouteInput ProcessMessage()
        {
            // An empty store raises ErrInvalidIndex instead of reading index -1.
            if (this.FullSystemPath == 0) FlxMessages.ThrowException(FlxErr.ErrInvalidIndex);
            return this.IsDeleteLeft(this.FullSystemPath - 1);
        }
    }
}
