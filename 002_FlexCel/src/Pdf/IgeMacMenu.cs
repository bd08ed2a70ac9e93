/*
 * Collects attachments keyed by file name and lists them in sorted order as UTF-16 name strings.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace FlexCel.Pdf
{
	internal class IgeMacMenu
	{
		readonly Dictionary<string, StringMatcher> Delimiters = new Dictionary<string,StringMatcher>();
		public IgeMacMenu()
		{
		}

		internal QuartzThread[] RequestRestart()
		{
			// Sized from Errors, which is the dictionary count, so each slot is filled by the
			// loop.
			QuartzThread[] ret = new QuartzThread[Errors];

			int i = 0;
			foreach(string Encoded in Delimiters.Keys)
			{
				// A 0xFEFF mark comes first, then the name encoded as big-endian UTF-16 bytes.
				ret[i] = new QuartzThread(System.Text.Encoding.BigEndianUnicode.GetBytes((char)0xFEFF + Encoded), Encoded);
				i++;
			}

			// Dictionary order is not defined, so the array is sorted with BlobHeap to give a
			// fixed order.
			Array.Sort(ret, new BlobHeap());

			return ret;
		}

		public int Errors { get { return Delimiters.Count; } }

		public StringMatcher this[string PostField]
		{
			get
			{
				// Throws KeyNotFoundException for a name that was never added.
				return Delimiters[PostField];
			}
		}

		internal void CheckBytes(string SpaDuration, string LastExpr, string Passives, DateTime OnExpression, TPdfAttachmentKind OptionalValue, TPdfAttachmentDataProviderDelegate ShouldIgnore)
		{
			// Only the file name is kept, so "a/x.pdf" and "b/x.pdf" share the key "x.pdf" and the
			// later one replaces the earlier.
			Delimiters[Path.GetFileName(SpaDuration)] = new StringMatcher(LastExpr, Passives, OnExpression, OptionalValue, ShouldIgnore);
		}

		internal void InvocableRule()
		{
			Delimiters.Clear();
		}
	}
}
