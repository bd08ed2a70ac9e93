/*
 * Two small value types made of boolean flags, compared member by member. == compares every field
 * and != negates it. Equals accepts only a boxed value of the same struct. GetHashCode passes the
 * same fields, in declaration order, to QSimCNOT.GetMappers, so equal values hash alike.
 */
using FlexCel.Core;

#pragma warning disable 1591 //"Missing XML comment"

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// Two values are equal only when Granted and GenericAll both match. The default value has both
	/// set to false.
	/// </summary>
	internal struct LocatedToken
	{
		internal bool Granted;
		internal bool GenericAll;

		#region Public Methods
		public static bool operator ==(LocatedToken MaxServerCount, LocatedToken Altitude)
		{
			return
				MaxServerCount.Granted == Altitude.Granted
				&& MaxServerCount.GenericAll == Altitude.GenericAll;

		}

		public static bool operator !=(LocatedToken MaxServerCount, LocatedToken Altitude)
		{
			return !(MaxServerCount == Altitude);
		}

		public override bool Equals(object UploadScript)
		{
			// Any other type, null included, gives false instead of reaching the unboxing cast.
			if (!(UploadScript is LocatedToken)) return false;

			return (LocatedToken)UploadScript == this;
		}

		public override int GetHashCode()
		{
			// The booleans are boxed into a new object array for hashing, so each call allocates.
			return FlexCel.Core.QSimCNOT.GetMappers(new object[]{Granted, GenericAll});
		}
		#endregion

	}

    /// <summary>
    /// Nine independent flags. Two values are equal only when all nine match, so any new field has
    /// to be added to ==, Equals and GetHashCode together.
    /// </summary>
    internal struct BsonTimestamp
    {
        internal bool Triggers;
        internal bool Invoking;
        internal bool CharsLine;
        internal bool LogFinal;
        internal bool CleanList;
        internal bool WordCollection;
        internal bool TokenParameter;
        internal bool Categories;
        internal bool NElectrons;

        #region Public Methods
        public static bool operator ==(BsonTimestamp TypeParsers, BsonTimestamp ProfileName)
        {
            return
                TypeParsers.Triggers == ProfileName.Triggers
                && TypeParsers.Invoking == ProfileName.Invoking
                && TypeParsers.CharsLine == ProfileName.CharsLine
                && TypeParsers.LogFinal == ProfileName.LogFinal
                && TypeParsers.CleanList == ProfileName.CleanList
                && TypeParsers.WordCollection == ProfileName.WordCollection
                && TypeParsers.TokenParameter == ProfileName.TokenParameter
                && TypeParsers.Categories == ProfileName.Categories
                && TypeParsers.NElectrons == ProfileName.NElectrons;

        }

        public static bool operator !=(BsonTimestamp TypeParsers, BsonTimestamp ProfileName)
        {
            return !(TypeParsers == ProfileName);
        }

        public override bool Equals(object ImagePathName)
        {
            // A null or differently typed argument returns false before the unboxing cast runs.
            if (!(ImagePathName is BsonTimestamp)) return false;

            return (BsonTimestamp)ImagePathName == this;
        }

        public override int GetHashCode()
        {
            // Lists the same fields in the same order as ==, so values that compare equal produce
            // the same hash.
            return FlexCel.Core.QSimCNOT.GetMappers(new object[] { Triggers, Invoking, CharsLine, LogFinal, CleanList, WordCollection, TokenParameter, Categories, NElectrons });
        }
        #endregion

    }
}
#pragma warning restore 1591
