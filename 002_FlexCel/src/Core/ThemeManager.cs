/*
 * Attribute for methods, properties and fields carrying one integer, read through StartingFrom;
 * the parameterless constructor sets it to 1.
 */
using System;

namespace FlexCel.Core
{
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field)]
    sealed class ThemeManager : Attribute
    {
        int MethodHasThis;

        public ThemeManager()
        {
            MethodHasThis = 1;
        }

        public ThemeManager(int Ignore)
        {
            MethodHasThis = Ignore;
        }

        public int StartingFrom
        {
            get { return MethodHasThis; }
        }
    }
}
