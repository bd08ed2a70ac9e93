/*
 * Holds chart and sheet records in lists and writes chart data references to XML. TBaseRecordList
 * sets Modified to 1 whenever its contents are added to, removed or replaced, and when it forwards
 * copy, insert or move arrangements. Its save and size calls take two paths. A null range means
 * the whole list, and a given range uses the per-record range methods. TChartDataReference reads a
 * formula and throws away any stored value cache. When saving, it writes a fresh numCache or
 * strCache built from the formula's current values.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using FlexCel.Core;


#pragma warning disable 1591  //warning CS1591: Missing XML comment for publicly visible type or member


namespace FlexCel.XlsAdapter
{

	/// <summary>
	/// A list of records that remembers if it was modified.
	/// </summary>
	internal class TBaseRecordList<T> where T : DarkenBlendOp
	{
		protected List<T> FList;
		/// <summary>
		/// Set to 1 by every changing call. UpdateDeletedRanges and the save and size methods leave
		/// it as it is.
		/// </summary>
		internal int Modified;

		internal TBaseRecordList()
		{
			FList = new List<T>();
		}

		internal void Add(T record)
		{
			Modified = 1;
			FList.Add(record);
		}

		internal void Insert(int index, T record)
		{
			Modified = 1;
			FList.Insert(index, record);
		}

		/// <summary>
		/// Modified is set after the assignment, so an index that is out of range throws before the
		/// list is marked.
		/// </summary>
		protected void SetItem(T record, int index)
		{
			FList[index] = record;
			Modified = 1;
		}

		internal T this[int index]
		{
			get
			{
				return FList[index];
			}
			set
			{
				SetItem(value, index);
			}
		}

		internal int Count
		{
			get
			{
				return FList.Count;
			}
		}

		internal void Clear()
		{
			Modified = 1;
			FList.Clear();
		}

		internal void Delete(int index)
		{
			Modified = 1;
			FList.RemoveAt(index);
		}

		/// <summary>
		/// Copying a list into itself is reported with XlsErr.ErrInternal. Each Add would otherwise
		/// grow the list that source.Count is read from. Records are appended after any that are
		/// already present.
		/// </summary>
		internal void CopyFrom(TBaseRecordList<T> source, ChainForwarder copyData)
		{
			if (source.FList == FList) XmlProcessor.SaveToStream(XlsErr.ErrInternal);

			Modified = 1;
			for (int i = 0; i < source.Count; i++)
			{
				Add((T)DarkenBlendOp.FindBlob(source[i], copyData));
			}
		}

		/// <summary>
		/// A null cellRange saves every record with CreateTextRun. Otherwise SetFontWeight gets the
		/// range, and TotalSize chooses between its two paths the same way.
		/// </summary>
		internal void SaveToStream(UriIdentifier dataStream, LeafCmplx64 saveData, TXlsCellRange cellRange)
		{
			if (cellRange == null) SaveAllToStream(dataStream, saveData);
			else SaveRangeToStream(dataStream, saveData, cellRange);
		}

		private void SaveAllToStream(UriIdentifier dataStream, LeafCmplx64 saveData)
		{
			int aCount = Count;
			for (int i = 0; i < aCount; i++)
			{
				this[i].CreateTextRun(dataStream, saveData);
			}
		}

		private void SaveRangeToStream(UriIdentifier dataStream, LeafCmplx64 saveData, TXlsCellRange cellRange)
		{
			int aCount = Count;
			for (int i = 0; i < aCount; i++)
			{
				this[i].SetFontWeight(dataStream, saveData, cellRange);
			}
		}

		internal long TotalSize(TXlsCellRange cellRange)
		{
			if (cellRange == null) return TotalSizeAll();
			return TotalRangeSize(cellRange);
		}

		/// <summary>
		/// The sum is kept in a long, so many records' sizes add up without overflowing an int.
		/// </summary>
		private long TotalSizeAll()
		{
			long Result = 0;
			int aCount = Count;
			for (int i = 0; i < aCount; i++)
			{
				Result += this[i].NoFormatting();
			}
			return Result;
		}

		private long TotalRangeSize(TXlsCellRange cellRange)
		{
			long Result = 0;
			int aCount = Count;
			for (int i = 0; i < aCount; i++)
			{
				Result += this[i].MixedMethod(cellRange);
			}
			return Result;
		}

		internal void ArrangeCopyRange(TXlsCellRange sourceRange, int rowOffset, int colOffset, int rowCount, int colCount, TRangeCopyMode copyMode, TFlxInsertMode insertMode, ChainForwarder sheetInfo)
		{
			Modified = 1;
			// The count is read once, so records added by the per-record calls are not visited in
			// this pass.
			int aCount = Count;
			for (int i = 0; i < aCount; i++)
			{
				this[i].ToSize(sourceRange, rowOffset, colOffset, rowCount, colCount, copyMode, insertMode, sheetInfo);
			}
		}

		internal void ArrangeInsertRange(TXlsCellRange cellRange, int aRowCount, int aColCount, ChainForwarder sheetInfo)
		{
			Modified = 1;
			int aCount = Count;
			for (int i = 0; i < aCount; i++)
			{
				this[i].TestReturn(cellRange, aRowCount, aColCount, sheetInfo);
			}
		}

		internal void ArrangeMoveRange(TXlsCellRange cellRange, int newRow, int newCol, ChainForwarder sheetInfo)
		{
			Modified = 1;
			int aCount = Count;
			for (int i = 0; i < aCount; i++)
			{
				this[i].RemapNormal(cellRange, newRow, newCol, sheetInfo);
			}
		}

		internal void UpdateDeletedRanges(FormatChunk deletedRanges)
		{
			int aCount = Count;
			for (int i = 0; i < aCount; i++)
			{
				this[i].GetHasValue(deletedRanges);
			}
		}
	}

	/// <summary>
	/// A reference from a chart to cells, saved with a cache of numeric or text values.
	/// </summary>
	internal class TChartDataReference : TextMarker
	{
		private const string ChartNamespace = "http://schemas.openxmlformats.org/drawingml/2006/chart";

		private FileSystemFile Formula;
		private bool IsNumeric;

		public TChartDataReference(bool isNumeric)
		{
			IsNumeric = isNumeric;
		}

		/// <summary>
		/// The formula is kept and also registered in context.FirstPunct. Cached values are read
		/// and thrown away because PerformEnter rebuilds them. Any other child is returned as a
		/// plain TextMarker.
		/// </summary>
		protected override TextMarker AddVariables(OwinConstants reader, ReadPreference context)
		{
			switch (reader.Backpatch())
			{
				case "f":
					Formula = new FileSystemFile();
					Formula.SetCursor(reader, context);
					context.FirstPunct.Add(Formula);
					return null;

				case "numCache":
				case "strCache":
					new TextMarker().SetCursor(reader, context);
					return null;

				default:
					TextMarker Result = new TextMarker();
					Result.SetCursor(reader, context);
					return Result;
			}
		}

		internal override TextMarker OutputTypes(ReadPreference context, ChainForwarder copyData)
		{
			TChartDataReference Result = new TChartDataReference(IsNumeric);
			EndOfWord(context, copyData, Result);
			if (Formula != null)
			{
				Result.Formula = Formula.OutputTypes(context, copyData) as FileSystemFile;
			}
			return Result;
		}

		/// <summary>
		/// When the formula yields no values, the formula is still written but no cache is. Each
		/// DeleteUser call is matched by one later TestName call.
		/// </summary>
		public override void PerformEnter(OptsHelper writer, SYMTYPE saveInfo)
		{
			if (Formula == null) return;
			Formula.GetCalendar(writer, saveInfo);

			string[] formats = null;
			bool hasErrors = false;
			object[] values = LRUItem.NullableCasts(Formula.GuardFail, saveInfo.DefaultCharSet.SqlServer.UnexpectedType, saveInfo.ReadyHandler, true, ref formats, false, ref hasErrors, true);
			if (values == null) return;

			writer.DeleteUser(CacheTagName(), "c", false, ChartNamespace);
			// Only a numeric cache gets a formatCode, and it uses just the first format returned.
			if (IsNumeric && formats != null && formats.Length > 0)
			{
				writer.DeleteUser("formatCode", "c", false, ChartNamespace);
				writer.ThreadNameTest(formats[0]);
				writer.TestName();
			}

			writer.DeleteUser("ptCount", "c", false, ChartNamespace);
			// ptCount counts every slot, including null ones. For values [1.5, null, 3] it is 3,
			// and only pt idx 0 and idx 2 are written.
			writer.Delete1("val", values.Length.ToString(CultureInfo.InvariantCulture));
			writer.TestName();

			for (int i = 0; i < values.Length; i++)
			{
				if (values[i] == null) continue;
				writer.DeleteUser("pt", "c", false, ChartNamespace);
				writer.Dominates("idx", i);
				writer.DeleteUser("v", "c", false, ChartNamespace);
				writer.ThreadNameTest(FormatValue(values[i]));
				writer.TestName();
				writer.TestName();
			}

			writer.TestName();
		}

		/// <summary>
		/// The invariant culture keeps 1.5 as "1.5" under cultures that use a comma as the decimal
		/// separator. Numeric values are first turned into a double through
		/// ShortParser.ApproxEquals.
		/// </summary>
		private string FormatValue(object value)
		{
			if (IsNumeric)
			{
				double d;
				ShortParser.ApproxEquals(value, out d);
				return Convert.ToString(d, CultureInfo.InvariantCulture);
			}
			return Convert.ToString(value, CultureInfo.InvariantCulture);
		}

		private string CacheTagName()
		{
			if (IsNumeric) return "numCache";
			return "strCache";
		}
	}

}
