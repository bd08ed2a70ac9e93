/*
 * Mutable record that TPdfPng.RenderClouds fills while reading a PNG. FooDto.ReadPng then reads
 * size, bit depth, color family, palette and transparency data from it; Closes holds the output
 * stream given at construction.
 */
using System.IO;

namespace FlexCel.Pdf
{
	internal sealed class IndexedNode
	{
		#region Variables
		internal long BestCandidate;
		internal long ColumnDecProp1;
		internal byte ScriptPacks;
		internal byte MdFamily;
		internal byte Deactivated;
		internal byte Granted;
		internal byte TfEofPosition;
		internal double RouteData;
		internal double TimeSeconds;

		internal MemoryStream Closes;
		internal byte[] StdErrWriter;
		internal byte[] LastPublished;
		internal byte[] SourceCode;
		internal byte[] PasswordHash;
		#endregion

		#region Constructors and Destructors
		internal IndexedNode(MemoryStream output)
		{
            Closes = output;
		}
		#endregion
	}
}
