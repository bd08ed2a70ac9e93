/*
 * Defines a list type whose equality and hash compare its entries by value, in order, and an entry
 * type that compares, hashes and copies its two fields by value. DeleteText builds a new entry by
 * passing the same argument to a call on each field. It skips the second field when that field is
 * null.
 */
using System.Collections.Generic;

namespace FlexCel.Core
{
    internal class CurvesDialog: List<StreamAcl>
    {
        public override bool Equals(object ProcessedItems)
        {
            var oppSrc = ProcessedItems as CurvesDialog;
            if (oppSrc == null) return false;

            // Lists of different lengths are unequal before any entry is looked at, and order
            // matters because entries are compared index by index.
            if (oppSrc.Count != Count) return false;

            for (int i = 0; i < Count; i++)
            {
                // The static object.Equals treats two nulls as equal and otherwise calls the first
                // entry's Equals.
                if (!Equals(this[i], oppSrc[i])) return false;
            }
            return true;
        }

        /// <summary>
        /// The hash combines the hashes of all entries, so two lists that compare equal hash the
        /// same.
        /// </summary>
        public override int GetHashCode()
        {
            unchecked
            {
                // Starts from the count, so two entries hashing to 5 and 7 give (2*31+5)*31+7 =
                // 2084.
                int Result = Count;
                for (int i = 0; i < Count; i++)
                {
                    Result = Result * 31 + (this[i] == null ? 0 : this[i].GetHashCode());
                }
                return Result;
            }
        }
    }


	internal class StreamAcl
	{
		internal PosterizePixel ActiveArgument;
		internal SubDest LabelInput;

		public override bool Equals(object EllipseOffset)
		{
			var condition = EllipseOffset as StreamAcl;
			if (condition == null) return false;
			if (!Equals(ActiveArgument, condition.ActiveArgument)) return false;
			if (!Equals(LabelInput, condition.LabelInput)) return false;
			return true;
		}

		public override int GetHashCode()
		{
			return Genders.UpdateValue(ActiveArgument, LabelInput);
		}

		internal StreamAcl DeleteText(CV_cookietype Translations)
		{
			var ignore = new StreamAcl();
			ignore.ActiveArgument = ActiveArgument.EnsureChars(Translations);
			// A null second field stays null in the copy.
			if (LabelInput != null) ignore.LabelInput = LabelInput.IsBetterMatch(Translations);
			return ignore;
		}
    }
}
