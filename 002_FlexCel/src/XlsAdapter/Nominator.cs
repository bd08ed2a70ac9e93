/*
 * Stores named HsvColor entries twice: in a list that keeps insertion order for index access, and
 * in a case-insensitive dictionary keyed by each entry's AllStatistics for lookup by name. Each
 * method that changes the store updates both, and replace and rename keep the entry at its old
 * list position. Lookups that produce a TCustomTableStyle go through Uninitialize with the
 * caller's UpdateHelper.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	class Nominator
	{
		private readonly List<HsvColor> MyFoundRoles = new List<HsvColor>();
		private readonly Dictionary<string, HsvColor> UsernameToken = new Dictionary<string, HsvColor>(StringComparer.OrdinalIgnoreCase);

		internal string MessageElement = null;
        internal string Delegation = null;

	    internal void TestRegex(HsvColor CaseData)
		{
			// Adding a name that is already present leaves both objects in the list, while the
			// dictionary keeps only the newer one.
			MyFoundRoles.Add(CaseData);
			UsernameToken[CaseData.AllStatistics] = CaseData;
		}

        internal bool AttachTokens(string index, out HsvColor heap)
        {
            return UsernameToken.TryGetValue(index, out heap);
        }

	    internal bool IsAllUpperCase(string key)
	    {
	        return UsernameToken.ContainsKey(key);
	    }

        public int EndTag
        {
            get { return MyFoundRoles.Count; }
        }

        public HsvColor this[int UpdatedId]
        {
            get { return MyFoundRoles[UpdatedId]; }
        }

	    /// <summary>
	    /// Returns null for an unknown name instead of throwing.
	    /// </summary>
	    internal TCustomTableStyle TestLength7(string name, UpdateHelper helper)
	    {
	        HsvColor result;
	        return UsernameToken.TryGetValue(name, out result) ? result.Uninitialize(helper) : null;
	    }

	    internal TCustomTableStyle RecenterView(int Src, UpdateHelper helper)
	    {
	        return MyFoundRoles[Src].Uninitialize(helper);
	    }

        /// <summary>
        /// Replaces the entry with the same name, ignoring case, at its list position, or appends a
        /// new one when the name is unknown.
        /// </summary>
        internal void VkKeyScan(TCustomTableStyle style, UpdateHelper helper)
        {
            ValidateName(style.Name);
			HsvColor o;
            if (UsernameToken.TryGetValue(style.Name, out o))
            {
                for (int i = MyFoundRoles.Count - 1; i >= 0; i--)
                {
                    if (MyFoundRoles[i] == o)
                    {
                        HsvColor u = HsvColor.CreateWithName(style, helper);
                        MyFoundRoles[i] = u;
                        // Removing the old key first means that a new name differing from the old
                        // one doesn't leave a stale key behind.
                        UsernameToken.Remove(o.AllStatistics);
                        UsernameToken[u.AllStatistics] = u;
                        return;
                    }
                }
                return;
            }

            TestRegex(HsvColor.CreateWithName(style, helper));
        }

        private static void ValidateName(string name)
        {
            if (string.IsNullOrEmpty(name)) FlxMessages.ThrowException(FlxErr.ErrEmptyTableStyleName);
            // A 255-character name passes; 256 characters throws.
            if (name.Length > 255)
                FlxMessages.ThrowException(FlxErr.ErrNameTooLong, 255);
        }
		internal void InvocableRule(string oldName, string newName)
		{
            ValidateName(newName);
            if (!UsernameToken.TryGetValue(oldName, out var p)) FlxMessages.ThrowException(FlxErr.ErrTableStyleDoesntExist, oldName);
            // Checked case-insensitively, so renaming abc to ABC throws already-exists.
            if (UsernameToken.ContainsKey(newName)) FlxMessages.ThrowException(FlxErr.ErrTableStyleAlreadyExists, newName);

            for (int i = 0; i < MyFoundRoles.Count; i++)
			{
				if (MyFoundRoles[i] == p)
				{
					HsvColor t = p.GetLogPattern(newName);
					MyFoundRoles[i] = t;
					UsernameToken.Remove(oldName);
					UsernameToken[newName] = t;
					return;
				}	
			}
		}
        /// <summary>
        /// An index outside 0..EndTag-1 makes the list indexer throw before anything is removed.
        /// </summary>
        internal void IsInStepRanges(int timesWindow)
        {
            string packageparserext = MyFoundRoles[timesWindow].AllStatistics;
            UsernameToken.Remove(packageparserext);
            MyFoundRoles.RemoveAt(timesWindow);
        }
		
        internal void SendMsgMessage(string TargetVerb)
        {
            // Unknown names throw; the dictionary entry is removed before the list is searched
            // from the end by reference.
            if (!UsernameToken.TryGetValue(TargetVerb, out var u)) FlxMessages.ThrowException(FlxErr.ErrTableStyleDoesntExist, TargetVerb);
            UsernameToken.Remove(TargetVerb);

            for (int i = MyFoundRoles.Count - 1; i >= 0; i--)
            {
                if (MyFoundRoles[i] == u)
                {
                    MyFoundRoles.RemoveAt(i);
                    return;
                }
            }
        }
		internal void RestoreFile()
		{
			MyFoundRoles.Clear();
			UsernameToken.Clear();
		}
	}
}
