/*
 * Only forwards both constructor arguments to ConversionAux and adds nothing else.
 */
using System.Security;
using System.Security.Permissions;

namespace FlexCel.Core
{
    internal class ConventionPack: ConversionAux
    {
        internal ConventionPack (MouseLLHook ASumFunc, int ReferenceToUse): base(ASumFunc, ReferenceToUse){}
    }
}
