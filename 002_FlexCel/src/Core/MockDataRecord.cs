using System;

namespace FlexCel.Core
{
    #region MockDataRecord
    /// <summary>
    /// A call to the RAND function.
    /// </summary>
    internal sealed class MockDataRecord : BarEvent
    {
        /// <summary>
        /// Each token owns its own generator, created when the token is created.
        /// </summary>
        internal readonly Random CoreQueues = new Random();

        internal MockDataRecord(ExitKind CurrentBlock, FakeFile MenuBar)
            : base(0, CurrentBlock, MenuBar)
        {
        }

        internal override object CompileStub(MemberBookmark ResetPalette, Comparison BaseCodec, ActionGroups AsString, WithContainer SimpleValue, ToDoSkill Oridinal)
        {
            // Gives a value in [0,1) and is evaluated again each time.
            return CoreQueues.NextDouble();
        }
    }
    #endregion
}
