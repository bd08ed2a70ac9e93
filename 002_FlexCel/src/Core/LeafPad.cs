/*
 * Holds the settings of a combo box or list box behind plain properties. SetClassLayout returns an
 * independent copy, so changing the copy's selection array does not change the original's.
 */
using System;

namespace FlexCel.Core
{
	internal partial class LeafPad
	{
		/// <summary>
		/// The 8 is the default line count, which the parameterless constructor keeps.
		/// </summary>
		private int FdPrivateScope = 8;
		private string NameColumn;
		private int VariableA;
		internal bool[] PointerType;
		private TListBoxSelectionType MultiThread;


		public LeafPad() { }

		public LeafPad(int andExpression, string abnormalChild, int affectedRows, bool[] unloadInstruction, TListBoxSelectionType representationMismatch)
		{
			this.FdPrivateScope = andExpression;
			this.NameColumn = abnormalChild;
			this.VariableA = affectedRows;
			// The array reference is stored as given, so the caller and this object share it.
			this.PointerType = unloadInstruction;
			this.MultiThread = representationMismatch;
		}


		#region " Backing Values "

		public int AndExpression
		{
			get { return FdPrivateScope; }
			set { FdPrivateScope = value; }
		}

		internal string AbnormalChild
		{
			get { return NameColumn; }
			set { NameColumn = value; }
		}
		internal int AffectedRows
		{
			get { return VariableA; }
			set { VariableA = value; }
		}
		internal bool[] UnloadInstruction
		{
			get { return PointerType; }
			set { PointerType = value; }
		}
		internal TListBoxSelectionType RepresentationMismatch
		{
			get { return MultiThread; }
			set { MultiThread = value; }
		}

		#endregion

		/// <summary>
		/// Strings are immutable and the other values are value types, so only the selection array
		/// needs a new buffer; a null array stays null.
		/// </summary>
		internal LeafPad SetClassLayout()
		{

			bool[] colNames = null;
			if (PointerType != null) { colNames = new bool[PointerType.Length]; Array.Copy(PointerType, colNames, colNames.Length); }
			return new LeafPad(this.FdPrivateScope, this.NameColumn, this.VariableA, colNames, this.MultiThread);
		}

	}
}
