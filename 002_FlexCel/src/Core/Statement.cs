/*
 * Caches platform fonts by scaled size, name and style so that repeated requests reuse one font
 * object. Provenance keeps an InflectorRule dictionary from ObjMethod keys to Statement wrappers,
 * and GetOrDefault builds the key and returns either the cached font or a newly created and stored
 * one. Each Statement owns its font and disposes it, and Provenance disposes every Statement when
 * cleared or disposed. Provenance is reference counted: UpdateTreeFrom adds a holder, and
 * GetScriptSite drops one and disposes the cache when the count reaches zero.
 */
using System.Collections.Generic;
using System.Drawing;
using System;
using System.Runtime.CompilerServices;

namespace FlexCel.Core
{
    internal class Statement: IDisposable
    {
        internal TUIFont EvalContext;
        internal int ActiveActive;

        internal Statement(TUIFont Font)
        {
            EvalContext = Font;
        }
        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion

        /// <summary>
        /// The font is set to null after disposing it, so a second Dispose call skips it.
        /// </summary>
        protected virtual void Dispose(bool Disposing)
        {
            if (Disposing)
            {
                if (EvalContext != null) EvalContext.Dispose();
                EvalContext = null;
            }
        }

    }

    /// <summary>
    /// Serves as the cache key. Size is compared with exact double equality, so 16.5 and 16.50001
    /// give separate entries.
    /// </summary>
    internal struct ObjMethod
    {
        internal double Lookup;
        internal string NotIntercepted;
        internal TUIFontStyle NewElements;

        internal ObjMethod(double Size, string Name, TUIFontStyle Style)
        {
            Lookup = Size;
            NotIntercepted = Name;
            NewElements = Style;
        }

        public override bool Equals(object obj)
        {
            if (!(obj is ObjMethod))
                return false;
            return (ObjMethod)obj == this;
        }

        public static bool operator ==(ObjMethod First, ObjMethod Second)
        {
            return First.Lookup == Second.Lookup && First.NotIntercepted == Second.NotIntercepted && First.NewElements == Second.NewElements;
        }

        public static bool operator !=(ObjMethod First, ObjMethod Second)
        {
            return !(First == Second);
        }

        public override int GetHashCode()
        {
            // Must hash the same fields that == compares. A null name hashes as 0, as == takes two
            // null names as equal.
            return AudienceScope.Precalculate(Lookup.GetHashCode(), NotIntercepted == null ? 0 : NotIntercepted.GetHashCode(), ((int)NewElements).GetHashCode());
        }
    }

    internal sealed class InflectorRule : Dictionary<ObjMethod, Statement>
    {
    }

    internal class Provenance: IDisposable
    {
        #region Fields
        private readonly InflectorRule Fonts;
        private int RefCount;
        private const int TwipsPerPoint = 20;
        #endregion

        internal Provenance()
        {
            Fonts = new InflectorRule();
            RefCount = 1;
        }

        internal void GetStackTrace()
        {
            foreach (Statement p in Fonts.Values)
                p.Dispose();

            Fonts.Clear();
        }

        internal void UpdateTreeFrom()
        {
            RefCount++;
        }

        /// <summary>
        /// Callers must keep the returned reference. Starting from 1, one UpdateTreeFrom makes the
        /// count 2; the first call here then returns this with 1 left, and the second disposes the
        /// cache and returns null. The guard keeps the count from going below zero.
        /// </summary>
        internal Provenance GetScriptSite()
        {
            if (RefCount > 0) RefCount--;
            if (RefCount == 0)
            {
                Dispose();
                return null;
            }

            return this;
        }

        internal TUIFont GetOrDefault(TFlxFont Font, double Scale)
        {
            // Example: Size20 of 220 at Scale 1.5 gives 220 / 20 * 1.5 = 16.5. Results below 1 are
            // raised to 1, so every very small size shares one key.
            double twips = ((double)Font.Size20) / TwipsPerPoint * Scale;
            if (twips < 1) twips = 1;

            TUIFontStyle fs = ExcelFont.ConvertFontStyle(Font);
            ObjMethod Key = new ObjMethod(twips, Font.Name, fs);

            Statement Cached = null;
            if (Fonts.TryGetValue(Key, out Cached))
            {
                // Counts reuses only; a newly created entry starts at 0.
                Cached.ActiveActive++;
                return Cached.EvalContext;
            }


            TUIFont dnf = ExcelFont.CreateFont(Font.Name, twips, fs);
            // The cache owns the new font and GetStackTrace disposes it, and later callers get
            // this same object back, so disposing it elsewhere would affect them too.
            Fonts[Key] = new Statement(dnf);

            return dnf;
        }

        #region IDisposable Members

        public void Dispose()
        {
            GetStackTrace();
            GC.SuppressFinalize(this);
        }

        #endregion
    }

}
