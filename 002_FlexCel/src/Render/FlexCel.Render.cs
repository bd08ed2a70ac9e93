using FlexCel.Core;

namespace FlexCel.Render
{
	#region Structs

	/// <summary>
	/// Holds a rich string together with two integer values.
	/// </summary>
	internal struct QualifiedType
	{
		/// <summary>
		/// The rich string.
		/// </summary>
		public TRichString Text;

		/// <summary>
		/// The first integer value.
		/// </summary>
		public int FirstValue;

		/// <summary>
		/// Creates a new QualifiedType.
		/// </summary>
		/// <param name="text"></param>
		/// <param name="firstValue"></param>
		/// <param name="secondValue"></param>
		public QualifiedType(TRichString text, int firstValue, int secondValue)
		{
			// The text is stored as given, with no null check, so a null text stays null.
			Text=text;
			FirstValue=firstValue;
			// SecondValue is declared below the constructor but is a field all the same, so it is
			// set here too.
			SecondValue=secondValue;
		}

		/// <summary>
		/// The second integer value.
		/// </summary>
		public int SecondValue;
	}
	#endregion
}
