namespace FlexCel.Core
{
	/// <summary>
	/// Built-in guides of the geometry of a preset shape. The name after "Pr_" is the name of the guide in a formula; a guide such as "wd2" or "3cd4" is one of these with a factor.
	/// </summary>
	public enum TShapePresetGuideType
	{
		/// <summary>
		/// Bottom of the shape.
		/// </summary>
		Pr_b,

		/// <summary>
		/// A full circle (360 degrees).
		/// </summary>
		Pr_cd,

		/// <summary>
		/// Height of the shape.
		/// </summary>
		Pr_h,

		/// <summary>
		/// Horizontal center.
		/// </summary>
		Pr_hc,

		/// <summary>
		/// Height, to be divided.
		/// </summary>
		Pr_hd,

		/// <summary>
		/// Left of the shape.
		/// </summary>
		Pr_l,

		/// <summary>
		/// The longer side.
		/// </summary>
		Pr_ls,

		/// <summary>
		/// Right of the shape.
		/// </summary>
		Pr_r,

		/// <summary>
		/// The shorter side.
		/// </summary>
		Pr_ss,

		/// <summary>
		/// Top of the shape.
		/// </summary>
		Pr_t,

		/// <summary>
		/// Vertical center.
		/// </summary>
		Pr_vc,

		/// <summary>
		/// Width of the shape.
		/// </summary>
		Pr_w,

		/// <summary>
		/// Width, to be divided.
		/// </summary>
		Pr_wd
	}
}
