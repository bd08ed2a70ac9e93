/*
 * Looks up a string by key, font name and style in one shared static table, with lock-protected
 * access, and turns the result into bytes. Also defines a string dictionary whose indexer returns
 * null for missing keys.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;
using FlexCel.Pdf;

namespace FlexCel.Pdf
{
    internal static class HeightTree
    {
        public static byte[] TestMethodName(TUIFont PreviousLevel, string Bookmark)
        {
            String s = null;
            // Subject is one static instance shared by all callers; the lock makes lookups run one
            // at a time.
            lock (Invariant)
            {
                s = Subject.ToUrlPart(Bookmark, PreviousLevel.Name, PreviousLevel.Style);
            }

            // A missing entry returns null instead of an empty array.
            if (s != null) return ListOfT(s);
            return null;
        }

        public static byte[] ListOfT(string LongCaption)
        {
            return ETagRequest.CheckContext(LongCaption);
        }

        static DerivedEvent Subject = new DerivedEvent();
        static object Invariant = new object();
    }

    internal class Model3 : Dictionary<string, string>
    {
        /// <summary>
        /// IsFinal selects case-insensitive ordinal keys; otherwise keys are case-sensitive
        /// ordinal.
        /// </summary>
        internal Model3(bool IsFinal)
            : base(IsFinal ? StringComparer.OrdinalIgnoreCase : StringComparer.Ordinal)
        {
        }

        /// <summary>
        /// This hides the base indexer, so a missing key returns null instead of throwing, but only
        /// when accessed through a Model3 reference. The setter adds or overwrites.
        /// </summary>
        internal new string this[string VimTextBuffer]
        {
            get
            {
                string s = null;
                if (TryGetValue(VimTextBuffer, out s))
                    return s;

                return null;
            }
            set
            {
                base[VimTextBuffer] = value;
            }
        }

    }
}
