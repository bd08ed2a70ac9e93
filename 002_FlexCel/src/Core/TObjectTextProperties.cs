namespace FlexCel.Core
{
	/// <summary>
	/// How the text of a text box, button or other control is laid out.
	/// </summary>
	public class TObjectTextProperties
	{
		/// <summary>
		/// Creates properties of unlocked text at the top left, not rotated.
		/// </summary>
		public TObjectTextProperties()
			: this(false, THFlxAlignment.left, TVFlxAlignment.top, TTextRotation.Normal)
		{
		}

		/// <summary>
		/// Creates text properties.
		/// </summary>
		public TObjectTextProperties(bool lockText, THFlxAlignment hAlignment, TVFlxAlignment vAlignment, TTextRotation textRotation)
		{
			LockText = lockText;
			HAlignment = hAlignment;
			VAlignment = vAlignment;
			TextRotation = textRotation;
		}

		/// <summary>The text can't be changed when the sheet is protected.</summary>
		public bool LockText { get; set; }

		/// <summary>Horizontal alignment of the text.</summary>
		public THFlxAlignment HAlignment { get; set; }

		/// <summary>Vertical alignment of the text.</summary>
		public TVFlxAlignment VAlignment { get; set; }

		/// <summary>Direction of the text.</summary>
		public TTextRotation TextRotation { get; set; }
	}
}
