namespace FlexCel.Core
{
	/// <summary>
	/// Name and size of a paper, in hundredths of an inch (the unit of the page bounds of the renderers).
	/// </summary>
	public class TPaperDimensions
	{
		/// <summary>
		/// Creates a paper size.
		/// </summary>
		public TPaperDimensions(string paperName, double width, double height)
		{
			PaperName = paperName;
			Width = width;
			Height = height;
		}

		/// <summary>Name of the paper.</summary>
		public string PaperName { get; set; }

		/// <summary>Width in hundredths of an inch.</summary>
		public double Width { get; set; }

		/// <summary>Height in hundredths of an inch.</summary>
		public double Height { get; set; }
	}
}
