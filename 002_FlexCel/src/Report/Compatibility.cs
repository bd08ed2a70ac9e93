/*
 * Declares report enums, one interface and one plain struct, with no logic. Apart from TableHeap,
 * whose members are -1 and -2, every enum starts at 0.
 */
#region Using directives

using FlexCel.Core;
using FlexCel.Render;

#endregion

namespace FlexCel.Report
{
    internal enum BsonMinKey
    {
        OPERATOR = 0,
        Binding = 1,
        RealmHost = 2
    };

    internal enum ColorEnum
    {
        VanityUri = 0,
        Endfinally = 1,
        SpecOpts = 2,
        SbWhere = 3
    }

    /// <summary>
    /// Its single method takes a string and returns a ToUnixTime.
    /// </summary>
    internal interface ItemsSample
    {
        ToUnixTime GetSentences2(string IsStartTag);
    }

    internal enum LeafEnumerate
    {
        FilterTextBox = 0,
        Queues = 1,
        Configurator = 2,
    }

    internal enum LeafModifier
    {
        BlockCaretRaw = 0,
        Closes = 1,
        ProfilingOff = 2,
        ClsCompliant = 3
    };

    internal enum NullAstNode
    {
        AsyncState = 0,
        Percent = 1,
        ComImport = 2
    }

    /// <summary>
    /// Groups a string with a FakeScheduler and a TOneCellValue.
    /// </summary>
    internal struct Reporting
    {
        public string BaseRuleSet;
        public FakeScheduler IndentStack;
        public TOneCellValue ImageHelper;
    }

    internal enum SparklePlugin
    {
        ViewModel = 0,
        Chunk0 = 1,
        Outbound = 2,
        LastPoint = 3,
        DisplayOrder = 4
    };

    /// <summary>
    /// Both members are negative, so default(TableHeap), which is 0, matches neither of them.
    /// </summary>
    internal enum TableHeap
    {
        TagLine = -1,
        QueryString = -2
    };
}
