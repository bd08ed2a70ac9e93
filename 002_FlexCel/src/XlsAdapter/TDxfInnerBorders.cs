using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// The inner borders of a differential format (the vertical and horizontal lines between the
	/// cells of a range, as tables and conditional formats use them), each with whether it is set.
	/// </summary>
	internal class TDxfInnerBorders
	{
		#region Variables
		/// <summary>
		/// Border between columns.
		/// </summary>
		internal TFlxOneBorder Vertical = new TFlxOneBorder(TFlxBorderStyle.None, TExcelColor.Automatic);

		/// <summary>
		/// True when the vertical border is set.
		/// </summary>
		internal bool VerticalApply;

		/// <summary>
		/// Border between rows.
		/// </summary>
		internal TFlxOneBorder Horizontal = new TFlxOneBorder(TFlxBorderStyle.None, TExcelColor.Automatic);

		/// <summary>
		/// True when the horizontal border is set.
		/// </summary>
		internal bool HorizontalApply;
		#endregion

		#region Members used under their hash names
		// Each stands for the field named in its body.
		internal TFlxOneBorder z9e0ef76f1b394e92be3bacbf3ff4be67 { get { return Vertical; } set { Vertical = value; } }
		internal bool t6b6dc884287d4bec8821f7e86f9ca9a7 { get { return VerticalApply; } set { VerticalApply = value; } }
		internal TFlxOneBorder qecc689640a834658bcb8a455243fa79a { get { return Horizontal; } set { Horizontal = value; } }
		internal bool pdf9b67d11c5f4c84876995b4bac54830 { get { return HorizontalApply; } set { HorizontalApply = value; } }
		#endregion
	}
}
