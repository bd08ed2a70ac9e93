/*
 * Wraps a fixed-id record, exposes two values read at positions 14 and 18, and parses
 * variable-length entries from its data at a cursor the caller owns and advances.
 */
#region Using directives
using System;
using FlexCel.Core;
#endregion

namespace FlexCel.XlsAdapter
{
    internal class SlowStream : ToplevelBlock
    {
        public SlowStream(byte[] Negotiate, TFormulaChain AsBsonDocument)
            : base(0x087D, Negotiate, AsBsonDocument)
        {

        }
        public int CurrentLocale
        {
            get { return Calculate(14); }
        }

        public int LoadPalette
        {
            get { return Calculate(18); }
        }

        public LeafBitfield UnselectAll(ref int MessageBuilder)
        {
            LeafBitfield result = new LeafBitfield();
            result.HostFactories = (TableOperation)Calculate(MessageBuilder); MessageBuilder += 2;
            // The stored size counts the four bytes of the two leading two-byte fields, so a
            // stored 10 gives a 6-byte payload.
            result.RPCByte = new byte[Calculate(MessageBuilder) - 4]; MessageBuilder += 2;
            Array.Copy(TextConvert, MessageBuilder, result.RPCByte, 0, result.RPCByte.Length); MessageBuilder += result.RPCByte.Length;

            return result;
        }
    }
}
