/*
 * Wraps a text block and a string reference. GetNonce copies both, and every other method forwards
 * to the matching TXlsxStringRef method, doing nothing when Flags is null.
 */
using System;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    internal class MethodGetter
	{
        internal TShapeTextBody Block;
        internal TXlsxStringRef Flags;

        internal MethodGetter GetNonce()
		{
			MethodGetter m = new MethodGetter();
			// Block always goes through PeekMessage, while Flags goes through RemoveItemRec only
			// when it is non-null, so a null stays null in the copy.
			m.Block = this.Block.PeekMessage();
			if (Flags != null) m.Flags = this.Flags.RemoveItemRec();
			return m;
		}

        internal void MergeInto(TXlsCellRange range, int rowCount, int colCount, TCopyContext workflow)
		{
			if (Flags != null) Flags.SetFlag(range, rowCount, colCount, workflow);
		}
		
        internal void IsKeyDown(TXlsCellRange range, int rowCount, int colCount, TCopyContext workflow)
		{
			if (Flags != null) Flags.IsModule(range, rowCount, colCount, workflow);
		}
		
        internal void BitXor(string oldName, string newName)
		{
			if (Flags != null) Flags.ToDescription(oldName, newName);
		}
		
        internal void SetAnchor(TCopyContext workflow)
		{
			if (Flags != null) Flags.IntValueBasic(workflow);
		}
		
        internal void IsCorrupt()
		{
			if (Flags != null) Flags.AsyncStepInto();
		}
		
        internal void WriteAttribute(int row, int col, TCopyContext workflow)
		{
			if (Flags != null) Flags.OnEmit(row, col, workflow);
		}
		
        /// <summary>
        /// Returns true only when Flags exists and its RecenterView returns true.
        /// </summary>
        internal bool StatusMessage7()
		{
			if(Flags != null && Flags.RecenterView())
			{return true;}
			return false;
		}
		

        #region Members used under their hash names
        // Each stands for the member named in its body.
        internal ref TShapeTextBody p97d84720a3104c498f80dac85f84fab7 => ref Block;
        internal ref TXlsxStringRef lee38a17ebde742f592749c3eb898003b => ref Flags;
        /// <summary>
        /// RichText and Header are further ref names for Block and Flags, so writes through any
        /// name reach the same fields.
        /// </summary>
        internal ref TShapeTextBody RichText => ref Block;
        internal ref TXlsxStringRef Header => ref Flags;
        #endregion
    }
}
