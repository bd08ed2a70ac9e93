namespace FlexCel.Core
{
	/// <summary>
	/// Properties of a spin control or a scroll bar.
	/// </summary>
	public class TSpinProperties
	{
		/// <summary>Minimum value.</summary>
		public int Min { get; set; }

		/// <summary>Maximum value.</summary>
		public int Max { get; set; } = 100;

		/// <summary>Change of one click on an arrow.</summary>
		public int Incr { get; set; } = 1;

		/// <summary>Change of one click on the bar (scroll bars).</summary>
		public int Page { get; set; } = 10;

		/// <summary>Width of the bar in pixels (scroll bars).</summary>
		public int Dx { get; set; } = 16;

		/// <summary>Current value of the control, as a VML drawing gives it (x:Val).</summary>
		public int GmailEventData { get; set; }
		/// <summary>True for a horizontal control.</summary>
		public bool IsHorizontal { get; set; }
	}
}
