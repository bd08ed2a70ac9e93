/*
 * Holds groups of FileInput references and rebuilds them through a ComLogManager. IntegralSet and
 * the TheLoadMethod struct compare their FileInput fields with null-tolerant object.Equals. They
 * rebuild themselves by passing each non-null field to ReadVersion with the same ComLogManager, so
 * null fields stay null. Interceptor and TableQuery only set a GeoClass value and hand copying to
 * AddConsumer. MockDbCommand keeps FileInputs in insertion order and also indexes them by
 * VersionString for lookup.
 */
using System;
using System.Collections.Generic;

namespace FlexCel.Core
{
    /// <summary>
    /// Four optional FileInput slots; the constructor fixes UnaryMinus to GeoClass.CurrentKey, and
    /// Equals compares only the four slots.
    /// </summary>
    internal class IntegralSet : SuggestedState
    {
        #region Properties
        internal FileInput RightWidth;
        internal FileInput ChunkSize;
        internal FileInput GuidNull;
        internal FileInput Nothing;

        #endregion
        
        #region Ctor
        internal IntegralSet()
            : base()
        {
            UnaryMinus = GeoClass.CurrentKey;
        }

        #endregion

        #region " SuggestedState Members "

        public override bool Equals(Object obj)
        {
            IntegralSet o = obj as IntegralSet;
            if (o == null) return false;
            
            // object.Equals treats two null slots as equal and a null against a non-null as
            // unequal, so an unset slot matches only an unset slot.
            if (!object.Equals(RightWidth, o.RightWidth)) return false;
            if (!object.Equals(ChunkSize, o.ChunkSize)) return false;
            if (!object.Equals(GuidNull, o.GuidNull)) return false;
            if (!object.Equals(Nothing, o.Nothing)) return false;
            

            return true;
        }

        public override int GetHashCode()
        {
            // Passes exactly the four slots Equals compares, in the same order.
            return AudienceScope.NDCTest1(RightWidth, ChunkSize, GuidNull, Nothing);
        }

        public override SuggestedState Compensate(ComLogManager Products)
        {
            IntegralSet Result = new IntegralSet();

            // The copy starts with every slot null, and each slot is filled from ReadVersion only
            // when it is set here, so ReadVersion is never called on a null slot.
            if (RightWidth != null) Result.RightWidth = RightWidth.ReadVersion(Products);
            if (ChunkSize != null) Result.ChunkSize = ChunkSize.ReadVersion(Products);
            if (GuidNull != null) Result.GuidNull = GuidNull.ReadVersion(Products);
            if (Nothing != null) Result.Nothing = Nothing.ReadVersion(Products);

            return Result;
        }

        #endregion
    }

    internal class Interceptor : Assign
    {
        #region Ctor

        internal Interceptor(TheLoadMethod[] ModeKind)
            : base(ModeKind)
        {
            UnaryMinus = GeoClass.Provable;
        }

        #endregion

        #region " SuggestedState Members "
        public override SuggestedState Compensate(ComLogManager IsUndecided) 
        {
            // A fresh Interceptor built with a null array goes to the base AddConsumer together
            // with the ComLogManager, and whatever AddConsumer returns is the result.
            return AddConsumer(new Interceptor(null), IsUndecided);
        }

        #endregion
    }

    internal class TableQuery : Assign
    {
        #region Ctor

        internal TableQuery(TheLoadMethod[] IsUnhandled)
            : base(IsUnhandled)
        {
            UnaryMinus = GeoClass.IntProperty2;
        }

        #endregion

        #region " SuggestedState Members "
        public override SuggestedState Compensate(ComLogManager ExitKindToken)
        {
            // Same pattern as Interceptor: a new TableQuery with a null array is handed to
            // AddConsumer.
            return AddConsumer(new TableQuery(null), ExitKindToken);
        }
       #endregion

    }

    /// <summary>
    /// Pairs two FileInputs with value equality: == compares both fields with object.Equals, so two
    /// default instances (both fields null) are equal.
    /// </summary>
    internal struct TheLoadMethod
    {
        #region Properties
        internal FileInput DirectCall;
        internal FileInput UsernameKey;
        #endregion

