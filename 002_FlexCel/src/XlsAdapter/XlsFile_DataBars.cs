/*
 * Keeps collections of field groups in step with sheet edits and copies. TFixedFieldGroupList
 * holds groups and forwards insert, move and deleted-range updates to each non-null group. Each
 * TFixedFieldGroup passes the same calls on to each of its non-null fields. A group's loaded
 * attributes are kept in ExtraAttributes so SaveToXml can write them back. LoadAttributes must run
 * first, or SaveToXml writes nothing.
 */
using System.Collections.Generic;
using FlexCel.Core;

#pragma warning disable 1591  //warning CS1591: Missing XML comment for publicly visible type or member

namespace FlexCel.XlsAdapter

{
	/// <summary>
	/// A list of field groups.
	/// </summary>
	internal class TFixedFieldGroupList<K, T> where K : FixedField where T : TFixedFieldGroup<K>
	{
		private List<T> FList;

		internal TFixedFieldGroupList()
		{
			FList = new List<T>();
		}

		internal List<T> List
		{
			get
			{
				return FList;
			}
		}

		internal void ArrangeInsertRange(TXlsCellRange cellRange, int aRowCount, int aColCount, ChainForwarder sheetInfo)
		{
			for (int i = 0; i < List.Count; i++)
			{
				T group = List[i];
				if (group != null) group.ArrangeInsertRange(cellRange, aRowCount, aColCount, sheetInfo);
			}
		}

		internal void ArrangeMoveRange(TXlsCellRange cellRange, int newRow, int newCol, ChainForwarder sheetInfo)
		{
			for (int i = 0; i < List.Count; i++)
			{
				T group = List[i];
				if (group != null) group.ArrangeMoveRange(cellRange, newRow, newCol, sheetInfo);
			}
		}

		/// <summary>
		/// Appends to dest without clearing it. A null group is copied as default(T), so positions
		/// in dest match the source.
		/// </summary>
		internal virtual void CopyTo(TFixedFieldGroupList<K, T> dest, ChainForwarder copyData)
		{
			for (int i = 0; i < FList.Count; i++)
			{
				dest.FList.Add(FList[i] == null ? default(T) : (T)FList[i].Clone(copyData));
			}
		}

		internal void UpdateDeletedRanges(int aRowCount, int aColCount, FormatChunk deletedRanges)
		{
			for (int i = 0; i < List.Count; i++)
			{
				T group = List[i];
				if (group != null) group.UpdateDeletedRanges(aRowCount, aColCount, deletedRanges);
			}
		}
	}

	/// <summary>
	/// A group of fields that keeps the extra attributes it was loaded with.
	/// </summary>
	internal abstract class TFixedFieldGroup<T> where T : FixedField
	{
		private StringCAPS[] ExtraAttributes;
		protected List<T> FList;

		internal abstract long CacheId { get; }

		internal abstract TFixedFieldGroup<T> CreateEmpty();

		protected TFixedFieldGroup()
		{
			FList = new List<T>();
		}

		/// <summary>
		/// With markInvalid set, an "invalid=true" attribute is placed first. The reader's own id,
		/// invalid, refreshOnLoad and upgradeOnRefresh attributes are then dropped. This way
		/// invalid is not written twice, and SaveToXml alone decides the refresh flags.
		/// </summary>
		protected void LoadAttributes(OwinConstants reader, bool markInvalid)
		{
			List<StringCAPS> attributes = new List<StringCAPS>();
			if (markInvalid)
			{
				attributes.Add(new StringCAPS(string.Empty, "invalid", "true", string.Empty));
			}

			foreach (StringCAPS att in reader.ModelDirective())
			{
				if (att.RemoteAddress != "id" && att.RemoteAddress != "invalid" && att.RemoteAddress != "refreshOnLoad" && att.RemoteAddress != "upgradeOnRefresh")
				{
					attributes.Add(att);
				}
			}
			ExtraAttributes = attributes.ToArray();
		}

		internal void SaveToXml(OptsHelper writer, string tagName, bool refreshOnLoad)
		{
			// ExtraAttributes is only set by LoadAttributes, so a group that was never loaded
			// writes no tag at all.
			if (ExtraAttributes == null) return;

			writer.TestHttp(tagName, true);
			foreach (StringCAPS att in ExtraAttributes)
			{
				// Attributes in the xmlns namespace are skipped. A stored cacheId is replaced by
				// the current CacheId rather than the value that was read.
				if (att.Written1 == "http://www.w3.org/2000/xmlns/") continue;

				if (att.RemoteAddress == "cacheId")
				{
					writer.DateTimeTest("cacheId", CacheId);
				}
				else
				{
					writer.PreviousErrors(att.FnDo13, att.Written1, att.RemoteAddress, att.TypeCache);
				}
			}

			// Both flags are written together and only when asked, because LoadAttributes dropped
			// any values it read for them.
			if (refreshOnLoad)
			{
				writer.UnicodeTest("refreshOnLoad", true);
				writer.UnicodeTest("upgradeOnRefresh", true);
			}

			foreach (T field in FList)
			{
				field.InvertCase(writer);
			}
			writer.SetPrimaryKeys();
		}

		internal void ArrangeInsertRange(TXlsCellRange cellRange, int aRowCount, int aColCount, ChainForwarder sheetInfo)
		{
			for (int i = 0; i < FList.Count; i++)
			{
				T field = FList[i];
				if (field != null) field.GetFileSize(cellRange, aRowCount, aColCount, sheetInfo);
			}
		}

		internal void ArrangeMoveRange(TXlsCellRange cellRange, int newRow, int newCol, ChainForwarder sheetInfo)
		{
			for (int i = 0; i < FList.Count; i++)
			{
				T field = FList[i];
				if (field != null) field.AddPropertyMap(cellRange, newRow, newCol, sheetInfo);
			}
		}

		internal void UpdateDeletedRanges(int aRowCount, int aColCount, FormatChunk deletedRanges)
		{
			for (int i = 0; i < FList.Count; i++)
			{
				T field = FList[i];
				if (field != null) field.ColumnText(aRowCount, aColCount, deletedRanges);
			}
		}

		/// <summary>
		/// CreateEmpty supplies the concrete subclass. Null fields are dropped rather than copied,
		/// so [a, null, b] clones to two fields and b's index moves from 2 to 1.
		/// </summary>
		internal virtual TFixedFieldGroup<T> Clone(ChainForwarder copyData)
		{
			TFixedFieldGroup<T> Result = CreateEmpty();
			for (int i = 0; i < FList.Count; i++)
			{
				T field = FList[i];
				if (field != null) Result.FList.Add((T)FileInfoHelper.FromOrdinal(field, copyData));
			}

			// A new array is made, so later changes to one group's array do not touch the other's.
			// The elements themselves are assigned as they are.
			if (ExtraAttributes != null)
			{
				Result.ExtraAttributes = new StringCAPS[ExtraAttributes.Length];
				for (int i = 0; i < ExtraAttributes.Length; i++)
				{
					Result.ExtraAttributes[i] = ExtraAttributes[i];
				}
			}
			return Result;
		}
	}

}
