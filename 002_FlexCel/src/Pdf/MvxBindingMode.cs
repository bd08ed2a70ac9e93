/*
 * Empty class that only inherits FubuRuntime and adds no members of its own.
 */
namespace FlexCel.Pdf
{
    internal class MvxBindingMode : FubuRuntime
    {
    }
}
