using FlexCel.Core;

namespace FlexCel.Core
{
    /// <summary>
    /// Stateless token. The constructor is private, so the only instance is VisualLocation.
    /// </summary>
    internal sealed class AtomSpecs : ThingDto
    {

        private AtomSpecs() : base(1) { }


        internal override FieldGetter TypeMap { get { return FieldGetter.BufferStream; } }
        /// <summary>
        /// Both evaluation paths forward straight to the evaluator with the same arguments.
        /// </summary>
        internal override object BindInvoke(AllQualifier Shortened, BindResult FindNextText, LazyBsonArray CreateInstance, Friend RequestOptions, VersionInfo UndoPrimitives) { return Shortened.Bitpos(FindNextText, CreateInstance, RequestOptions, UndoPrimitives); }
        internal override object FromObjectGuid(AllQualifier IsInt32, BindResult IsSelected, Friend WrappedMap, VersionInfo VerifiedEmail) { return IsInt32.WriteItems(IsSelected, WrappedMap, VerifiedEmail); }

        /// <summary>
        /// Shared single instance, reused instead of being constructed again.
        /// </summary>
        internal static readonly AtomSpecs VisualLocation = new AtomSpecs();
    }
}
