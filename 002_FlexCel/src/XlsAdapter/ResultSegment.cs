/*
 * Gathers conditional-format rules while a workbook is read and attaches them to their rows at the
 * end. LoadBaml opens a new row in the context list together with an empty rule list, registered
 * under the module's W_InsertedCell key. GetNextHi and GetNextBatch then append rules to the
 * newest list. AssertSet finds a list by key, either to update an existing rule or to redirect the
 * next GetNextBatch rule, and queues unknown keys. ParseRuleSet retries the queue, copies each
 * list into its row and remaps the rules' format indexes.
 */
using System;
using FlexCel.Core;
using System.Collections.Generic;

#nullable disable
namespace FlexCel.XlsAdapter;

internal class ResultSegment
{
    private readonly TConditionalFormatList PrimaryContext;
    private readonly List<List<TCondFmtRule>> TextLine;
    private readonly TDxfList AllCredentials;
    /// <summary>
    /// Maps a key to its rule list; a repeated key points to the latest list.
    /// </summary>
    private readonly Dictionary<int, List<TCondFmtRule>> GripSize;
    /// <summary>
    /// Set by AssertSet and consumed, then cleared, by the next GetNextBatch only.
    /// </summary>
    private List<TCondFmtRule> PreviousTasks;
    private List<GenInterface> PermToken;
    private readonly TWorkbookGlobals ChannelTypeTcp;

    public ResultSegment(TConditionalFormatList context, TWorkbookGlobals globals)
    {
        PrimaryContext = context;
        AllCredentials = new TDxfList();
        GripSize = new Dictionary<int, List<TCondFmtRule>>();
        TextLine = [];
        ChannelTypeTcp = globals;
    }

    internal void LoadBaml(BlowUpModule module)
    {
        TestSkip2();
        PrimaryContext.FixUpOldFormat(new TCondFmt(false, null, module.ForModel()));
        TextLine.Add([]);
        GripSize[module.W_InsertedCell] = TextLine[TextLine.Count - 1];
    }

    internal void TestSkip2()
    {
    }

    internal void ParseRuleSet(TFormatList sample, TDxfList targetLocation)
    {
        TestSkip2();
        if (PermToken != null)
        {
            // Queued items are retried without re-queueing, so keys still unknown are dropped.
            for (var i = 0; i < PermToken.Count; i++)
                AssertSet(PermToken[i], queueIfMissing: false, sample);
        }

        // Assumes TextLine[i] belongs to context row i, which LoadBaml keeps true by adding both
        // together.
        for (var rowIndex = 0; rowIndex < PrimaryContext.h3e7b7e731a0d429cbe63171117d32988; rowIndex++)
        {
            PrimaryContext[rowIndex].f782ef720e30741a281a1d5a90609cd59 = TextLine[rowIndex].ToArray();

            for (var j = 0; j < PrimaryContext[rowIndex].f782ef720e30741a281a1d5a90609cd59.Length; j++)
            {
                var pageWrite = PrimaryContext[rowIndex].f782ef720e30741a281a1d5a90609cd59[j].FormatIndex;
                // Indexes into AllCredentials are remapped into targetLocation; any outside its
                // range stay as they were.
                if (pageWrite >= 0 && pageWrite < AllCredentials.h3afd4e0c73584368a0ef42f3ce351f21)
                    PrimaryContext[rowIndex].f782ef720e30741a281a1d5a90609cd59[j].FormatIndex =
                        targetLocation.IsDerivedFrom(AllCredentials[pageWrite], out _);
            }
        }
    }

    internal void GetNextHi(Startup startup, TNameList nameList,
        FlexCel.Core.TTokenCache nonce, TFormatList sample)
    {
        if (TextLine.Count > 0)
        {
            TextLine[TextLine.Count - 1].Add(startup.GetHostName(AllCredentials, sample,
                nameList, nonce));
        }
    }

    internal void GetNextBatch(TCf12Record node, TNameList nameList,
        FlexCel.Core.TTokenCache nonce, TFormatList sample)
    {
        List<TCondFmtRule> rowSize = null;
        if (PreviousTasks != null)
        {
            rowSize = PreviousTasks;
            PreviousTasks = null;
        }
        else if (TextLine.Count > 0)
        {
            rowSize = TextLine[TextLine.Count - 1];
        }

        var newValue = node.ReadGuid(AllCredentials, sample,
            nameList, nonce, ChannelTypeTcp.ExternalReferences);
        if (rowSize != null && newValue != null)
            rowSize.Add(newValue);
    }

    internal void AssertSet(GenInterface item, bool queueIfMissing, TFormatList sample)
    {
        if (!GripSize.TryGetValue(item.ASegment, out var counts))
        {
            if (queueIfMissing)
            {
                PermToken ??= [];

                PermToken.Add(item);
            }

            return;
        }

        if (item.IsTypeNameDefined)
            PreviousTasks = counts;

        var tI = item.Instance;
        // An Instance outside the list is ignored.
        if (tI < 0 || tI >= counts.Count)
            return;

        item.Unload(counts[tI], AllCredentials, sample);
    }
}
