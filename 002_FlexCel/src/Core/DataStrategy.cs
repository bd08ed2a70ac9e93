/*
 * Holds five scalar settings and a list of BlobType items. Equals compares the scalars and then
 * the list item by item in order. ToLocalTime makes a copy whose items come from each item's
 * EmptyBlob with the given MatchName.
 */
namespace FlexCel.Core
{
	#region usings

	using System;
    using System.Collections.Generic;

	#endregion

    internal class DataStrategy
    {

        internal bool Reason;
        internal ScopeProps Packages;
        internal bool VaryByType;
        internal int Created;
        internal int Event7prepare;

        internal List<BlobType> ClrTypes;

        public DataStrategy()
        {
            // The list is created here, so a new instance never has a null list; Equals relies on
            // this and does not check for null.
            ClrTypes = new List<BlobType>();
        }


        public override bool Equals(object CanceledText)
        {
            DataStrategy c = CanceledText as DataStrategy;
            if (c == null) return false;
            if (Reason != c.Reason || Packages != c.Packages || VaryByType != c.VaryByType || Created != c.Created || Event7prepare != c.Event7prepare) return false;
            // Comparing counts first keeps the loop from indexing past the end of c's list.
            if (ClrTypes.Count != c.ClrTypes.Count) return false;
            for (int a = 0; a < ClrTypes.Count; a++)
            {
                if (!object.Equals(ClrTypes[a], c.ClrTypes[a])) return false;
            }
            return true;
        }

        public override int GetHashCode()
        {
            // Hashes the list by its element count only, so lists that are equal element by element
            // hash the same.
            return WorkAddress.MakeRed(new object[] { Reason, Packages, VaryByType, Created, Event7prepare, ClrTypes.Count });
        }

        public DataStrategy ToLocalTime(MatchName Precedence)
        {
            DataStrategy Result = new DataStrategy();
            Result.Reason = Reason;
            Result.Packages = Packages;
            Result.VaryByType = VaryByType;
            Result.Created = Created;
            Result.Event7prepare = Event7prepare;

            // The field is internal and can be replaced, so a null list is tolerated here and
            // leaves the copy with an empty list. A null item inside the list would still throw.
            if (ClrTypes != null)
            {
                foreach (BlobType item in ClrTypes)
                {
                    Result.ClrTypes.Add(item.EmptyBlob(Precedence));
                }
            }

            return Result;
        }
    }
}
