/*
 * Abstract base for a section bounded by a begin record (Source) and an end record
 * (TableKeywords), plus an optional list of kept XML elements in Fontsize. Subclasses supply
 * loading, the two stream-saving paths and the PXL path. Both size methods need both boundary
 * records set and throw ErrSectionNotLoaded otherwise.
 */
using FlexCel.Core;


namespace FlexCel.XlsAdapter
{
	internal abstract class ArraySeq_sbyte
	{
		private TBofRecord _source;
		internal TBofRecord Source
		{
			get { return _source; }
			set { _source = value; }
		}

		private TEofRecord _tableKeywords;
		internal TEofRecord TableKeywords
		{
			get { return _tableKeywords; }
			set { _tableKeywords = value; }
		}

		internal TKeptXmlElementList Fontsize;

		internal abstract void ShowErrorBox(TRecordLoader charArray, TBofRecord source);

		internal abstract void Setting(IXlsStreamWriter seq, TSaveData stack);
		internal abstract void ObjectEvents(IXlsStreamWriter seq, TSaveData stack, int minorStops, FlexCel.Core.TXlsCellRange range);

		internal abstract void SaveToPxl(TPxlStream text, TPxlSaveData word);

		internal ArraySeq_sbyte()
		{
			_source = null;
			_tableKeywords = null;
		}

		internal virtual long ApplyTo(TEncryptionData formulaCellArray, bool strict)
		{
			if (TableKeywords == null || Source == null)
				XlsMessages.ThrowException(XlsErr.ErrSectionNotLoaded);

			// At this level the size is just the two boundary records added together, and the
			// arguments are not used.
			return TableKeywords.TotalStreamSize() + Source.TotalStreamSize();
		}

		internal virtual long SetupContent(int optimizedContextHashId, FlexCel.Core.TXlsCellRange optimizedRange, TEncryptionData optimized2DFormulaCellArray, bool formulaIsArrayFormulaRange)
		{
			if (TableKeywords == null || Source == null)
				XlsMessages.ThrowException(XlsErr.ErrSectionNotLoaded);

			return TableKeywords.TotalStreamSize() + Source.TotalStreamSize();
		}

		internal void AddSpace(TKeptXmlElement flagFieldBit)
		{
			// Fontsize is passed by ref so the helper can assign the field itself.
			TKeptXmlElementList.ForProperty(ref Fontsize, flagFieldBit);
		}
	}
}
