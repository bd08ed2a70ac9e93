namespace FlexCel.Render
{
	using System.Drawing.Drawing2D;
	using System.IO;
	using System.Text;

	using FlexCel.Core;
	using System.Drawing.Text;

	#region Histogram
	/// <summary>
	/// Holds a text writer and the text that goes with it.
	/// </summary>
	internal class Histogram
	{
		#region Constructors
		public Histogram()
		{
            Services = null;
		}

		public Histogram( TextWriter textWriter, string text)
		{
			Services = null;

			ParentWindow = text;
			CurrentIndex = textWriter;
		}
		#endregion

		#region Variables
		public string ParentWindow;
		public TextWriter CurrentIndex;

        public AttributeValue Services;
		#endregion

		#region Properties
        /// <summary>
        /// The encoding of the text writer.
        /// </summary>
        [Keep]
        public Encoding Encoding { get { return CurrentIndex.Encoding; } }
		#endregion
	   

		#region Functions
		/// <summary>
		/// Disposes the writer and then clears it, so calling this again does nothing.
		/// </summary>
		internal void MaxLinesTest()
		{
			if (CurrentIndex != null) CurrentIndex.Dispose();
			CurrentIndex = null;
        }
		#endregion
    }
	#endregion
}
