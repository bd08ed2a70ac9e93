/*
 * Caches function tokens under a key built from three values and reuses LeaseStatus tokens through
 * a SeatAssigned store. GetToDoIntent looks up cached function tokens and MakeShort stores them.
 * ContainsGetter returns a stored LeaseStatus, or creates, stores and returns a new one.
 */
using System.Collections.Generic;
using FlexCel.Render;
using FlexCel.Report;
using System.Runtime.CompilerServices;

namespace FlexCel.Core
{
    internal class EmailAdapter
    {

        private readonly Dictionary<MockNormalMode, TFunctionToken> FromString;
        private readonly SeatAssigned FlushTargetName;

        internal EmailAdapter()
        {
            FromString = new Dictionary<MockNormalMode, TFunctionToken>();
            FlushTargetName = new SeatAssigned();
        }

        internal bool GetToDoIntent(int ThreeSection, TParsedTokenKind InnerSelector, int FullyTrusted, out TFunctionToken CurrentLayer)
        {
            return FromString.TryGetValue(new MockNormalMode(ThreeSection, InnerSelector, FullyTrusted), out CurrentLayer);
        }

        internal void MakeShort(int ExecutingJobs, TParsedTokenKind ToolName, int HandlerEnd, TFunctionToken DuplicateLayer)
        {
            // Once more than 1024 entries exist, the whole cache is emptied rather than trimmed.
            // The dictionary therefore holds at most 1025 entries: at 1024 it is not cleared, and
            // the add makes 1025.
            if (FromString.Count > 1024)
            {
                FromString.Clear();
            }

            // Add throws if the key is already present, so a key has to be checked with
            // GetToDoIntent before it is stored.
            FromString.Add(new MockNormalMode(ExecutingJobs, ToolName, HandlerEnd), DuplicateLayer);
        }

        internal TParsedToken ContainsGetter(GuidList DbTransaction, byte Timezone, bool EventEntryHTML)
        {
            LeaseStatus Alias;
            if (FlushTargetName.AtomDollar4(DbTransaction, Timezone, EventEntryHTML, out Alias))
                return Alias;

            Alias = new LeaseStatus(DbTransaction, Timezone, EventEntryHTML);
            FlushTargetName.GetTriggerKeys(DbTransaction, Timezone, EventEntryHTML, Alias);
            return Alias;
        }
    }
}
