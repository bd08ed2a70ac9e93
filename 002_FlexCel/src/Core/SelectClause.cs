/*
 * A value type holding a ArraySeq_long, a string and a TDrawingRichString. It offers an emptiness
 * test, a copy and field-by-field equality.
 */
using System;

namespace FlexCel.Core
{
	internal struct SelectClause
	{
		internal ArraySeq_long HttpGet;
		internal string RWithMeta;
		internal TDrawingRichString TypeForwarders;

		internal bool GetSymbolName()
		{
			// Counts as empty when both objects are null and the string is null or "".
			return HttpGet == null && String.IsNullOrEmpty(RWithMeta) && TypeForwarders == null;
		}

		internal SelectClause TestArgb()
		{
			SelectClause Result = new SelectClause();
			Result.TypeForwarders = TypeForwarders;
			// Only HttpGet gets its own copy, through RawChildValues. The TDrawingRichString
			// reference is shared with the copy.
			if (HttpGet != null) Result.HttpGet = HttpGet.RawChildValues();
			Result.RWithMeta = RWithMeta;

			return Result;
		}

		/// <summary>
		/// The object fields compare with object.Equals and the string with ordinal ==. As a
		/// result, a null string and "" count as different here, even though GetSymbolName treats
		/// both as empty.
		/// </summary>
		public static bool operator ==(SelectClause ChunkNumber, SelectClause Modulo)
		{
			return object.Equals(ChunkNumber.HttpGet, Modulo.HttpGet) &&
				ChunkNumber.RWithMeta == Modulo.RWithMeta &&
				object.Equals(ChunkNumber.TypeForwarders, Modulo.TypeForwarders);
		}

		public static bool operator !=(SelectClause ChunkNumber, SelectClause Modulo)
		{
			return !(ChunkNumber == Modulo);
		}

		public override bool Equals(object RichStatus)
		{
			if (!(RichStatus is SelectClause)) return false;
			return (SelectClause)RichStatus == this;
		}

		public override int GetHashCode()
		{
			return LeafLabel.GetBitArray(HttpGet, RWithMeta, TypeForwarders);
		}
	}
}
