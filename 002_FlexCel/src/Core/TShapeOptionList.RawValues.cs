namespace FlexCel.Core
{
	public partial class TShapeOptionList
	{
		/// <summary>
		/// Sets an option to the value the drawing holds for it: its number (a picture id is kept as the number)
		/// or its bytes. A null value removes the option.
		/// </summary>
		internal void Rollback(TShapeOption option, Always value)
		{
			if (value == null) FList.Remove(option);
			else FList[option] = value.RawValue;
		}
	}
}
