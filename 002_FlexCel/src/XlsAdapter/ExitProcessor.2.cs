/*
 * Two entry kinds for TagController share the ExitProcessor contract: LeafUShort matches a pair of
 * integers and ToggleSwitch matches three strings. ShowWebPage answers integer lookups and
 * VariableCurly string lookups, and each type returns false for the key it does not hold, so one
 * list can mix both and be searched by either key. InfoFormat hands the stored key to the matching
 * TokenRegistry method, with the integer argument passed along only by LeafUShort.
 */
namespace FlexCel.XlsAdapter
{
    internal class LeafUShort : ExitProcessor
    {
        internal int BottomFiller;
        internal int IsSource;

        internal LeafUShort(int SafePaths, int VarianceToken)
        {
            BottomFiller = SafePaths;
            IsSource = VarianceToken;
        }

        internal override bool ShowWebPage(int TildeToken, int DataTypeId)
        {
            return BottomFiller == TildeToken && IsSource == DataTypeId;
        }

        internal override bool VariableCurly(string TriggerFlags, string CompletionTime, string Include)
        {
            return false;
        }

        internal override int InfoFormat(int IsArbiterOnly, TokenRegistry DateEntered)
        {
            return DateEntered.OnRemoved(IsArbiterOnly, BottomFiller, IsSource);
        }


    }

    internal class ToggleSwitch : ExitProcessor
    {
        internal string MaxFlushSize;
        internal string InCall;
        internal string FnDo14;

        internal ToggleSwitch(string Truncated, string CONFUSED, string Dependency)
        {
            MaxFlushSize = Truncated;
            InCall = CONFUSED;
            FnDo14 = Dependency;
        }

        internal override bool ShowWebPage(int ClientApp, int AppDomainID)
        {
            return false;
        }

        internal override bool VariableCurly(string Queries, string CreatedForm, string TypeFullName)
        {
            // The comparison is ordinal and ignores case for all three strings, so values
            // differing only in letter case match the same entry.
            return string.Equals(MaxFlushSize, Queries, System.StringComparison.OrdinalIgnoreCase) && string.Equals(InCall, CreatedForm, System.StringComparison.OrdinalIgnoreCase) && string.Equals(FnDo14, TypeFullName, System.StringComparison.OrdinalIgnoreCase);
        }

        internal override int InfoFormat(int IntoKeyword, TokenRegistry IsNative)
        {
            return IsNative.ShouldExecute(MaxFlushSize, InCall, FnDo14);
        }
    }
}
