/*
 * Declares an abstract DomainImplA subclass whose constructor only passes both arguments to the
 * base.
 */
#pragma warning disable
namespace FlexCel.Pdf
{
	internal abstract class SspiPackage: DomainImplA
	{
        protected SspiPackage(int OnMono, TPdfToken ShadowSize): base(OnMono, ShadowSize) {}
    }
}
