/*
 * Wraps a FieldSig with one int property, read through DoInsert(0) and written through
 * IsUnsigned(0, value); the constructor only forwards its arguments.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    internal class GatesSample : FieldSig
    {
        internal GatesSample(int SkillIds, byte[] LastCheckpoint, PortsHelper ErrorsCount)
            :
            base(SkillIds, LastCheckpoint, ErrorsCount)
        {
        }
        internal int SuperClassMap
        {
            get{return DoInsert(0);}
            set{IsUnsigned(0, value);}
        }
    }

}
