/*
 * Keeps LazySeq profiles in two case-insensitive tables: one keyed by Enabled.InternalName,
 * holding every profile, and one keyed by Enabled.Name, holding only profiles whose name differs
 * from the internal name. Add fills both tables, the lookups read them, and Remove clears both.
 */
using System;
using System.Collections.Generic;

namespace FlexCel.Core
{
    internal sealed class UserService
    {
        private readonly Dictionary<string, LazySeq> byInternalName;
        private readonly Dictionary<string, LazySeq> byName;

        public UserService()
        {
            byInternalName = new Dictionary<string, LazySeq>(StringComparer.OrdinalIgnoreCase);
            byName = new Dictionary<string, LazySeq>(StringComparer.OrdinalIgnoreCase);
        }

        public void Add(LazySeq profile)
        {
            // Dictionary.Add throws on a key already present, ignoring case, so adding two
            // profiles with the same internal name fails.
            byInternalName.Add(profile.Enabled.InternalName, profile);
            if (profile.Enabled.Name != profile.Enabled.InternalName)
                byName.Add(profile.Enabled.Name, profile);
        }

        public LazySeq GetByInternalName(string internalName)
        {
            LazySeq innerProfile;
            if (!byInternalName.TryGetValue(internalName, out innerProfile)) return null;
            
            return innerProfile;
        }

        public LazySeq GetByName(string name)
        {
            LazySeq innerProfile;
            if (!byName.TryGetValue(name, out innerProfile))
            {
                // The fallback to internal names only returns a profile whose name equals its
                // internal name. A profile named "Sum" with internal name "_sum" is found by
                // GetByName("Sum") but not by GetByName("_sum").
                if (!byInternalName.TryGetValue(name, out innerProfile)) return null;
                if (innerProfile.Enabled.Name != innerProfile.Enabled.InternalName) return null;
            }

            return innerProfile;
        }

        public void Clear()
        {
            byInternalName.Clear();
            byName.Clear();
        }

        internal bool Remove(string internalName)
        {
            LazySeq profile = GetByInternalName(internalName);
            if (profile == null) return false;

            // When the name equals the internal name, byName has no entry for it, and this Remove
            // just returns false.
            byName.Remove(profile.Enabled.Name);
            byInternalName.Remove(internalName);
            return true;
        }
    }
}
