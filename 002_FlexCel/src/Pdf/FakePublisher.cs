/*
 * Keeps an ordered list of EventSpec entries and passes each call on to all of them in insertion
 * order. BytesToHex gathers each entry's non-negative HasActions result into one space-separated
 * string. TearDown and ReadAllForward forward their arguments to every entry. GetEngine and
 * TryWriteLock look only for the first entry that is an AliasedMember. Entries are added through
 * TestSetup, and nothing here removes them.
 */
using FlexCel.Core;
using System.Collections.Generic;

namespace FlexCel.Pdf
{
    internal class FakePublisher
    {
        public FakePublisher()
        {
        }
        /// <summary>
        /// Insertion order is kept, and it sets both the order of the joined output and the order
        /// of the forwarded calls.
        /// </summary>
        private readonly List<EventSpec> ModifierMask = new List<EventSpec>();

        public int IsResolved
        {
            get
            {
                return ModifierMask.Count;
            }
        }

        /// <summary>
        /// A negative HasActions result means the entry adds nothing. With results 4, -1 and 7 the
        /// body is "4 7", each number formatted by CreateHasher. It is returned bare when
        /// PreRequestHook is true and wrapped in the OpenArray and CloseArray tokens otherwise.
        /// </summary>
        public string BytesToHex(ResolveFlags ItemBox, SetChannel FilterString, bool PreRequestHook)
        {
            var sb = new System.Text.StringBuilder();
            int num = this.IsResolved;
            for (int i = 0; i < num; i++)
            {
                int hasActions = this.ModifierMask[i].HasActions(ItemBox, FilterString, PreRequestHook);
                if (hasActions >= 0)
                {
                    if (sb.Length > 0)
                    {
                        sb.Append(" ");
                    }
                    sb.Append(BytesFormatter.CreateHasher(hasActions));
                }
            }
            // When no entry contributes, the result is an empty string rather than an empty
            // bracket pair.
            if (sb.Length == 0)
            {
                return string.Empty;
            }
            if (PreRequestHook)
            {
                return sb.ToString();
            }
            return ObjectPool.TryRemoveRule(TPdfToken.OpenArray) + sb + ObjectPool.TryRemoveRule(TPdfToken.CloseArray);
        }

        public void TearDown(ResolveFlags RequestUrl, SetChannel RChevronToken, HashSet DebugMode)
        {
            int num = this.IsResolved;
            for (int i = 0; i < num; i++)
            {
                this.ModifierMask[i].Enable(RequestUrl, RChevronToken, DebugMode);
            }
        }

        public void ReadAllForward(ResolveFlags TestDatabase)
        {
            int num = this.IsResolved;
            for (int i = 0; i < num; i++)
            {
                this.ModifierMask[i].ConvertTime(TestDatabase);
            }
        }

        public void TestSetup(EventSpec CallLocation)
        {
            this.ModifierMask.Add(CallLocation);
        }

        public bool GetEngine()
        {
            foreach (EventSpec current in this.ModifierMask)
            {
                AliasedMember aliasedMember = current as AliasedMember;
                if (aliasedMember != null)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns -1 when the list holds no AliasedMember; any AliasedMember after the first is
        /// ignored.
        /// </summary>
        public int TryWriteLock(ResolveFlags BindableWidth, SetChannel SnapshotAge)
        {
            foreach (EventSpec current in this.ModifierMask)
            {
                AliasedMember aliasedMember = current as AliasedMember;
                if (aliasedMember != null)
                {
                    return aliasedMember.Disabled(BindableWidth, SnapshotAge);
                }
            }
            return -1;
        }
    }
}
