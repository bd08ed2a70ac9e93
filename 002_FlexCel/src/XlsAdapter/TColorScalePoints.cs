namespace FlexCel.XlsAdapter;

/// <summary>
/// The thresholds of a color scale and the color of each one: both lists have the same count.
/// </summary>
internal class TColorScalePoints
{
	/// <summary>
	/// Thresholds, lowest first.
	/// </summary>
	public TCfvoList SelectForLock;

	/// <summary>
	/// Color of each threshold.
	/// </summary>
	public FlexCel.Core.TConditionalFormatColorList FtrCtr;

	public TColorScalePoints()
	{
		SelectForLock = new TCfvoList();
		FtrCtr = new FlexCel.Core.TConditionalFormatColorList();
	}

	/// <summary>
	/// Deep copy whose threshold formulas are rebound for the workflow.
	/// </summary>
	internal TColorScalePoints TestGDC(TCopyContext workflow)
	{
		TColorScalePoints result = new TColorScalePoints();
		result.SelectForLock = SelectForLock.CallFunction(workflow);
		result.FtrCtr = FtrCtr.Clone();
		return result;
	}

	public override bool Equals(object obj)
	{
		if (obj is not TColorScalePoints that) return false;
		return that.SelectForLock.Equals(SelectForLock) && that.FtrCtr.Equals(FtrCtr);
	}

	public override int GetHashCode()
	{
		return FlexCel.Core.HashCombiner.FromStream(SelectForLock.GetHashCode(), FtrCtr.GetHashCode());
	}
}
