/*
 * Holds four StreamResponse references as an InvalidFilter3 whose equality is by value. Equals
 * compares the four fields in pairs with Object.Equals, and GetHashCode combines the same four, so
 * two instances that are equal also hash alike. ParseUGate builds a new CompoundAssign. Each
 * non-null field of the copy is passed through DoPurge with the given MouseHover, and null fields
 * stay null.
 */
using System;

namespace FlexCel.Core
{
    #region Using Directives


    #endregion

    #region CompoundAssign
    internal class CompoundAssign : InvalidFilter3
    {
        #region Variables
        internal StreamResponse CodeWScopeCode;
        internal StreamResponse ConfirmMore;
        internal StreamResponse Committed;
        internal StreamResponse ValueToString;
        #endregion

        internal CompoundAssign()
        {
            // Every instance, including the copies made in ParseUGate, starts with BindingInits
            // set to PixelateEffect.Replies, so a copy keeps that tag without setting it again.
            BindingInits = PixelateEffect.Replies;
        }

        #region Overrides

        public override bool Equals(object LineEnding)
        {
            CompoundAssign CompoundAssign = LineEnding as CompoundAssign;
            // A null argument or one of another type is never equal, because the cast with as
            // gives null in both cases.
            if (CompoundAssign == null) return false;

            if (!Object.Equals(CodeWScopeCode, CompoundAssign.CodeWScopeCode)) return false;
            if (!Object.Equals(ConfirmMore, CompoundAssign.ConfirmMore)) return false;
            if (!Object.Equals(Committed, CompoundAssign.Committed)) return false;
            if (!Object.Equals(ValueToString, CompoundAssign.ValueToString)) return false;

            return true;
        }

        public override int GetHashCode()
        {
            // Hashes the same four fields that Equals compares, in the same order, so the two
            // methods stay consistent.
            return SimpleList.GetCodeBlocks(CodeWScopeCode, ConfirmMore, Committed, ValueToString);
        }


        public override InvalidFilter3 ParseUGate(MouseHover CommandType)
        {
            // The fresh instance already has null fields, so skipping a null source field leaves
            // the copy's field null rather than calling DoPurge on it.
            CompoundAssign hr = new CompoundAssign();

            if (this.CodeWScopeCode != null) hr.CodeWScopeCode = this.CodeWScopeCode.DoPurge(CommandType);
            if (this.ConfirmMore != null) hr.ConfirmMore = this.ConfirmMore.DoPurge(CommandType);
            if (this.Committed != null) hr.Committed = this.Committed.DoPurge(CommandType);
            if (this.ValueToString != null) hr.ValueToString = this.ValueToString.DoPurge(CommandType);

            return hr;
        }
        #endregion
    }
    #endregion
}
