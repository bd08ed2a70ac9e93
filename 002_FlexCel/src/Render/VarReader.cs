/*
 * Plain value type pairing an integer StepOver with a double array Writelog; the constructor
 * stores the array reference itself.
 */
#region Using directives

using System.Diagnostics.CodeAnalysis;
using FlexCel.Core;

#endregion

namespace FlexCel.Render
{
    internal struct VarReader
    {
        public int StepOver;
        public double[] Writelog;

        public VarReader(int aStepOver, double[] aWritelog)
        {
            this.StepOver = aStepOver;
            this.Writelog = aWritelog;
        }
    }
}
