/*
 * Defines an abstract matcher with two match tests and a lookup through ValueResolver, with one
 * subclass keyed by two integers and one keyed by three strings. It also defines HttpEncoder,
 * which inspects a string for leading control-character markers. Each subclass answers only the
 * match test for its own key kind and returns false from the other. CheckNext passes the stored
 * key to the matching ValueResolver method.
 */
using System;

namespace FlexCel.XlsAdapter
{
	abstract internal class SpriteManager
	{		
		#region Abstract Methods
		internal abstract bool FindAndRemove(int LineId, int ReleaseDate);
        internal abstract bool IsAccessible(string StartTags, string Validators, string StartColumn);

		internal abstract int CheckNext(int LogWriter, ValueResolver KnownTypeCode);
		
		#endregion
    }

    internal class IsTypeFunction : SpriteManager
    {
        /// <summary>
        /// Internal and SignInButton form the key; FindAndRemove matches both exactly.
        /// </summary>
        internal int Internal;
        internal int SignInButton;

        internal IsTypeFunction(int DataType, int InfoLink)
            : base()
        {
            Internal = DataType;
            SignInButton = InfoLink;
        }

        #region Overrides
        internal override bool FindAndRemove(int ContainerName, int MyCollection)
        {
            return Internal == ContainerName && SignInButton == MyCollection;
        }

        internal override bool IsAccessible(string CheckpointData, string IsZeroInteger, string DeclaredKeys) { return false; }

        internal override int CheckNext(int CurrentSchemas, ValueResolver CommandTimeout)
        {
            // The first argument is passed through along with the stored pair.
            return CommandTimeout.SiteName(CurrentSchemas, Internal, SignInButton);
        }

        #endregion

    }

    internal class ActivityDay : SpriteManager
    {
        internal string VALUETYPE;
        internal string LatestElement;
        internal string CallFilters;

        internal ActivityDay(string Drawable, string OptionIndex, string JustAInt32)
            : base()
        {
            VALUETYPE = Drawable;
            LatestElement = OptionIndex;
            CallFilters = JustAInt32;
        }

        #region Overrides
        internal override bool FindAndRemove(int NameCache, int MD5Checksum)
        {
            return false;
        }

        internal override bool IsAccessible(string XrdsAutoAnswer, string CatchType, string LOGOUT)
        {
            // All three parts must match with an ordinal, case-insensitive comparison; a null part
            // equals only null.
            return string.Equals(VALUETYPE, XrdsAutoAnswer, StringComparison.OrdinalIgnoreCase) && string.Equals(LatestElement, CatchType, StringComparison.OrdinalIgnoreCase) && string.Equals(CallFilters, LOGOUT, StringComparison.OrdinalIgnoreCase);
        }

        internal override int CheckNext(int BuildingEngine, ValueResolver SingleEntry)
        {
            // The integer argument is not used; only the three stored strings are passed on.
            return SingleEntry.DrawTriangles(VALUETYPE, LatestElement, CallFilters);
        }

        #endregion


    }

    /// <summary>
    /// Wraps a string whose first character may be a control code below '\n'.
    /// </summary>
    internal class HttpEncoder
    {

        private readonly string Millisecond;

        internal HttpEncoder(string NamedProperty)
        {
            Millisecond = NamedProperty;
        }

        internal bool GetIdentifier()
        {
            // True only for a one-character string whose character has code 0 or 2.
            if (Millisecond == null || Millisecond.Length != 1) return false;
            return Millisecond[0] == (char)2 || Millisecond[0] == (char)0;

        }

        internal bool NewTriggerId()
        {
            if (Millisecond == null || Millisecond.Length < 2) return false;
            return Millisecond[0] == (char)1 && Millisecond[1] == ':';
        }
        internal string PermaRef()
        {
            if (String.IsNullOrEmpty(Millisecond)) return "";
            // A first character below '\n' is treated as a marker and removed; e.g. character code
            // 3 followed by Book1.xlsx gives Book1.xlsx.
            if (Millisecond[0] < '\n')
                return Millisecond.Substring(1); 

            return Millisecond;
        }

        internal string TryHandleCopy()
        {
            // Strings of length 0 or 1 give an empty result. Otherwise the marker is removed and
            // GetFileNameWithoutExtension applied, so the example above gives Book1.
            if (Millisecond == null || Millisecond.Length <= 1) return "";
            return System.IO.Path.GetFileNameWithoutExtension(PermaRef());
        }
    }
}
