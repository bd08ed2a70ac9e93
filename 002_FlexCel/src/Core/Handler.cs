/*
 * Attribute for methods, properties and fields carrying one integer, 1 unless given, read through
 * ModeKind.
 */
using System;

namespace FlexCel.Core
{
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field)]
    sealed class Handler : Attribute
    {
        int Routes;

        public Handler()
        {
            Routes = 1;
        }

        public Handler(int DebugMode)
        {
            Routes = DebugMode;
        }

        public int ModeKind
        {
            get { return Routes; }
        }
    }
}
