namespace FlexCel.Report
{
    /// <summary>
    /// Declares a three-value enumeration numbered 0 to 2, LockedValue first.
    /// </summary>
    internal enum TextMarkerType
	{
		LockedValue = 0,
		After = 1,
		InIterator = 2,
	}
}
