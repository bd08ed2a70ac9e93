/*
 * Declares ten internal types that add no fields or logic of their own: nine derive from
 * ToplevelBlock and one from DestType. Each constructor passes its id, raw byte data and
 * TFormulaChain header straight to the base constructor, so all of their behaviour comes from
 * those base classes.
 */
using FlexCel.XlsAdapter;

namespace FlexCel.XlsAdapter
{
    internal class CodeAction : ToplevelBlock
    {
        /// <summary>
        /// Does no work beyond the base call; the data array is handed on as given, with no copy or
        /// check here.
        /// </summary>
        internal CodeAction(int id, byte[] data, TFormulaChain header): base (id, data, header)
        {
        }
    }

    internal class ClientSample : ToplevelBlock
    {
        internal ClientSample(int id, byte[] data, TFormulaChain header): base (id, data, header)
        {
        }
    }

    internal class AjaxInput : ToplevelBlock
    {
        internal AjaxInput(int id, byte[] data, TFormulaChain header): base (id, data, header)
        {
        }
    }

    internal class MessagePart : ToplevelBlock
    {
        internal MessagePart(int id, byte[] data, TFormulaChain header): base (id, data, header)
        {
        }
    }

    internal class MixFixture : ToplevelBlock
    {
        internal MixFixture(int id, byte[] data, TFormulaChain header): base (id, data, header)
        {
        }
    }

    internal class NodeRemoved : ToplevelBlock
    {
        internal NodeRemoved(int id, byte[] data, TFormulaChain header): base (id, data, header)
        {
        }
    }

    internal class HslaFixture : ToplevelBlock
    {
        internal HslaFixture(int id, byte[] data, TFormulaChain header): base (id, data, header)
        {
        }
    }

    internal class GenDelegate : ToplevelBlock
    {
        internal GenDelegate(int id, byte[] data, TFormulaChain header): base (id, data, header)
        {
        }
    }

    internal class UriExtensions : ToplevelBlock
    {
        internal UriExtensions(int id, byte[] data, TFormulaChain header): base (id, data, header)
        {
        }
    }

    /// <summary>
    /// Unlike the other types here, derives from DestType rather than ToplevelBlock, so it takes
    /// that base's behaviour while keeping the same constructor signature.
    /// </summary>
    internal class HiPerfTimer : DestType
    {
        internal HiPerfTimer(int id, byte[] data, TFormulaChain header): base (id, data, header)
        {
        }
    }
}
