/*
 * Abstract internal subclass of LoadData that only forwards both constructor arguments to its
 * base.
 */
using FlexCel.Core;

namespace FlexCel.Pdf
{
    abstract internal class OpenOutput: LoadData
    {
        protected OpenOutput(int TargetType, TPdfToken Append): base (TargetType, Append) 
        {
        }
    }
}
