/*
 * Collects rules per sheet while sheets are read, then hands them to the sheets. NotReachable
 * starts a sheet and its list, which tokenState keys by the level's id. BindInvoke and
 * WriteStringTo append to the newest list, but TestQuartz558 can redirect the next WriteStringTo
 * into an earlier list. TestQuartz558 also patches entries by key and defers items whose key is
 * not known yet. TestLength7 replays those deferred items and copies each list into its sheet,
 * remapping indices through executionContext.
 */
namespace FlexCel.XlsAdapter;

using System.Collections.Generic;


using FlexCel.Core;


internal class ScriptState
{
    private readonly PdbWriter state;
    /// <summary>
    /// One list per sheet in creation order; TestLength7 relies on index t here matching sheet t in
    /// state.
    /// </summary>
    private readonly List<List<RoutingState>> previousState;
    
    private readonly ExecutionState executionContext;
    private readonly Dictionary<int, List<RoutingState>> tokenState;
    /// <summary>
    /// One-shot target: the next WriteStringTo appends here instead of to the newest list, then
    /// clears it.
    /// </summary>
    private List<RoutingState> lastMovedPath;
    /// <summary>
    /// Items whose key TestQuartz558 could not find yet; TestLength7 replays them once.
    /// </summary>
    private List<AssetBase> deduplicationDictionaries;
    private readonly TCustomTableStyleData row;

    public ScriptState(PdbWriter state, TCustomTableStyleData row)
    {
        this.state = state;
        this.executionContext =  new ExecutionState();
        this.tokenState = [];
        this.previousState = [];
        this.row = row;
    }

    internal void NotReachable(ProfilingLevel level)
    {
        TestVersion();	
        state.SetFont(new JobBuilder(false, null, level.MatchValue()));

        this.previousState.Add([]);
        // The same list object is reachable both by position and by id, so additions show up
        // through both; a repeated id replaces the earlier mapping.
        this.tokenState[level.IdHack] = this.previousState[this.previousState.Count - 1];

    }

    internal void TestVersion()
    {
    }




    internal void TestLength7(StatusForDto isNative, ExecutionState isMigrated)
    {
        TestVersion();
        
        if (deduplicationDictionaries != null)
            for (var v = 0; v < deduplicationDictionaries.Count; v++)
            {
                // Passing false drops any item that is still unmatched instead of queuing it
                // again.
                this.TestQuartz558(deduplicationDictionaries[v], false, isNative);
            }
            

        for (var t = 0; t < state.Cached; t++)
        {
            state[t].SupportedTypes = this.previousState[t].ToArray();
            for (var s = 0; s < state[t].SupportedTypes.Length; s++)
            {
                var tokenFromState = state[t].SupportedTypes[s].BlockType;
                // Only indices inside executionContext are remapped; others, such as negative
                // ones, are left as they are.
                if (tokenFromState >= 0 && tokenFromState < executionContext.LoadedSchemas)
                    state[t].SupportedTypes[s].BlockType = isMigrated.OnAttached(executionContext[tokenFromState], out bool _);
            }
        }

    }

    internal void BindInvoke(MethodData data, OutlineEffect txoColor, MvxBinding Extra, StatusForDto IsDirty)
    {
        // With no sheet started, DoubleValue is never called and nothing is stored.
        if (this.previousState.Count > 0) this.previousState[this.previousState.Count - 1].Add(data.DoubleValue(this.executionContext, IsDirty, txoColor, Extra));
    }

    internal void WriteStringTo(ActionJackson action, OutlineEffect insColor, MvxBinding Custom, StatusForDto isController)
    {
        List<RoutingState> list = null;
        if (this.lastMovedPath != null)
        {
            list = this.lastMovedPath;
            this.lastMovedPath = null;
        }
        else if (this.previousState.Count > 0)
            list = this.previousState[this.previousState.Count - 1];

        // VisitSubquery runs even when no list is there to receive its result.
        var underlyingType = action.VisitSubquery(this.executionContext, isController, insColor, Custom, this.row.MessageCount);

        if (list != null && underlyingType != null) list.Add(underlyingType);
    }
    
    internal void TestQuartz558(AssetBase deduplicationData, bool ignoreIfNotFound, StatusForDto tagsExtension)
    {
        List<RoutingState> lst;
        // An unknown key is queued for later only when ignoreIfNotFound is true; otherwise the
        // item is dropped.
        if (!this.tokenState.TryGetValue(deduplicationData.TotalBytes, out lst))
        {
            if (ignoreIfNotFound)
            {
                this.deduplicationDictionaries ??= []; 
                this.deduplicationDictionaries.Add(deduplicationData);
            }
            return;
        }

        if (deduplicationData.PreviousUrl)
        {
            // The redirect is set before the index check, so it applies even when no entry gets
            // patched.
            this.lastMovedPath = lst;
        }

        var tokenIdKey = deduplicationData.DrawChart;
        if (tokenIdKey < 0 || tokenIdKey >= lst.Count)
        {
            return;
        }

        deduplicationData.SetToZero(lst[tokenIdKey], executionContext, tagsExtension);
    }
}
