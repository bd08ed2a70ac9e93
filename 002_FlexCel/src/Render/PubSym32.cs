/*
 * Pairs a text writer with a string, exposes the writer's encoding, and disposes and then clears
 * the writer when closed.
 */
using System.Text;
using System.IO;

namespace FlexCel.Render
{
	internal class PubSym32
	{
		public string EntryField;
		public TextWriter DeleteOnClose;
		public PubSym32()
		{

		}
		public PubSym32(TextWriter TabCount, string Caching)
		{
			EntryField = Caching;
			DeleteOnClose = TabCount;
		}

		public Encoding TargetType
		{
			get
			{
				return DeleteOnClose.Encoding;
			}
		}

		/// <summary>
		/// A second call does nothing, and TargetType throws afterwards because the writer is null.
		/// </summary>
		internal void FileEscape()
		{
			if (DeleteOnClose != null) DeleteOnClose.Dispose();
			DeleteOnClose = null;
		}
	}

}
