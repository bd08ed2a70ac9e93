/*
 * Abstract base that declares the members every subclass must supply, plus a byte-array copy
 * helper. Its virtual hooks for ranges, offsets, GacInterop and CookieValue do nothing by default,
 * so a subclass overrides only the ones it reacts to.
 */
using System;
using FlexCel.Core;
using FlexCel.XlsAdapter;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;

namespace FlexCel.XlsAdapter

{
    internal abstract class Payload

    {
        internal abstract void GetValueText(LeafCmplx128 MisfireTime, JoinConfig StringC, int IsPartialPart);
        internal abstract int EscapesSpaces();
        internal abstract Payload EmitMoveNext();
        public abstract Entity1 HttpPort { get; }
        internal abstract bool GetAccessors();

        /// <summary>
        /// Returns a new array with the same bytes, or null for null, so the result never shares
        /// storage with the argument.
        /// </summary>
        internal static byte[] Constantify(byte[] AccelGroup)
        {
            if (AccelGroup == null) return null;
            byte[] Result = new byte[AccelGroup.Length];
            Array.Copy(AccelGroup, 0, Result, 0, AccelGroup.Length);
            return Result;
        }
        
        internal virtual void ParseFormData(int Issuer, int ShouldReset, GacInterop WideSpaceWidth)
        { }

        internal virtual void LoadGuidStream(TXlsCellRange DatabaseSchema, int NotFor, int IsAuthorized, GacInterop BaseTimeUtc)
        { }

        internal virtual void GetFilenames(TXlsCellRange GuidProperty, int QualifiedName, int ArrowToken, GacInterop LocalInfo)
        { }
        internal virtual void ReadChar(GacInterop MainWindowBusy)
        { }
        internal virtual void ExecuteReader(CookieValue UserErrorIcon)
        { }
    }
}
