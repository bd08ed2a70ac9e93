/*
 * Holds small value types and helpers: a pair of unsigned numbers ordered by its second field, a
 * byte buffer decoded to text after trailing zero padding is trimmed, a resolver that joins a
 * relative target onto a base path and collapses "/../" segments, and a registry that gives each
 * key a unique id. GoogleClient joins a number with the decoded buffer text into a
 * Core.ConferenceInfo. In UnwrapCall, RequestRead and LookupSubject share one dictionary and one
 * counter, so ids handed out earlier shape later results.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Text;

namespace FlexCel.XlsAdapter
{
    internal struct Product: IComparable
    {
        internal uint RcWork;
        internal uint ValidationUrl;
        /// <summary>
        /// Ordering uses ValidationUrl only, so values that differ only in RcWork compare equal; a
        /// null argument sorts this value first.
        /// </summary>
        public int CompareTo(object obj)
        {
            if (obj == null)
            {
                return -1;
            }
            return (ValidationUrl.CompareTo(((Product)obj).ValidationUrl));
        }
    }

    internal class GoogleClient
    {
        internal uint JavaScript;
        internal HttpParameter PtClip;

        internal Core.ConferenceInfo ReadBinary(Core.InsertPosition encoding)
        {
            return new Core.ConferenceInfo(JavaScript, PtClip.OnBeginClose(encoding));
        }
    }

    internal class HttpParameter
    {
        internal byte[] DbgEnd;
        internal bool Usings;

        internal HttpParameter(byte[] data, bool isUnicode)
        {
            DbgEnd = data;
            Usings = isUnicode;
        }

        /// <summary>
        /// Unicode data is trimmed two bytes at a time, so bytes 41 00 00 00 shrink to length 2 and
        /// decode to "A"; other data drops single trailing zero bytes and passes the remaining
        /// count to the encoding.
        /// </summary>
        internal string OnBeginClose(Core.InsertPosition encoding)
        {
            if (Usings)
            {
                int MaxLength = DbgEnd.Length;
                // The MaxLength > 1 test keeps index MaxLength - 2 in range, so an odd leftover
                // byte stays in place.
                while (MaxLength > 1 && DbgEnd[MaxLength - 1] == 0 && DbgEnd[MaxLength - 2] == 0)
                {
                    MaxLength -= 2;
                }
                if (MaxLength == 0) return string.Empty;

                return Encoding.Unicode.GetString(DbgEnd, 0, MaxLength);
            }

            int Max = DbgEnd.Length;
            while (Max > 0 && DbgEnd[Max - 1] == 0)
            {
                Max--;
            }
            if (Max == 0) return string.Empty;

            return encoding.AppendToString(DbgEnd, Max);
        }

    }

    internal class DatabaseInfo 
    {
        internal Consts UsernameLabel;
        internal ActivityBase Visual;
        internal MarkerBookmark EndConstructor;

        internal void AddDetails()
        {
            UsernameLabel = null; 
            Visual = null;
            EndConstructor = null; 
        }
    }

    internal class TimeAuto
    {
        internal readonly string FMSILModule;
        internal readonly string SavedHomePath;
        internal readonly string FieldRefName;
        internal readonly string InlinePhi;

        internal TimeAuto(string first, string second, string third, string fourth)
        {
            FMSILModule = first; SavedHomePath = second; FieldRefName = third; InlinePhi = fourth;
        }
    }

    internal class TextMap
    {
        [FlexCel.Core.Borrower]
        internal CapturedKind ElementStart;

        internal TextMap(CapturedKind kind) { ElementStart = kind; }

		/// <summary>
		/// A target starting with "/" is returned unchanged. Otherwise it replaces the last segment
		/// of basePath: "/xl/charts/c.xml" with "../media/a.png" gives "/xl/charts/../media/a.png",
		/// then "/../" at 10 walks back to the '/' at 3, leaving "/xl/media/a.png".
		/// </summary>
		internal static string CallMoveNext(string basePath, string target)
		{
            if (target.StartsWith("/", StringComparison.Ordinal)) return target;
			// An empty base acts as the root, so the text before its last '/' is empty.
			if (string.IsNullOrEmpty(basePath)) basePath = "/";

			int i = basePath.LastIndexOf('/');
			string s = basePath.Substring(0, i);
			if (!target.StartsWith("/", StringComparison.Ordinal)) s += "/";
			s += target;

			while (true)
			{
				int iEnd = s.IndexOf("/../", StringComparison.Ordinal);
				if (iEnd < 0) break;

				// Scanning back from just before "/../" finds the start of the parent segment,
				// which is cut along with the "/../".
				int iStart = iEnd - 1;
				while (iStart >= 0 && s[iStart] != '/') iStart--;

				s = s.Substring(0, iStart + 1) + s.Substring(iEnd + 4);
			}

			return s;
		}
    }

    internal struct OutliningData
    {
        public string TimeSpanField;
        public string FallbackBinder;
        public byte[] Resource;

        public OutliningData(string text1, string text2, byte[] data)
        {
            TimeSpanField = text1;
            FallbackBinder = text2;
            Resource = data;
        }
    }

    internal class Inflector
    {
        public string SetupRequired;
        public bool RvaTarget;

        public Inflector(string value, bool flag)
        {
            SetupRequired = value;
            RvaTarget = flag;
        }
    }

    internal class UnwrapCall
    {
        private readonly Dictionary<string, Inflector> MsftPersonData = new Dictionary<string, Inflector>();

        private int DesaturateOp = 0;
        private const int Vertices = Int32.MaxValue;

        /// <summary>
        /// A linear scan over the values, because ids are stored as values, not keys.
        /// </summary>
        private bool IdTaken(string id)
        {
            foreach (Inflector name in MsftPersonData.Values)
            {
                if (name.SetupRequired == id) return true;
            }
            return false;
        }

        /// <summary>
        /// A known key keeps its id; flag can only turn RvaTarget on, never off. A proposed id
        /// already held by another key falls through to a generated one.
        /// </summary>
        internal string RequestRead(string prefix, string key, string proposedId, bool flag)
        {
            if (MsftPersonData.TryGetValue(key, out Inflector existing))
            {
                if (flag) existing.RvaTarget = flag;
                return existing.SetupRequired;
            }

            foreach (Inflector name in MsftPersonData.Values)
            {
                if (name.SetupRequired == proposedId)
                {
                    return LookupSubject(prefix, key, flag);
                }
            }

            MsftPersonData.Add(key, new Inflector(proposedId, flag));
            return proposedId;
        }

        /// <summary>
        /// Unknown keys report false.
        /// </summary>
        internal bool NoTasksPrompt(string key)
        {
            if (!MsftPersonData.TryGetValue(key, out Inflector existing)) return false;
            return existing.RvaTarget;
        }

        /// <summary>
        /// DesaturateOp is never reset, so numbering continues across calls: with prefix "rId" and
        /// "rId1" taken, the next try is "rId2". Running out of counter values raises an internal
        /// error.
        /// </summary>
        internal string LookupSubject(string prefix, string key, bool flag)
        {
            if (MsftPersonData.TryGetValue(key, out Inflector prod))
            {
                if (flag) prod.RvaTarget = flag;
                return prod.SetupRequired;
            }

            while (DesaturateOp < Vertices)
            {
                DesaturateOp++;
                string s = prefix + DesaturateOp.ToString(System.Globalization.CultureInfo.InvariantCulture);

                if (!IdTaken(s))
                {
                    MsftPersonData.Add(key, new Inflector(s, flag));
                    return s;
                }
            }

            Core.FlxMessages.ThrowException(Core.FlxErr.ErrInternal);
            return "";
        }



    }
}
