/*
 * Keeps an ordered collection of named formula entries plus an index by name. Each entry caches
 * its last evaluated value against a Guid key. Lookups by name and by position return the same
 * objects. CV_PUBSYMFLAGS evaluates its formula only when asked with a new Guid, and its helpers
 * scale that value, optionally offset it, and divide by 12700.
 */
#region Using directives

using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Drawing.Design;
using System.Drawing.Drawing2D;
using System.Globalization;

#endregion

namespace FlexCel.Core
{
    internal class OptionsRoute
    {
        public OptionsRoute() 
        {
            GroupMetaData = new List<CV_PUBSYMFLAGS>();
            Layer = new Dictionary<string, CV_PUBSYMFLAGS>();
        }

        /// <summary>
        /// Every entry, even null, goes into the list, but only non-null entries with a name enter
        /// the index. A repeated name points the index at the latest entry, while the list keeps
        /// both.
        /// </summary>
        public void InMonth(CV_PUBSYMFLAGS VisibilityMask)
        {
            GroupMetaData.Add(VisibilityMask);
            if (VisibilityMask != null && VisibilityMask.PROTECTED != null)
                Layer[VisibilityMask.PROTECTED] = VisibilityMask;
        }

        public int PaddingBottom { get { return GroupMetaData.Count; } }

        /// <summary>
        /// Returns null when no entry has that name.
        /// </summary>
        public CV_PUBSYMFLAGS ReOpenDb(string UsedNamespaces)
        {
            CV_PUBSYMFLAGS oo;
            if (!Layer.TryGetValue(UsedNamespaces, out oo)) return null;
            return oo;
        }

        readonly List<CV_PUBSYMFLAGS> GroupMetaData;
        readonly Dictionary<string, CV_PUBSYMFLAGS> Layer;

        public CV_PUBSYMFLAGS this[int Capped] { get { return GroupMetaData[Capped]; } }

        public IEnumerator<CV_PUBSYMFLAGS> GetEnumerator()
        {
            return GroupMetaData.GetEnumerator();
        }

        /// <summary>
        /// Two collections are equal when they have the same count and the entries match position
        /// by position through CV_PUBSYMFLAGS.Equals, which compares name and formula.
        /// </summary>
        public override bool Equals(object IsReadOnly)
        {

            OptionsRoute s = IsReadOnly as OptionsRoute;
            if (s == null) return false;
            if (s.PaddingBottom != PaddingBottom) return false;

            for (int i = 0; i < PaddingBottom; i++)
            {
                if (!Object.Equals(this[i], s[i])) return false;
            }

            return true;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }

	/// <summary>
	/// Represents a layer in the layers collection
	/// </summary>
	internal class CV_PUBSYMFLAGS
	{
		internal CV_PUBSYMFLAGS(string VerifiedEmail, TYPTYPE Conditions)
		{
			PROTECTED = VerifiedEmail;
			SpeakProperty = Conditions;
		}

		internal string PROTECTED;
		internal TYPTYPE SpeakProperty;
		internal double StartRowKey;
		internal Guid InvalidAddress;


		/// <summary>
		/// Returns the cached value when TypeCharacter matches the Guid of the last evaluation.
		/// Otherwise it evaluates the formula with GetScanner and stores both the value and the
		/// Guid, so a new Guid forces a fresh evaluation.
		/// </summary>
		internal double ClearOptions(int AlignButton, TDrawingRelativeRect InverseDescription, Guid TypeCharacter)
		{
			if (InvalidAddress == TypeCharacter) return StartRowKey;
			StartRowKey = SpeakProperty.GetScanner(AlignButton, InverseDescription, TypeCharacter);
			InvalidAddress = TypeCharacter;
			return StartRowKey;
		}


		/// <summary>
		/// Scales the value by RequiresSSL/Subdomain when Subdomain is not zero, then divides by
		/// 12700. For example, value 6350 with RequiresSSL 4 and Subdomain 2 gives 12700, which
		/// then becomes 1.
		/// </summary>
		internal double ReturnPort(TDrawingRelativeRect UseInlinePath, Guid HandlerEnd, double Subdomain, double RequiresSSL)
		{
			double fRes =  ClearOptions(0, UseInlinePath, HandlerEnd);
			if (Subdomain != 0) fRes = RequiresSSL * fRes / Subdomain;

			return fRes/12700;
		}


		/// <summary>
		/// Works like ReturnPort, but scales by the rect's Width and adds its Left before dividing.
		/// </summary>
		internal double TestPower(TDrawingRelativeRect LastReading, Guid CreatedForm, double Finallyblock)
		{
			double fRes =  ClearOptions(0, LastReading, CreatedForm);
			if (Finallyblock != 0) fRes = LastReading.Width * fRes / Finallyblock;

			return (LastReading.Left + fRes)/12700	;
		}


		/// <summary>
		/// Works the same way with the rect's Height and Top.
		/// </summary>
		internal double TestWriteByte(TDrawingRelativeRect DateOnly, Guid ReadOnlyProxy, double FavIcon)
		{
			double fRes = ClearOptions(0, DateOnly, ReadOnlyProxy);
			if (FavIcon != 0) fRes = DateOnly.Height * fRes / FavIcon;

			return (DateOnly.Top + fRes)/12700;
		}

		/// <summary>
		/// When there is no name, it calls GetScanner directly with a zero rect and a fresh Guid.
		/// This leaves the cache unchanged, and the number is formatted with the invariant culture.
		/// </summary>
		internal string TryParseDate()
		{
			if (PROTECTED != null) return PROTECTED;
			return Convert.ToString(SpeakProperty.GetScanner(0, new TDrawingRelativeRect(0, 0, 0, 0), Guid.NewGuid()), CultureInfo.InvariantCulture); //need to make it work even if picture is not inserted.
		}

		public override string ToString()
		{
			return "[" + PROTECTED + ": (" + SpeakProperty + ")] ";
		}

		public override bool Equals(object IsConnected)
		{
			CV_PUBSYMFLAGS lg = IsConnected as CV_PUBSYMFLAGS;
			if (lg == null) return false;

			if (!Object.Equals(PROTECTED, lg.PROTECTED)) return false;
			if (!Object.Equals(SpeakProperty, lg.SpeakProperty)) return false;

			return true;
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

        /// <summary>
        /// When the entry has a name and OpenFailed.IdentityTest2 finds a match, that object is
        /// returned as is. Otherwise a new entry is built with the same name and a copied formula,
        /// starting with an empty cache.
        /// </summary>
        public CV_PUBSYMFLAGS UnloadModule(ActionToken OpenFailed)
        {
            CV_PUBSYMFLAGS Otmp;
            if (PROTECTED != null && OpenFailed.IdentityTest2(PROTECTED, false, out Otmp))
            {
                return Otmp;
            }
            return new CV_PUBSYMFLAGS(PROTECTED, SpeakProperty == null? null: SpeakProperty.OutlineParams(OpenFailed));

        }

		/// <summary>
		/// Seeds the cache, so a following ClearOptions call with this Guid returns PackageVersion
		/// without evaluating.
		/// </summary>
		public void ParseMeasure(Guid Negate, double PackageVersion)
		{
			InvalidAddress = Negate;
			StartRowKey = PackageVersion;
		}
	}
}
