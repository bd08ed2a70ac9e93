/*
 * Forwards its constructor arguments to HexFixture and computes Surrounding from GrfStateBits
 * through ChildDto.TestCredential with 4.
 */
namespace FlexCel.XlsAdapter;

internal class MvxAppStart : HexFixture
{
  internal long Surrounding
  {
    get
    {
      return FlexCel.Core.ChildDto.TestCredential(GrfStateBits, 4);
    }
  }

  internal MvxAppStart(int AppDomainID, byte[] DayEntryHTML, BindingInit TravelTime)
    : base(AppDomainID, DayEntryHTML, TravelTime)
  {
  }
}
