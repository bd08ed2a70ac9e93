/*
 * Tree node holding a byte array, a string, a MainClass reference and a list of child nodes;
 * WasObserved makes a deep copy of the tree.
 */
#region Usings

using System.Collections.Generic;
using FlexCel.Core;

#endregion

namespace FlexCel.Core
{
    internal class ForStatement
    {
        /// <summary>
        /// Copies the byte array and recurses into each child, so the copy shares no array or child
        /// list with the source. Level1 and LayoutText are assigned as references.
        /// </summary>
        internal ForStatement WasObserved()
        {
            ForStatement al = new ForStatement();
            if (InvertCase != null)
            {
                al.InvertCase = new byte[InvertCase.Length];
                System.Array.Copy(InvertCase, al.InvertCase, al.InvertCase.Length);
            }
            al.Level1 = Level1;
            al.LayoutText = LayoutText;
            if (InputBuilders != null)
            {
                for (int i = 0; i < InputBuilders.Count; i++)
                {
                    al.InputBuilders.Add(InputBuilders[i].WasObserved());
                }
            }

            return al;
        }

        internal List<ForStatement> InputBuilders = new List<ForStatement>();
       internal byte[] InvertCase;
        internal string Level1;
        internal MainClass LayoutText;
    }
}
