using System.Text;
using System.IO;
using FlexCel.Core;

#if (MONOTOUCH || MONODROID || COCOA)
using Color = System.Drawing.Color;
#else
using System.Drawing;
#endif

namespace FlexCel.Render
{
	/// <summary>
	/// Holds a text writer together with the name of the file it writes to.
	/// </summary>
	internal class TWriterData
	{
		public string OriginalFile;
		public TextWriter Writer;
		public TWriterPositions Positions;
		public TWriterData()
		{ Positions = null; }
		public TWriterData(TextWriter writer, string fileName)
		{ Positions = null; OriginalFile = fileName; Writer = writer; }

		[Keep]
		public System.Text.Encoding Encoding { get { return Writer.Encoding; } }

		internal void Close()
		{
			if (Writer != null) Writer.Dispose();
			Writer = null;
		}
	}

	#region TWriterPositions
	internal class TWriterPositions
	{
		public long Start;
		public long End;
	}
	#endregion
}
