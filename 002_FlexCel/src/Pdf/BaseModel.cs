/*
 * Holds a group of numeric fields, byte arrays and a MemoryStream as one mutable record. The
 * constructor sets only the stream. Every other field keeps its default value until other code
 * assigns it.
 */
using System.IO;
using System.IO.Compression;
using FlexCel.Core;

#pragma warning disable 1591

namespace FlexCel.Pdf
{
	internal sealed class BaseModel
	{
		internal long Initobj;
		internal long Changed;
		internal byte Runtime;
		internal byte EmptyTypeArray;
		internal byte ProfileFields;
		internal byte LastPrepareId;
		internal byte Timers;
		internal double StateExpandUp;
		internal double StreamId;
		internal MemoryStream PRIME5;
		internal byte[] FormData;
		internal byte[] MoveBack;
		internal byte[] DirectoryRoot;
		internal byte[] OpenType;

		internal BaseModel(MemoryStream Sender)
		{
			PRIME5 = Sender;
		}
	}
}
