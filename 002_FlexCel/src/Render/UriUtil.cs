/*
 * Wraps a TextWriter together with a file name and an optional UriUtil holding two long values.
 * The writer's encoding is exposed, and PrimitiveTypes disposes the writer and clears it.
 */
using System.IO;
using System.Text;

namespace FlexCel.Render
{
	#region UriUtil
	internal class UriUtil
	{
		public long NewSym;
		public long Update;
	}
	#endregion

	#region SymbolTableProvider
	internal class StartCore
	{
		#region Variables
		public string DictionaryName;
		public TextWriter XmlContent;

		public UriUtil XmlOpenEndTag = null;

		#endregion

		public StartCore()
		{
		}

		public StartCore(TextWriter writer, string fileName)
		{
			DictionaryName = fileName;
			XmlContent = writer;
		}

		public Encoding Discard 
		{
			// This throws a NullReferenceException when XmlContent is null, which is the case
			// after the parameterless constructor or after PrimitiveTypes.
			get {return XmlContent.Encoding;}
		}

		#region Miscellaneous
		internal void PrimitiveTypes()
		{
			// Because the field is set to null afterwards, calling this more than once is
			// harmless.
			if(XmlContent != null) XmlContent.Dispose();
			XmlContent = null;
		}
		#endregion
	}
	#endregion
}
