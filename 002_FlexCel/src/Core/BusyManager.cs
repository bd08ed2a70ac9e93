namespace FlexCel.Core
{
  /// <summary>
  /// Returns the value when it is text, otherwise empty text; errors are passed on.
  /// </summary>
  internal sealed class BusyManager : PricedOrder
  {
    internal BusyManager(MyController HostScreen, TwoEndpoint MapPathsToWeb)
      : base(1, HostScreen, MapPathsToWeb)
    {
    }

    internal override object FindFieldProps(
      BlueFunction CurrentVersion,
      Operator Constraints,
      HeadResponse TimeFormatDay,
      SpecialsBag DifferentProp,
      GreenFoo IdeTokenCache)
    {
      object o = CurrentVersion.ReadFromStream(Constraints, DifferentProp, IdeTokenCache);
      if (o is TFlxFormulaErrorValue)
        return o;
      return ResourceLoader.Inequality(o, Constraints.DirectCall) is string str ? (object) str : (object) string.Empty;
    }
  }
}
