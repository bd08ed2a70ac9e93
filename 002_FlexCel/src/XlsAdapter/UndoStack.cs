/*
 * Holds undo entries in AsyncWaitEvent and registers itself as the single undo stack in
 * CopyUnknownId.NumFails, a slot that TestIPv6 clears again. SortProperties and MembersBuiltin
 * keep a serial number that only grows. The remaining methods forward calls to each entry cast to
 * TDerivedClass, so an entry of another type throws InvalidCastException.
 */
using System.Diagnostics;

namespace FlexCel.XlsAdapter
{
    /// <summary>
    /// Used to implement the Undo operation. It keeps a list of objects changed or deleted.
    /// </summary>
    internal class UndoStack: MyService
    {
        /// <summary>
        /// Currently used time, to avoid undo events from the same operation being added at different times.
        /// </summary>
        internal long Selection = 0;

        internal UndoStack(Foreach Command2, BsonElement Accepts, MapExpr ClientPassword, MyService ReceivedEvents): base(Command2, Accepts, ClientPassword, ReceivedEvents)
        {
            CreateUserData();
        }
 
        /// <summary>
        /// Only one undo stack may be registered at a time: a second one is reported through
        /// SubtractTest with ErrSolverDuplicated instead of replacing the first.
        /// </summary>
        [DebuggerStepThrough]
        private void CreateUserData() 
        {
            if (CopyUnknownId.NumFails != null)
            {
                SomeClass.SubtractTest(XlsErr.ErrSolverDuplicated);
            }
            else
            {
                CopyUnknownId.NumFails = this;
            }
        }

        internal override void TestIPv6()
        {
            // Free the slot before base cleanup so that a later stack can register.
            CopyUnknownId.NumFails = null;
            base.TestIPv6();
        }

        protected override AnchorSegment QueueRebuild(int MaxDistance, int ServerInstance, MapExpr AutoIndexId, BsonElement LogWriter, StreamMetadata Component1)
        {
            // The copy registers itself like a new instance, so the same duplicate check applies
            // to it.
            UndoStack uhCopy = (UndoStack)(base.QueueRebuild(MaxDistance, ServerInstance, AutoIndexId, LogWriter, Component1));
            uhCopy.CreateUserData();
            return uhCopy;
        }

        internal override void CreateFolding(CsrfToken SessionHandle, NameContainer Levels, PushNegation Requires)
        {
            // Low four bits are set to 15 and the entry count is shifted above them; 3 entries
            // give 15 | 48 = 63.
            LastMouseXY = 15 | AsyncWaitEvent.RemovePrefix << 4;
            base.CreateFolding(SessionHandle, Levels, Requires);
        }

        /// <summary>
        /// Gets a new serial number for the next undo stack operation.
        /// </summary>
        internal long SortProperties()
        {
            // Steps by 2 and the counter never drops, so returned values increase; starting from
            // 0, the first is 2.
            Selection += 2;
            return Selection;
        }

        /// <summary>
        /// Updates the serial number if necessary.
        /// </summary>
        internal void MembersBuiltin(long Restarted)
        {
            // Raises the counter to Restarted and never lowers it, so the next SortProperties
            // returns more than Restarted.
            if (Selection < Restarted) Selection = Restarted;
        }

        internal void TestJobBuilder(ReportPrinter FriendlyDate)
        {
            // Walks from the last entry to the first, calling AddAcceptType with the index of each
            // entry whose LogMessage returns true.
            for (int VarFloat = AsyncWaitEvent.RemovePrefix - 1; VarFloat >= 0; VarFloat--)
            {
                if (((TDerivedClass)AsyncWaitEvent[VarFloat]).LogMessage(FriendlyDate))
                {
                    AsyncWaitEvent.AddAcceptType(VarFloat);
                }
            }
        }

        internal void NormalizePath()
        {
            for (int VarFloat = 0; VarFloat < AsyncWaitEvent.RemovePrefix; VarFloat++)
            {
                ((TDerivedClass)AsyncWaitEvent[VarFloat]).GetBufferSize();
            }
        }

        internal void AnimateHide(int SpaceAsPlus, int IsBsonDateTime, StreamMetadata Parameters)
        {
            for (int VarFloat = 0; VarFloat < AsyncWaitEvent.RemovePrefix; VarFloat++)
            {
                ((TDerivedClass)AsyncWaitEvent[VarFloat]).GetParent(SpaceAsPlus, IsBsonDateTime, Parameters);
            }
        }
    }
}
