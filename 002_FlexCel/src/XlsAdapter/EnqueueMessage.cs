/*
 * Shortie is the base for items that can copy themselves, write themselves to a PlainStylizer,
 * report two sizes and give an identifier through Collation. ComboBoxWidget stores that
 * identifier, a byte body and an optional chained OptionValue in Delicious. Its copy, write and
 * size methods first handle their own data and then recurse into the chained piece, so a whole
 * chain acts as one item. OptionValue is the chain node type, and MergeTo attaches the next node.
 * Copying goes through the static GetOperator, which accepts null.
 */
using FlexCel.Core;
using System;
using System.Diagnostics;

namespace FlexCel.XlsAdapter
{
    using System.Security.Cryptography;

    internal abstract class Shortie
    {
        /// <summary>
        /// This is the copy hook that each subclass implements. Callers reach it only through
        /// GetOperator.
        /// </summary>
        protected abstract Shortie MovePrevious(MvxImageCache PaidDate);
        internal abstract void GetIdAsync(PlainStylizer PlaParent, ProdTypeB NextActionTime, int AsBsonValue);
        internal abstract int WhenLoop();
        internal abstract int InvokeCompiler();

        /// <summary>
        /// Does nothing here; Richstatus overrides it to write its own layout.
        /// </summary>
        internal virtual void ResetContext(BlobHeapBuffer InputDateTime, int ResponseLength, MyArray Subdomain)
        {
        }

        internal static Shortie GetOperator(Shortie CanEvaluate, MvxImageCache PInvokeInfo)
        {
            if (CanEvaluate == null) return null;
            // A null item comes back as null, so callers can copy optional links without checking
            // first.
            return CanEvaluate.MovePrevious(PInvokeInfo);
        }

        internal abstract int Collation
        {
            get;
        }

        internal virtual bool InsideBehavior
        {
            get
            {
                return false;
            }
        }
    }

    internal class ComboBoxWidget: Shortie
    {
        /// <summary>
        /// MaxDepth is the identifier passed first to InitAttributes, ConsumerId is the body, and
        /// Delicious is the next chained piece or null.
        /// </summary>
        internal int MaxDepth;
        internal byte[] ConsumerId;
        internal OptionValue Delicious;

        internal ComboBoxWidget(int ReplyEmails, byte[] InfoMessages, OptionValue AsBsonSymbol)
        {
            MaxDepth = ReplyEmails;
            ConsumerId = InfoMessages;
            Delicious = AsBsonSymbol;
        }


        protected byte TryGetUser(int ReflectedType)
        {
            return ConsumerId[ReflectedType];
        }

        /// <summary>
        /// Reads an unsigned little-endian 16-bit value, so both the offset and offset+1 must lie
        /// inside the body.
        /// </summary>
        protected int RenderZoomIn(int IsComplex)
        {
            return ConsumerId[IsComplex] + (ConsumerId[IsComplex + 1] << 8);
        }

        protected int PutDefault(int TraceLevel)
        {
            // This reads the same two bytes as RenderZoomIn, but the cast to short makes 0xFF,
            // 0xFF read as -1 instead of 65535.
            return (short)(ConsumerId[TraceLevel] + (ConsumerId[TraceLevel + 1] << 8));
        }

        protected void VerifyFormat(int IssuedUtc, int Sensors)
        {
            FlexCel.Core.LittleEndian.SetUInt16(ConsumerId, IssuedUtc, Sensors);
        }

        protected long SetTextLength(int SecretColumn)
        {
            return FlexCel.Core.LittleEndian.GetUInt32(ConsumerId, SecretColumn);
        }

        protected void ResetDbType(int Mapped, long UnixEpoch)
        {
            FlexCel.Core.LittleEndian.SetUInt32(ConsumerId, Mapped, UnixEpoch);
        }

        /// <summary>
        /// Returns a new array holding Numbers bytes copied from BlargPlus3; Array.Copy throws if
        /// that range runs past the body.
        /// </summary>
        protected byte[] CommitChanges(int BlargPlus3, int Numbers)
        {
            byte[] a = new byte[Numbers];
            Array.Copy(ConsumerId, BlargPlus3, a, 0, Numbers);
            return a;
        }

        internal int Levels
        {
            get
            {
                return ConsumerId.Length;
            }
        }

        internal override int Collation
        {
            get
            {
                return MaxDepth;
            }
        }

        internal void SelectOverload(PlainStylizer UrlPathSegment, byte[] KeysAsStrings)
        {
            // The header length comes from ConsumerId while the written bytes come from
            // KeysAsStrings. Both casts are checked, so an identifier or length above 65535
            // throws.
            checked { UrlPathSegment.InitAttributes((ushort)MaxDepth, (ushort)ConsumerId.Length); }
            UrlPathSegment.GetLastLine2(KeysAsStrings, KeysAsStrings.Length);
        }

        #region IClonable Members
        protected override Shortie MovePrevious(MvxImageCache Relevant)
        {
            ComboBoxWidget a = (ComboBoxWidget)MemberwiseClone();
            // The body array is cloned here because MemberwiseClone alone would leave the copy
            // sharing it with the source.
            if (ConsumerId != null) a.ConsumerId = (byte[])ConsumerId.Clone();

            a.MaxDepth = MaxDepth;

            // The chained piece is copied recursively, so the whole chain is duplicated.
            if (Delicious != null) a.Delicious = (OptionValue)Shortie.GetOperator(Delicious, Relevant);

            return a;
        }
        #endregion

        #region IStreamable Members
        internal override void GetIdAsync(PlainStylizer Rights, ProdTypeB Deletetrigger, int OAuthChannel)
        {
            SelectOverload(Rights, ConsumerId);

            // The chained piece is written after this record, with its own header.
            if (Delicious != null) Delicious.GetIdAsync(Rights, Deletetrigger, OAuthChannel);
        }

        internal override int WhenLoop()
        {
            // The 4 counts this record's header. For example, a 10-byte body with a chained 6-byte
            // piece gives 14 + 10 = 24.
            int size = ConsumerId.Length + 4;

            if (Delicious != null) checked { size += Delicious.WhenLoop(); }

            return size;
        }

        internal override int InvokeCompiler()
        {
            // This counts body bytes only, without headers, so the same example gives 10 + 6 = 16.
            int Size = ConsumerId.Length;

            if (Delicious != null) checked { Size += Delicious.InvokeCompiler(); }

            return Size;
        }
        #endregion
    }

   internal class OptionValue: ComboBoxWidget
    {
        internal OptionValue(int CacheEnabled, byte[] RequestedSeats, OptionValue InPath)
            : base(CacheEnabled, RequestedSeats, InPath)
        {
        }

        internal void MergeTo(OptionValue BlobContext)
        {
            // Only one link can be attached. A second call raises an internal error instead of
            // replacing the first link.
            if (Delicious != null) FlxMessages.ThrowException(FlxErr.ErrInternal);
            Delicious = BlobContext;
        }
    }
}
