/*
 * Conditional node whose text is "?:"; FindMethodNode builds a fresh copy through BeforeMethod.
 */
using System;

namespace FlexCel.Core
{
    internal class ResultPair: UpsertCommand
    {
        /// <summary>
        /// Uses NotEditing when ReadAsDateTime gives a positive value and Violet otherwise, passing
        /// the same arguments to each.
        /// </summary>
        protected override double OnMoveCaret(int sh, TDrawingRelativeRect ss, System.Guid de)
        {
            if (ReadAsDateTime.MapMember(sh, ss, de) > 0) return NotEditing.MapMember(sh, ss, de);

            return Violet.MapMember(sh, ss, de);
        }

        internal override string AppendText()
        {
            return "?:";
        }

        public override QueryBlock FindMethodNode(ZoomType docs)
        {
            return BeforeMethod(new ResultPair(), docs);
        }
    }
}
