/*
 * Pairs an ExprClass value with a TextWriter, both given to the constructor and kept in writable
 * internal fields.
 */
using System.Diagnostics.CodeAnalysis;
using FlexCel.Core;


namespace FlexCel.Render
{
	internal class ModuleKind
	{
        internal ExprClass FallbackValue;
        internal System.IO.TextWriter PipelineCount;

        /// <summary>
        /// Stores both arguments as given, without null checks.
        /// </summary>
        internal ModuleKind(ExprClass IsForwarder, System.IO.TextWriter Protocol)
        {
            FallbackValue = IsForwarder;
            PipelineCount = Protocol;
        }
	}
}
