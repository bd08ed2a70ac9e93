/*
 * Declares value-type data holders and enums for the PDF namespace. The structs only expose fields
 * and have no logic, so any rules on their contents are kept by the code that fills them.
 */
using System;

namespace FlexCel.Pdf
{
    internal struct SaveCommand
    {
        public MySpecificDto TypeDefinition;
        public MySpecificDto OldParameter;
    }

    internal struct ScopeWrapper
    {
        public ushort MasterName;
        public SomeResource Screen;
        public SomeResource DelayExecution;
    }

    [Flags]
    internal enum SectionSym : int
    {
        FdPrivateScope = 0,
        DoMarkTask = 1,
        Converters = 2,
        /// <summary>
        /// Equals DoMarkTask | Converters (1 | 2), so HasFlag(HasAggregate) is true only when both
        /// bits are set.
        /// </summary>
        HasAggregate = 3,
    }

    internal struct SortBy
    {
        public int[][] Webhook;
        public LeafCobol0[] IsDebugEnabled;
    }

    internal struct ToDoSkill
    {
        internal int Detector;
        internal int TheTarget;
    }

    internal enum UsingNamespace : uint
    {
        IntField4 = 0u,
        PointerType = 1229472850u,
        Unreserved = 1229209940u,
        CommandText = 1347179589u,
        RefKeywordRole = 1951551059u,
        Opened = 1883789683u,
    }
}
