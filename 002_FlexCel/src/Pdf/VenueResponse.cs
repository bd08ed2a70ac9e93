/*
 * Decides whether a value should be stepped over during matching, by translating it through
 * AfterMapCount and testing the matching bit of a flags word.
 */
namespace FlexCel.Pdf
{
    internal class VenueResponse
    {
        public UniqueInput AfterMapCount;

        /// <summary>
        /// Returns false when no mapper is set. A Lightness result tests mask 2 of OnFailure,
        /// RealmHost tests mask 4 and TotalRecived tests mask 8; every other result keeps the
        /// value.
        /// </summary>
        public bool VisitRule(ushort JobName, ushort OnFailure)
        {
            if (AfterMapCount == null) return false;

            switch ((OutputCache)AfterMapCount.IListIndexOf(JobName))
            {
                case OutputCache.BondLengths:
                    return false;

                case OutputCache.Lightness:
                    return (OnFailure &  2) != 0;

                case OutputCache.RealmHost:
                    return (OnFailure &  4) != 0;

                case OutputCache.TotalRecived:
                    return (OnFailure &  8) != 0;

                case OutputCache.Synchronous:
                    return false;

                default:
                    return false;
            }
        }

        /// <summary>
        /// True only when a mapper is set and it maps Threshold to 3.
        /// </summary>
        internal bool DryRunTypeMap(ushort Threshold)
        {
            if (AfterMapCount == null) return false;
            return (AfterMapCount.IListIndexOf(Threshold) == 3);
        }
    }
}
