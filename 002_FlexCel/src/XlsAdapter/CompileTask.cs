/*
 * Defines an internal subclass of MyTable with no members of its own; both constructors pass every
 * argument unchanged to the matching base constructor.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    internal class CompileTask: FlexCel.Core.MyTable
    {
        internal CompileTask(MyFlagsEnum myNullableInt, UrlStatus myDotLocation, CFLAGSYM_FLAGS myHasVariables, SettingsObject mySettings)
            : base(myNullableInt, myDotLocation, myHasVariables, mySettings)
        {
        }

        /// <summary>
        /// Also forwards a TDrawingPoint and two long values to the base, keeping the argument
        /// order.
        /// </summary>
        internal CompileTask(UrlStatus paddingTop, CFLAGSYM_FLAGS emailHash, SettingsObject itemChanged, TDrawingPoint runProjections, long mediaPath, long contextColumn)
            : base(paddingTop, emailHash, itemChanged, runProjections, mediaPath, contextColumn)
        {
        }
    }
}
