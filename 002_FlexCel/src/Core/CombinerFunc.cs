using System;
using System.Collections.Generic;

namespace FlexCel.Core
{
    internal sealed class CombinerFunc : FormatChunk
    {
        internal CombinerFunc(string IsSingleton)
            : base(IsSingleton)
        {
        }

        internal Matcher IsCorlib(HashSet<string> Component1, MyModel Coordinates)
        {
            // Names that are shadowed by a function parameter, or that are empty, are copied
            // unchanged and never replaced by a bound value.
            if (Component1.Contains(FieldNotMapped) || string.IsNullOrEmpty(FieldNotMapped)) return this.ValidateBytes();
            object o;
            if (Coordinates.AddEndpoint(FieldNotMapped, out o)) return new FileSearch(FieldNotMapped, o);
            return this.ValidateBytes();
        }

        internal override object TestDistinctId(ReadAllEvents ExecuteId, DateTimeUtils PhysicalPath, DataDirectory UrlPathSegment, ArgModel Updates, ComplexItem LastPoint)
        {
            object o;
            // The lookup result is not checked, so when the name is unbound, o stays null.
            Updates.Nesting.AddEndpoint(FieldNotMapped, out o);
            return TestUtf8(PhysicalPath, UrlPathSegment, Updates, LastPoint, o);
        }

        internal override object IsDelimiter(ReadAllEvents ChunkNumber, DateTimeUtils ContainerType, ArgModel Viewport, ComplexItem MapFunction)
        {
            object o;
            Viewport.Nesting.AddEndpoint(FieldNotMapped, out o);
            return OnDispose(ContainerType, o);
        }

        internal override OperationType Myself
        { get { return OperationType.Definition; } }

        internal override OperationType Memento
        { get { return OperationType.Definition; } }

        internal override Matcher ValidateBytes()
        { return new CombinerFunc(FieldNotMapped); }
    }
}
