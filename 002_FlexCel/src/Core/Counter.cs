using FlexCel.Core;

namespace FlexCel.Core
{
    internal sealed class Counter : TableEntity
    {
        internal Counter(FieldGetter IsNull, FragmentData BirthMonth) : base(0, IsNull, BirthMonth) { }


        /// <summary>
        /// Ignores its arguments and always returns pi as a double.
        /// </summary>
        internal override object BindInvoke(AllQualifier OnDeserialized, BindResult MatchCase, LazyBsonArray EqualsKeyword, Friend ExpiresUtc, VersionInfo HasSymbols)
        {
            return 3.141592653589793;
        }
    }
}
