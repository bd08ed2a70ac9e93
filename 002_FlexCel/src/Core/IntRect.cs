/*
 * Holds a list of ThreadIDHelper arrays, built from one array or from a list, and grown by
 * appending another IntRect's arrays. SkipDeclarationNode reports whether any array's first two
 * entries differ in Resouces or WholeDocument.
 */
using System;
using System.Collections.Generic;

namespace FlexCel.Core
{
    /// <summary>
    /// Used to calculate relative references.
    /// Has the information to map from one absolute pos to another
    /// </summary>
    internal class IntRect
    {
        private ThreadIDHelper[][] pos;
        internal IntRect(ThreadIDHelper[] position)
        {
            pos = new ThreadIDHelper[][] { position };
        }

        internal IntRect(List<ThreadIDHelper[]> positions)
        {
            // ToArray copies the list, so later changes to it don't reach pos; the inner arrays
            // themselves are shared.
            pos = positions.ToArray(); 
        }

        internal void TryAddRule(IntRect tr)
        {
            // Builds a new outer array holding this object's arrays followed by tr's, e.g. 1 plus
            // 2 gives 3; tr itself is left unchanged.
            ThreadIDHelper[][] p = new ThreadIDHelper[pos.Length + tr.pos.Length][];
            Array.Copy(pos, 0, p, 0, pos.Length);
            Array.Copy(tr.pos, 0, p, pos.Length, tr.pos.Length);
            pos = p;
        }

        internal int Count
        {
            get {return pos.Length;}
        }

        internal ThreadIDHelper[] this[int index]
        {
            get {return pos[index];}
        }

        internal bool SkipDeclarationNode()
        {
            // Each inner array needs at least two entries, since elements 0 and 1 are read.
            for (int i = 0; i < pos.Length; i++)
            {
                if (pos[i][0].Resouces != pos[i][1].Resouces || pos[i][0].WholeDocument != pos[i][1].WholeDocument) return true;
            }
            return false;
        }


    }
}
