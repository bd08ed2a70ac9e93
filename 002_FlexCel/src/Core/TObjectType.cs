using System;

namespace FlexCel.Core
{
	/// <summary>
	/// Kind of an object in a sheet (the object types of the xls OBJ record).
	/// </summary>
	public enum TObjectType
	{
		/// <summary>
		/// Not known.
		/// </summary>
		Undefined = -1,

		/// <summary>
		/// A group of objects.
		/// </summary>
		Group = 0,

		/// <summary>
		/// A line.
		/// </summary>
		Line = 1,

		/// <summary>
		/// A rectangle.
		/// </summary>
		Rectangle = 2,

		/// <summary>
		/// An oval.
		/// </summary>
		Oval = 3,

		/// <summary>
		/// An arc.
		/// </summary>
		Arc = 4,

		/// <summary>
		/// A chart.
		/// </summary>
		Chart = 5,

		/// <summary>
		/// A text box.
		/// </summary>
		Text = 6,

		/// <summary>
		/// A button.
		/// </summary>
		Button = 7,

		/// <summary>
		/// A picture.
		/// </summary>
		Picture = 8,

		/// <summary>
		/// A polygon.
		/// </summary>
		Polygon = 9,

		/// <summary>
		/// A checkbox.
		/// </summary>
		CheckBox = 11,

		/// <summary>
		/// An option button.
		/// </summary>
		OptionButton = 12,

		/// <summary>
		/// An edit box.
		/// </summary>
		EditBox = 13,

		/// <summary>
		/// A label.
		/// </summary>
		Label = 14,

		/// <summary>
		/// A dialog box.
		/// </summary>
		DialogBox = 15,

		/// <summary>
		/// A spin control.
		/// </summary>
		Spinner = 16,

		/// <summary>
		/// A scroll bar.
		/// </summary>
		ScrollBar = 17,

		/// <summary>
		/// A list box.
		/// </summary>
		ListBox = 18,

		/// <summary>
		/// A group box.
		/// </summary>
		GroupBox = 19,

		/// <summary>
		/// A combo box.
		/// </summary>
		ComboBox = 20,

		/// <summary>
		/// A comment.
		/// </summary>
		Comment = 25,

		/// <summary>
		/// Any other drawing (an Office art shape).
		/// </summary>
		MicrosoftOfficeDrawing = 30
	}
}
