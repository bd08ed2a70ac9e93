/*
 * Provides keys that let a clip path be defined once and referenced by id. WithStatement holds a
 * FakeScheduler value, a clipping style and a set of polygons. Equality and hashing use only the
 * FakeScheduler value and the polygons, so two keys that differ only in style count as equal.
 * LateBoundCtor maps each distinct key to a 1-based id such as clip01, and keeps the keys in
 * insertion order behind a 0-based indexer.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;


namespace FlexCel.Render
{
    //structure used to avoid repeating the same matrices or paths.
    internal struct WithStatement
    {
        public FakeScheduler Available;
        public TClippingStyle IsSingleton;
        public TPointF[][] Unwrap;

        public WithStatement(FakeScheduler IsDouble, TClippingStyle ValueIUser, TPointF[][] IgnoreAreaUrl)
        {
            Available = IsDouble;
            IsSingleton = ValueIUser;
            Unwrap = IgnoreAreaUrl;
        }

        /// <summary>
        /// Wraps a single polygon as a one-element set, so the result equals a key built in jagged
        /// form from that same array.
        /// </summary>
        public WithStatement(FakeScheduler SizeLimit, TClippingStyle VirtualMember, TPointF[] CreatedType)
            : this(SizeLimit, VirtualMember, new TPointF[][] { CreatedType })
        {
        }

        #region Equality Members

        /// <summary>
        /// Compares the FakeScheduler values, then the polygon count, then each polygon pair in
        /// order; Unwrap must be non-null on both sides.
        /// </summary>
        public static bool operator ==(WithStatement IsSslRequired, WithStatement AnIEnumerable)
        {

            if (IsSslRequired.Available != AnIEnumerable.Available)
            {
                return false;
            }
            if (IsSslRequired.Unwrap.Length != AnIEnumerable.Unwrap.Length)
            {
                return false;
            }
            for (int i = 0; i < IsSslRequired.Unwrap.Length; i++)
            {
                if (IsSslRequired.Unwrap[i] != AnIEnumerable.Unwrap[i])
                {
                    return false;
                }
            }

            return true;

        }


        public static bool operator !=(WithStatement IsSslRequired, WithStatement AnIEnumerable)
        {
            return !(IsSslRequired == AnIEnumerable);
        }

        public override bool Equals(object RangeStop)
        {
            if (!(RangeStop is WithStatement))
                return false;

            return ((WithStatement)RangeStop) == this;
        }

        public override int GetHashCode()
        {
            return RgbFixture.Uncache(new int[] { RgbFixture.ParseNumberNaN(Unwrap), (int)Available });
        }
        #endregion
    }

    //class used to avoid repeating the same clipping paths.
    internal class LateBoundCtor
    {
        private string IdPrefix = null;

        #region Ctor
        internal LateBoundCtor(string ValueDouble)
        {
            if (ValueDouble == null)
            {
                IdPrefix = "";
                return;
            }

            IdPrefix = ValueDouble;
        }

        private readonly Dictionary<WithStatement, int> ClipIds = new Dictionary<WithStatement, int>();
        private readonly List<WithStatement> Clips = new List<WithStatement>();
        #endregion
        #region Public
        /// <summary>
        /// Returns the existing id for an equal key; otherwise appends the key and numbers it with
        /// the new count, so the first clip is clip01.
        /// </summary>
        internal string OnInlineInt64(WithStatement RequestCount)
        {
            int i;
            if (ClipIds.TryGetValue(RequestCount, out i))
            {
                return DoSquare(i);
            }

            Clips.Add(RequestCount);
            ClipIds[RequestCount] = Clips.Count;
            return DoSquare(Clips.Count);
        }

        /// <summary>
        /// Format "00" pads to at least two digits after the prefix: 100 gives clip100.
        /// </summary>
        public string DoSquare(int DateTimeN)
        {
            return IdPrefix + "clip" + DateTimeN.ToString("00");
        }

        public int Value5
        {
            get { return Clips.Count; }
        }

        /// <summary>
        /// Zero-based, unlike the ids: clip01 is at index 0.
        /// </summary>
        public WithStatement this[int PortType]
        {
            get { return Clips[PortType]; }
        }
        #endregion
    }

}
