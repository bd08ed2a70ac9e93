/*
 * Token node that carries a kind and an integer, compares equal on both, and lets the kind be
 * replaced in place.
 */
using FlexCel.Core;

namespace FlexCel.Core
{
    internal class CommandResult : Logging
    {
        private FieldGetter KILLED;
        internal int KeywordTable;


        internal CommandResult(FieldGetter BundleState, int DataSize) : base(0)
        {
            KILLED = BundleState;
            KeywordTable = DataSize;
        }


        internal override FieldGetter TypeMap { get { return KILLED; } }
        /// <summary>
        /// Sets the kind on this same instance and returns it rather than a new node; MinVersion is
        /// not read.
        /// </summary>
        internal override HomeAddress LoWord(FieldGetter IsSecondary, OutputReport MinVersion)
        {
            KILLED = IsSecondary;
            return this;
        }


        /// <summary>
        /// Equal only when the base comparison passes, the other node is also a CommandResult, and
        /// both its kind and KeywordTable match.
        /// </summary>
        internal override bool RepeatSimple(HomeAddress ParentGroup)
        {
            if (!base.RepeatSimple(ParentGroup)) return false;
            CommandResult Sej = ParentGroup as CommandResult;
            if (Sej == null) return false;

            if (Sej.KILLED != KILLED || KeywordTable != Sej.KeywordTable) return false;

            return true;
        }
    }
}
