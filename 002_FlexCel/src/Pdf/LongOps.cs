/*
 * Keeps entries keyed by the file-name part of a path and can list the keys as StringConstant
 * items holding each key's UTF-16 big-endian bytes after a byte-order mark, sorted with
 * ActionBehavior.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace FlexCel.Pdf
{
	internal class LongOps
	{
		internal StringConstant[] InvertCase()
		{
			StringConstant[] NullLog= new StringConstant[Encodings];
			int OpenIndex = 0;
			foreach (string Key in ParentWindow.Keys)
			{
				// U+FEFF encodes as FE FF, so the key "a" yields FE FF 00 61.
				NullLog[OpenIndex] = new StringConstant(Encoding.BigEndianUnicode.GetBytes("\uFEFF" + Key), Key);
				OpenIndex++;
			}
			Array.Sort(NullLog, new ActionBehavior());

			return NullLog;
		}

		private Dictionary<string, BranchingType> ParentWindow = new Dictionary<string, BranchingType>();
		
		public int Encodings
		{
			get
			{
				return ParentWindow.Count;
			}
		}

		/// <summary>
		/// Throws KeyNotFoundException for an absent name.
		/// </summary>
		public BranchingType this[string Weights]
		{
			get
			{
				return ParentWindow[Weights];
			}
		}

		internal void SetBreakpoints(string DateTime3, string DefaultTag, string AllowDropOrder, DateTime VariableType, TPdfAttachmentKind HttpOnly, TPdfAttachmentDataProviderDelegate NewItems)
		{
			// Only the file name is kept, so two paths ending in the same name replace one
			// another.
			ParentWindow[System.IO.Path.GetFileName(DateTime3)] = new BranchingType(DefaultTag, AllowDropOrder, VariableType, HttpOnly, NewItems);
		}

		internal void SimpleFieldSet()
		{
			ParentWindow.Clear();
		}

	}
}
