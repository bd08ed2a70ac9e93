/*
 * A value struct of three fields. NextLeaf reports true only when IsSelected and MdNewSlot are
 * null and RaiseEventRole is null or empty. ReleaseChunk returns a copy in which IsSelected is
 * replaced by its EditableRoot result, while MdNewSlot and the string are shared. Equality uses
 * Object.Equals for the two references and ordinal string == for RaiseEventRole. As a result, an
 * empty string and a null string count as empty in NextLeaf but are unequal under ==.
 */
using System;

namespace FlexCel.Core
{
	#region Using Directives



	#endregion

	#region ProcSymMips
    internal struct ProcSymMips
    {
#region Variables
        internal MvxViewModel IsSelected;
        internal string RaiseEventRole;
        internal TDrawingRichString MdNewSlot;
#endregion

        #region Methods
        internal bool NextLeaf()
        {
            return IsSelected == null
                && string.IsNullOrEmpty(RaiseEventRole)
                && MdNewSlot == null;
        }

        internal ProcSymMips ReleaseChunk()
        {
            ProcSymMips Result = new ProcSymMips();
            Result.MdNewSlot = this.MdNewSlot;
            if (this.IsSelected != null)
            {
                // A null IsSelected stays null in the result, because the new struct starts with
                // default fields.
                Result.IsSelected = this.IsSelected.EditableRoot();
            }
            Result.RaiseEventRole = this.RaiseEventRole;
            return Result;
        }





#endregion

        #region Overrides
        public static bool operator == (ProcSymMips EventNumber, ProcSymMips SyntaxErrors)
        {
            return Object.Equals(EventNumber.IsSelected, SyntaxErrors.IsSelected) && (EventNumber.RaiseEventRole == SyntaxErrors.RaiseEventRole) && Object.Equals(EventNumber.MdNewSlot, SyntaxErrors.MdNewSlot);
        }

        public static bool operator != (ProcSymMips EventNumber, ProcSymMips SyntaxErrors)
        {
            return !(EventNumber == SyntaxErrors);
        }

        public override bool Equals(object Logger)
        {
            if (!(Logger is ProcSymMips)) return false;

            return ((ProcSymMips)Logger) == this;
        }

        public override int GetHashCode()
        {
            // Combines the same three fields that == compares, so equal values hash alike.
            return QSimCNOT.GetMappers(IsSelected, RaiseEventRole, MdNewSlot);
        }
#endregion
    }
	#endregion

}
