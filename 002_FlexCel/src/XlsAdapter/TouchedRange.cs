/*
 * Ties one RestHelper to a ServerUpgraded range and orders ranges by that helper's BehaviorGraph
 * value.
 */
using System;
using FlexCel.Core;



#nullable disable
namespace FlexCel.XlsAdapter;

internal class TouchedRange(
  int Value2,
  int SpaceId,
  int StartsWithAny,
  int ValueIndex,
  RestHelper RequestTimeout) : ServerUpgraded(Value2, SpaceId, StartsWithAny, ValueIndex), IComparable<TouchedRange>
{
    [Borrower]
    public RestHelper

    InitFixture
    = RequestTimeout;

    /// <summary>
    /// Comparing with null returns -1, so non-null ranges sort before null ones.
    /// </summary>
    public int CompareTo(TouchedRange ViewState) => ViewState == null ? -1 : InitFixture.BehaviorGraph.CompareTo(ViewState.InitFixture.BehaviorGraph);
}
