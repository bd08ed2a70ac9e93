using FlexCel.Core;

namespace FlexCel.Report
{
	/// <summary>
	/// Contains information on images to load before rendering them.
	/// </summary>
	public class GetImageDataEventArgs : System.EventArgs
	{
		[Borrower]
		private readonly ExcelFile xlsFile;
		/// <summary>
		/// These fields are not readonly so a handler can replace the name, data and size through
		/// the setters.
		/// </summary>
		private string aImageName;
		private byte[] aImageData;

		private double aHeight;
		private double aWidth;


		/// <summary>
		/// Creates a new instance.
		/// </summary>
		/// <param name="aExcelFile"></param>
		/// <param name="aImageName"></param>
		/// <param name="aImageData"></param>
		/// <param name="aHeight"></param>
		/// <param name="aWidth"></param>
		///<exclude/>
		public GetImageDataEventArgs(ExcelFile aExcelFile, string aImageName, byte[] aImageData, double aHeight, double aWidth)
		{
			xlsFile = aExcelFile;
			this.aImageName = aImageName;
			// The array is stored as given, not copied, so later changes to it show through
			// ImageData.
			this.aImageData = aImageData;

			this.aHeight = aHeight;
			this.aWidth = aWidth;
		}

		/// <summary>
		/// Document being generated.
		/// </summary>
		public ExcelFile File { get { return xlsFile; } }

		/// <summary>
		/// Name of the image to load.
		/// </summary>
		public string ImageName { get { return aImageName; } 
			set { aImageName = value; }
		}

		/// <summary>
		/// Contains the data from the image as an array of bytes.
		/// </summary>
		public byte[] ImageData { get { return aImageData; }
			set { aImageData = value; }
		}

		/// <summary>
		/// Height to scale original image.
		/// </summary>
		public double Height { get { return aHeight; }
			// No check is made; zero or negative sizes are stored as given.
			set { aHeight = value; }
		}

		/// <summary>
		/// Width to scale original image.
		/// </summary>
		public double Width { get { return aWidth; }
			set { aWidth = value; }
		}
	}
}
