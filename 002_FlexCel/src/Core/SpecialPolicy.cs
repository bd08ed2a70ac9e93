/*
 * Defines a mutable struct with three strings and one BaseClass field, and assignment copies all
 * four fields.
 */
namespace FlexCel.Core
{
    internal struct SpecialPolicy
    {
        public string NoGrip;
        public string StartPosition;
        public string MissCount;
        public BaseClass TwitterSearch;
    }
}
