namespace FlexCel.Core
{
	/// <summary>
	/// Chart options that can stack their series.
	/// </summary>
	public interface IStackedOptions
	{
		/// <summary>
		/// How the series are stacked.
		/// </summary>
		TStackedMode StackedMode { get; set; }
	}
}
