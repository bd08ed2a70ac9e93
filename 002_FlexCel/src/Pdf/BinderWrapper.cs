/*
 * Holds what TPdfPng.ReadToEnd extracts from a PNG stream: sizes, single-byte header fields,
 * palette, transparency and mask or alpha bytes. The image data is written into the given
 * MemoryStream.
 */
using System.IO;

namespace FlexCel.Pdf
{
	internal sealed class BinderWrapper
	{
		internal long SymKeyMap;
		internal long CharSetUnicode;
		internal byte LogFilePath;
		internal byte ErrorsField;
		internal byte MyPoints;
		internal byte TextConvert;
		internal byte DbPath;
		internal double MultipleStatus;
		internal double Reconnecting;
		internal MemoryStream LastFlushSize;
		internal byte[] Offline;
		internal byte[] TestDataFile;
		internal byte[] ReaderId;
		internal byte[] SecondPage;

		internal BinderWrapper(MemoryStream AbsolutePath)
		{
			LastFlushSize = AbsolutePath;
		}
	}
}
