namespace FlexCel.Core
{
	/// <summary>
	/// Readers of the parsed form of a formula.
	/// </summary>
	public partial class TFormula
	{
		#region Parsed form
		// The readers of the parsed form of the formula, typed as each of them uses it. They all
		// read and write the same two fields.

		internal SetChannel EndTimeOfDay { get { return Data as SetChannel; } set { Data = value; } }
		internal NancyModule RawBytes { get { return Data as NancyModule; } set { Data = value; } }
		internal TimerData ReverseOrder { get { return Data as TimerData; } set { Data = value; } }
		internal ChangePassword AXFormats { get { return Data as ChangePassword; } set { Data = value; } }
		internal ChangePassword VimTextBuffer { get { return ArrayData as ChangePassword; } set { ArrayData = value; } }
		#endregion
	}
}
