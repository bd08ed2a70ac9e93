namespace FlexCel.Core
{
	/// <summary>
	/// Name and size of a paper, in inches.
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

		/// <summary>Width in inches.</summary>
		public double Width { get; set; }

		/// <summary>Height in inches.</summary>
		public double Height { get; set; }
	}
}
