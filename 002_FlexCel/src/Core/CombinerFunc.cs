/*
 * A token that carries a name, FieldNotMapped, and resolves it through AddEndpoint on the
 * evaluation state's VersionField both when evaluating and when reading a resolution. At compile
 * time IsCorlib decides whether the reference stays a reference or is replaced with a FileSearch
 * holding the value found.
 */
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

        internal TParsedToken IsCorlib(HashSet<string> Component1, TypePattern Coordinates)
        {
            // Names that match a collected argument name (compared ignoring case through the set's
            // comparer), or that are empty, stay references and are copied unchanged.
            if (Component1.Contains(FieldNotMapped) || string.IsNullOrEmpty(FieldNotMapped)) return this.TestNoLock();
            object o;
            // Only a successful lookup swaps the token for a FileSearch carrying the name and the
            // found value.
            if (Coordinates.AddEndpoint(FieldNotMapped, out o)) return new FileSearch(FieldNotMapped, o);
            return this.TestNoLock();
        }

        internal override object Evaluate(TParsedTokenList ExecuteId, TFormulaCellContext PhysicalPath, TRangeAggregator UrlPathSegment, TEvalState Updates, TEvaluationId LastPoint)
        {
            object o;
            // The success result of AddEndpoint is not checked here; whatever ends up in o is
            // passed to TestUtf8.
            Updates.VersionField.AddEndpoint(FieldNotMapped, out o);
            return TestUtf8(PhysicalPath, UrlPathSegment, Updates, LastPoint, o);
        }

        internal override object ReadResolution(TParsedTokenList ChunkNumber, TFormulaCellContext ContainerType, TEvalState Viewport, TEvaluationId MapFunction)
        {
            object o;
            Viewport.VersionField.AddEndpoint(FieldNotMapped, out o);
            return OnDispose(ContainerType, o);
        }

        internal override TParsedTokenKind CommandNames
        { get { return TParsedTokenKind.Definition; } }

        internal override TParsedTokenKind Memento
        { get { return TParsedTokenKind.Definition; } }

        /// <summary>
        /// Copies are new CombinerFunc instances with the same name; both kind properties above
        /// report Definition.
        /// </summary>
        internal override TParsedToken TestNoLock()
        { return new CombinerFunc(FieldNotMapped); }
    }
}