        #region Ctor
        internal TheLoadMethod(FileInput PackageId, FileInput AnimalProperty)
        {
            DirectCall = PackageId;
            UsernameKey = AnimalProperty;
        }

        #endregion

        #region IHasSuggested Members

        internal TheLoadMethod ToColorBgra(ComLogManager BaseMarkTask)
        {
            // Starts from the default with both fields null and converts only the non-null fields,
            // so a null field carries over as null.
            TheLoadMethod r = new TheLoadMethod();
            if(DirectCall != null)r.DirectCall = DirectCall.ReadVersion(BaseMarkTask);
            if(UsernameKey != null)r.UsernameKey = UsernameKey.ReadVersion(BaseMarkTask);
            return r;
        }

        #endregion
        
        #region " Equals & HashCode"
        public override bool Equals(Object JobKey)
        {
            if (!(JobKey is TheLoadMethod)) return false;
            // After the type check Equals defers to ==, so boxed comparisons made by object.Equals
            // on fields of this type follow the same two-field rule.
            return (TheLoadMethod)JobKey == this;
        }

        public static bool operator ==(TheLoadMethod IsDisposed, TheLoadMethod PagePos)
        {
                return object.Equals(IsDisposed.DirectCall, PagePos.DirectCall) && object.Equals(IsDisposed.UsernameKey, PagePos.UsernameKey);
        }

        public static bool operator !=(TheLoadMethod IsDisposed, TheLoadMethod PagePos)
        {
            return !(IsDisposed == PagePos);
        }

        public override int GetHashCode()
        {
            return AudienceScope.NDCTest1(DirectCall, UsernameKey);
        }

        #endregion
    }

    internal class MockDbCommand
    {
        /// <summary>
        /// Items in insertion order, including null entries and duplicates; this list alone drives
        /// the count, indexing, enumeration and Equals.
        /// </summary>
        private readonly List<FileInput> BaseMockUri;
        /// <summary>
        /// Lookup by VersionString; when two items share a VersionString the later one replaces the
        /// earlier here, while both stay in the list.
        /// </summary>
        private readonly Dictionary<string, FileInput> VirtualAddress;

        public MockDbCommand()
        {
            this.BaseMockUri = new List<FileInput>();
            VirtualAddress = new Dictionary<string, FileInput>();
        }


        public void ArrayBoolean(FileInput IsConnecting)
        {
            BaseMockUri.Add(IsConnecting);
            // Null items and items without a VersionString go into the list only, so AddValue can
            // never find them.
            if (IsConnecting != null && IsConnecting.VersionString != null)
            {
                VirtualAddress[IsConnecting.VersionString] = IsConnecting;
            }
        }

        public int SenderName { get { return BaseMockUri.Count; } }

        public FileInput AddValue(string EventNumber)
        {
            FileInput Result;
            // A missing key yields null instead of throwing; a null key makes the Dictionary throw
            // ArgumentNullException.
            if (!VirtualAddress.TryGetValue(EventNumber, out Result)) return null;

            return Result;
        }

        public FileInput this[int Cancelled]
        {
            get
            {
                // Throws ArgumentOutOfRangeException for an index outside 0 to SenderName - 1.
                return BaseMockUri[Cancelled];
            }
        }

        public IEnumerator<FileInput> GetEnumerator()
        {
            return BaseMockUri.GetEnumerator();
        }
        #region " Equals & HashCode"
        public override bool Equals(Object TagCacheData)
        {
            MockDbCommand comparee = TagCacheData as MockDbCommand;
            if (comparee == null) return false;

            // Equal only when both hold equal items in the same order; the lookup dictionary is
            // not compared.
            if (comparee.SenderName != SenderName) return false;

            for (int i = 0; i < SenderName; i++)
            {
                if (!object.Equals(this[i], comparee[i])) return false;
            }

            return true;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        #endregion
    }
}
