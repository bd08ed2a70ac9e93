/*
 * Read-only view over record data: four single bytes at indexes 0 to 3 of CommentRegEx, a long
 * read by ProcessType at position 4 and an int read by ToEntry at position 28.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class IndexOptions: RegistryImport
	{
		#region Constructors
		internal IndexOptions(int ContextColumn, byte[] ItemIdPrompt, MongoGridFS Decimal2) : base(ContextColumn, ItemIdPrompt, Decimal2)
		{
		}
		#endregion

		#region Internal Properties
		internal byte StateReason
		{
			get {return CommentRegEx[0];}
		}

		internal byte RequestTraces
		{
			get {return CommentRegEx[1];}
		}

		internal byte MergePolicy
		{
			get {return CommentRegEx[2];}
		}

		internal byte AtTime
		{
			get {return CommentRegEx[3];}
		}

		internal long DefaultClosed
		{
			// ProcessType(4) starts at the same position as AtTime's byte index 3 plus one, so the
			// long follows the four single-byte fields.
			get {return ProcessType(4);}
		}

		internal int NextLine
		{
			get {return ToEntry(28);}
		}
		#endregion
	}

}
