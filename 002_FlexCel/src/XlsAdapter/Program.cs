/*
 * Builds and reads small binary record payloads, keeps lists of child objects that mark themselves
 * as changed, holds a set of page settings, and supports worksheet formula functions. The record
 * classes store fields at fixed byte offsets of their payload and read them back with GetTextArea.
 * StreamPosition, QueryByCommand and StreamAcl pass range and index operations on to each item
 * they hold, and copy items with a FooLayout. The AddinFunctions types read a day-count basis
 * argument and compute a 30/360-style day difference. Their aggregators take values one at a time
 * through Process, and the caller then reads a final result or an error value.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class Program : UpdateFinished
	{
		internal Program(int id, byte[] data, LayoutParser parent)
			: base(id, data, parent)
		{
		}

		/// <summary>
		/// Creates record 19 with a two-byte payload, so the 16-bit value at offset 0 starts at
		/// zero until GetFileSet changes it.
		/// </summary>
		internal Program()
			: base(19, new byte[2], null)
		{
		}

		internal Program(int sourceProjects)
			: this()
		{
			GetFileSet(0, sourceProjects);
		}

		internal void DivRem(string historySize)
		{
			// A null or empty name stores 0 directly, so RequestTrace.FindTypeNode is only called
			// with non-empty text.
			if (historySize == null || historySize.Length == 0)
			{
				GetFileSet(0, 0);
				return;
			}
			GetFileSet(0, RequestTrace.FindTypeNode(historySize));
		}

		internal int SaveAsync()
		{
			return GetTextArea(0);
		}

		/// <summary>
		/// True whenever the value at offset 0 is nonzero, whichever constructor or DivRem call
		/// stored it.
		/// </summary>
		internal bool EqualValidator
		{
			get
			{
				return GetTextArea(0) != 0;
			}
		}
	}

}

namespace FlexCel.XlsAdapter
{
	internal class IndexKeys : UpdateFinished
	{
		internal IndexKeys(int id, byte[] data, LayoutParser parent)
			: base(id, data, parent)
		{
		}

		/// <summary>
		/// The buffer is DeleteFromAEL() plus 10 bytes and the text goes in at offset 6, which
		/// leaves the four fixed bytes set below after it. Bytes 0 to 5 stay zero from allocation.
		/// </summary>
		internal static IndexKeys BlockAndBail(string name)
		{
			ThreeSettings text = new ThreeSettings(BreakStatement.OnReadSuccess, name, (TRTFRun[])null, false);
			byte[] array = new byte[text.DeleteFromAEL() + 10];
			text.GetBlob(array, 6);
			array[array.Length - 1 - 3] = 2;
			array[array.Length - 1 - 2] = 0;
			array[array.Length - 1 - 1] = 28;
			array[array.Length - 1] = 23;
			return new IndexKeys(35, array, null);
		}

		/// <summary>
		/// Writes the index at offset 2, where AstNodes reads it back, and the text at offset 6.
		/// The last two bytes are set to zero explicitly, although a new array already holds zeros.
		/// </summary>
		internal static IndexKeys IndexOf(int index, string name)
		{
			ThreeSettings text = new ThreeSettings(BreakStatement.OnReadSuccess, name, (TRTFRun[])null, false);
			byte[] array = new byte[text.DeleteFromAEL() + 8];
			FieldSpec.Continue(array, 2, index);
			text.GetBlob(array, 6);
			array[array.Length - 1] = 0;
			array[array.Length - 1 - 1] = 0;
			return new IndexKeys(35, array, null);
		}

		internal static IndexKeys TryGetKeyInput(string name, bool flag15, bool flag1, bool flag2)
		{
			// Bit 2 comes from flag1, bit 4 from flag2 and bit 32768 from flag15, while 16 and
			// 32736 are always set. For example, flag1 alone gives 2 + 16 + 32736 = 32754. Because
			// 16 is set, CommitId is false for these records.
			ushort val = (ushort)(0 | ((!flag1) ? 0 : 2) | ((!flag2) ? 0 : 4) | 0 | 16 | 32736 | ((!flag15) ? 0 : 32768));
			ThreeSettings text = new ThreeSettings(BreakStatement.OnReadSuccess, name, (TRTFRun[])null, false);
			byte[] array = new byte[text.DeleteFromAEL() + 6];
			FieldSpec.Continue(array, 0, val);
			text.GetBlob(array, 6);
			return new IndexKeys(35, array, null);
		}

		internal static IndexKeys TypeChar(string name, bool local, bool general, bool singleLine)
		{
			// Bit 2 comes from general, bit 4 from singleLine and bit 8 from local, and 32736 is
			// always set. Bit 16 is never set here, so CommitId is true. With all flags false the
			// value is 32736.
			ushort val = (ushort)(0 | ((!general) ? 0 : 2) | ((!singleLine) ? 0 : 4) | ((!local) ? 0 : 8) | 0 | 32736 | 0);
			ThreeSettings text = new ThreeSettings(BreakStatement.OnReadSuccess, name, (TRTFRun[])null, false);
			byte[] array = new byte[text.DeleteFromAEL() + 6];
			FieldSpec.Continue(array, 0, val);
			text.GetBlob(array, 6);
			return new IndexKeys(35, array, null);
		}

		internal int Longitude
		{
			get
			{
				return GetTextArea(0);
			}
		}

		internal bool CommitId
		{
			get
			{
				return (Longitude & 16) == 0;
			}
		}

		internal int AstNodes
		{
			get
			{
				return GetTextArea(2);
			}
		}

		internal string Millisecond
		{
			get
			{
				string result;
				long num2;
				// Scheme is byte 6, the first byte GetBlob writes. It is passed along with start
				// offset 7 to read the stored name back.
				CalendarEvent.TryReadBoolean(false, SingleNodeJs, 7, true, Scheme, out result, out num2);
				return result;
			}
		}

		internal int Scheme
		{
			get
			{
				return SingleNodeJs[6];
			}
		}
	}

}

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// Holds AnnualCalendar items in order and forwards write, size, range and handler calls to
	/// each item.
	/// </summary>
	internal class StreamPosition<T> where T:AnnualCalendar
	{
		protected List<T> XrdsPublisher1;

		/// <summary>
		/// Set to 1 by every method that adds, inserts, replaces, removes or clears items, and by
		/// the copy and range-update methods. No method here sets it back to another value.
		/// </summary>
		internal int TargetSize;

		internal StreamPosition()
		{
			XrdsPublisher1 = new List<T>();
		}

		internal void PointInPolygon(T item)
		{
			TargetSize = 1;
			XrdsPublisher1.Add(item);
		}

		internal void Substitute10(int index, T item)
		{
			TargetSize = 1;
			XrdsPublisher1.Insert(index, item);
		}

		/// <summary>
		/// The indexer setter routes through here, so replacing an item also sets TargetSize.
		/// </summary>
		protected void TestVerbose(T value, int index)
		{
			XrdsPublisher1[index] = value;
			TargetSize = 1;
		}

		internal T this[int index]
		{
			get
			{
				return XrdsPublisher1[index];
			}
			set
			{
				TestVerbose(value, index);
			}
		}

		internal int ModelResult
		{
			get
			{
				return XrdsPublisher1.Count;
			}
		}

		internal void IsJobStateful()
		{
			TargetSize = 1;
			XrdsPublisher1.Clear();
		}

		internal void MoveToFront(int index)
		{
			TargetSize = 1;
			XrdsPublisher1.RemoveAt(index);
		}

		internal void GetNeutralKey(StreamPosition<T> source, FooLayout f)
		{
			// Copying a list into itself is reported as an internal error. If execution continued,
			// each added copy would raise source.ModelResult, and the loop would never reach the
			// end.
			if (source.XrdsPublisher1 == XrdsPublisher1)
			{
				GuidSerializer.SetWhereClause(XlsErr.ErrInternal, new object[0]);
			}
			TargetSize = 1;
			for (int i = 0; i < source.ModelResult; i++)
			{
				// Each source item is copied with f and appended, so items already in this list
				// are kept ahead of the copies.
				PointInPolygon((T)(object)AnnualCalendar.InsertAll(source[i], f));
			}
		}

		internal void WriteDocument(NancyViewFile writer, DatabaseTarget target, TXlsCellRange range)
		{
			// A null range writes every item in full. Otherwise each item writes only what applies
			// to the range.
			if (range == null)
			{
				ToByte(writer, target);
				return;
			}
			BeginRemoval(writer, target, range);
		}

		private void ToByte(NancyViewFile writer, DatabaseTarget target)
		{
			int count = ModelResult;
			for (int i = 0; i < count; i++)
			{
				this[i].WordBoundary1(writer, target);
			}
		}

		private void BeginRemoval(NancyViewFile writer, DatabaseTarget target, TXlsCellRange range)
		{
			int count = ModelResult;
			for (int i = 0; i < count; i++)
			{
				this[i].ParseOnUnix(writer, target, range);
			}
		}

		internal long IListSetItem(TXlsCellRange range)
		{
			// Uses the same null-range split as WriteDocument, summing each item's size in a long.
			// A null range uses SetSlaveOk and any other range uses PopFirst.
			if (range == null)
			{
				return PostTaskAsync();
			}
			return Generate(range);
		}

		private long PostTaskAsync()
		{
			long num = 0L;
			int count = ModelResult;
			for (int i = 0; i < count; i++)
			{
				num += this[i].SetSlaveOk();
			}
			return num;
		}

		private long Generate(TXlsCellRange range)
		{
			long num = 0L;
			int count = ModelResult;
			for (int i = 0; i < count; i++)
			{
				num += this[i].PopFirst(range);
			}
			return num;
		}

		/// <summary>
		/// Passes every argument unchanged to each item's SetShared and sets TargetSize even when
		/// the list is empty.
		/// </summary>
		internal void InitNew(TXlsCellRange range, int p, int rows, int columns, int activeCellColumn, TRangeCopyMode copyMode, TFlxInsertMode insertMode, FooLayout g)
		{
			TargetSize = 1;
			int count = ModelResult;
			for (int i = 0; i < count; i++)
			{
				this[i].SetShared(range, p, rows, columns, activeCellColumn, copyMode, insertMode, g);
			}
		}

		internal void GetPrefixes(TXlsCellRange range, int flags, int activeCellColumn, FooLayout foo)
		{
			TargetSize = 1;
			int count = ModelResult;
			for (int i = 0; i < count; i++)
			{
				this[i].GetHomeFolder(range, flags, activeCellColumn, foo);
			}
		}

		internal void EnsureIndex(TXlsCellRange range, int flags, int activeCellColumn, FooLayout foo)
		{
			TargetSize = 1;
			int count = ModelResult;
			for (int i = 0; i < count; i++)
			{
				this[i].ClickAndWait(range, flags, activeCellColumn, foo);
			}
		}

		/// <summary>
		/// Unlike the range updates, this does not set TargetSize.
		/// </summary>
		internal void DeleteText(ProxyBehavior handler)
		{
			int count = ModelResult;
			for (int i = 0; i < count; i++)
			{
				this[i].AreSame(handler);
			}
		}
	}

}

namespace FlexCel.XlsAdapter
{
	internal class RemoveSeats
	{
		public THeaderAndFooter XsrfCookieName;

		public bool Refanyval;

		public bool CharacterUpper;

		public double Lighten;

		public double ChildNodes;

		public double FlagOff;

		public double CharacterData;

		public HolderClass BitNotRole;

		public OrderDtoString Placed;

		public AboutDialog TheParent;

		public RemoveSeats()
		{
			// The four doubles start at -1.0 and are written by BatchInsert whatever their value.
			Lighten = -1.0;
			ChildNodes = -1.0;
			FlagOff = -1.0;
			CharacterData = -1.0;
			TheParent = AboutDialog.PrOnVar;
			XsrfCookieName.ScaleWithDoc = true;
			Placed = new OrderDtoString();
		}

		internal RemoveSeats PreLoad(FooLayout f)
		{
			// MemberwiseClone copies every field as it stands. Only BitNotRole and Placed are then
			// replaced, through AzureADHeader.XMLBody with f.
			RemoveSeats result = (RemoveSeats)MemberwiseClone();
			result.BitNotRole = (HolderClass)(object)AzureADHeader.XMLBody(BitNotRole, f);
			result.Placed = (OrderDtoString)(object)AzureADHeader.XMLBody(Placed, f);
			return result;
		}

		/// <summary>
		/// Writes in a fixed order: header, footer, two flags, four doubles, then BitNotRole and
		/// Placed when present. TheParent follows only when it differs from PrOnVar, and the
		/// sheetId block comes last.
		/// </summary>
		internal void BatchInsert(NancyViewFile writer, DatabaseTarget target, Guid sheetId)
		{
			Sequential.ExprsTypes(writer, GridFileInfo.Bearer, XsrfCookieName.DefaultHeader);
			Sequential.ExprsTypes(writer, GridFileInfo.Widening, XsrfCookieName.DefaultFooter);
			HashSetList.TestIsEm(writer, Refanyval);
			InputModel1.MediaFeatures(writer, CharacterUpper);
			AFunction.SystemType(writer, Lighten);
			WithContainer.NoSecret(writer, ChildNodes);
			SourceBar.MetaWraps(writer, FlagOff);
			DoExpression.Start4(writer, CharacterData);
			if (BitNotRole != null)
			{
				BitNotRole.StructComplex(writer, target, 0);
			}
			if (Placed != null)
			{
				Placed.StructComplex(writer, target, 0);
			}
			if (TheParent != AboutDialog.PrOnVar)
			{
				DHParameters.TestDivideInt(writer, TheParent);
			}
			CustomDateTime.FocusItem(writer, sheetId, XsrfCookieName);
		}

		internal int MatchMember()
		{
			// Adds up a size for each item in the same order BatchInsert writes them, and the two
			// NullableCasts terms stand for the two flag writes. A missing BitNotRole or Placed
			// counts as 0. Keep this sum in step with BatchInsert when changing either method.
			return Sequential.ThisIsHome(XsrfCookieName.DefaultHeader) + Sequential.ThisIsHome(XsrfCookieName.DefaultFooter) + TDelegate.NullableCasts() + TDelegate.NullableCasts() + StopCore.OnGotFocus(Lighten) + StopCore.OnGotFocus(ChildNodes) + StopCore.OnGotFocus(FlagOff) + StopCore.OnGotFocus(CharacterData) + ((BitNotRole == null) ? 0 : BitNotRole.AdjustTag()) + ((Placed == null) ? 0 : Placed.AdjustTag()) + DHParameters.ToSentenceCase(TheParent) + CustomDateTime.SetFieldProps(XsrfCookieName);
		}

		/// <summary>
		/// Recreates Placed if it is null. When reference is true and TheParent is still PrOnVar,
		/// it switches to TheFilter, which makes BatchInsert write it.
		/// </summary>
		internal void IsNullableType(bool reference)
		{
			if (Placed == null)
			{
				Placed = new OrderDtoString();
			}
			if (reference && TheParent == AboutDialog.PrOnVar)
			{
				TheParent = AboutDialog.TheFilter;
			}
		}
	}

}

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// Items may be null, and every forwarding loop below skips null slots.
	/// </summary>
	internal class QueryByCommand<K, T>
		where K : TableType
		where T : StreamAcl<K>
	{
		private List<T> items;

		internal QueryByCommand()
		{
			items = new List<T>();
		}

		internal List<T> AddressExample
		{
			get
			{
				return items;
			}
		}

		internal void SetLastResort(TXlsCellRange range, int rows, int activeCellColumn, FooLayout foo)
		{
			for (int i = 0; i < AddressExample.Count; i++)
			{
				T val = AddressExample[i];
				if (val != null)
				{
					val.EndingDailyAt(range, rows, activeCellColumn, foo);
				}
			}
		}

		internal void SetIndexSize(TXlsCellRange range, int rows, int activeCellColumn, FooLayout foo)
		{
			for (int i = 0; i < AddressExample.Count; i++)
			{
				T val = AddressExample[i];
				if (val != null)
				{
					val.SendDelete(range, rows, activeCellColumn, foo);
				}
			}
		}

		internal virtual void EmitYieldBreak(QueryByCommand<K, T> target, FooLayout f)
		{
			for (int i = 0; i < items.Count; i++)
			{
				// Null slots are kept as default entries, so each copy stays at the same index as
				// its source in target.
				target.items.Add(items[i] == null ? default(T) : (T)(object)items[i].CopyDatabase(f));
			}
		}

		internal void SetForeground(int newIndex, int valueIndex, ProxyBehavior handler)
		{
			for (int i = 0; i < AddressExample.Count; i++)
			{
				T val = AddressExample[i];
				if (val != null)
				{
					val.MapIdMember(newIndex, valueIndex, handler);
				}
			}
		}
	}

}

namespace FlexCel.XlsAdapter
{
	internal abstract class StreamAcl<T> where T:TableType
	{
		private ViewProcessor[] attributes;

		protected List<T> Thickness;

		internal abstract long EndRegexType
		{
			get;
		}

		internal abstract StreamAcl<T> CreateThunk();

		protected StreamAcl()
		{
			Thickness = new List<T>();
		}

		/// <summary>
		/// Keeps the source's attributes except id, invalid, refreshOnLoad and upgradeOnRefresh.
		/// When invalid is true, an invalid attribute with value true is placed first. The result
		/// replaces any earlier array.
		/// </summary>
		protected void Test2x1x0(WithSym32 source, bool invalid)
		{
			List<ViewProcessor> list = new List<ViewProcessor>();
			if (invalid)
			{
				list.Add(new ViewProcessor(string.Empty, "invalid", "true", string.Empty));
			}
			ViewProcessor[] array = source.RemoveDotSlash();
			for (int i = 0; i < array.Length; i++)
			{
				ViewProcessor viewProcessor = array[i];
				if (!(viewProcessor.Faults == "id") && !(viewProcessor.Faults == "invalid") && !(viewProcessor.Faults == "refreshOnLoad") && !(viewProcessor.Faults == "upgradeOnRefresh"))
				{
					list.Add(viewProcessor);
				}
			}
			attributes = list.ToArray();
		}

		internal void ToHtml(CV_modifier writer, string elementName, bool refreshOnLoad)
		{
			// If Test2x1x0 was never called, nothing is written, not even the element or its
			// children.
			if (attributes == null)
			{
				return;
			}
			writer.IndexOfItem(elementName, true);
			foreach (ViewProcessor viewProcessor in attributes)
			{
				// Attributes in the xmlns namespace are skipped here.
				if (!(viewProcessor.Delimiters == "http://www.w3.org/2000/xmlns/"))
				{
					if (viewProcessor.Faults == "cacheId")
					{
						// The saved cacheId value is not reused. The current EndRegexType is
						// written in its place.
						writer.SerializeList("cacheId", EndRegexType);
					}
					else
					{
						writer.Example(viewProcessor.OutputEncoding, viewProcessor.Delimiters, viewProcessor.Faults, viewProcessor.HasNull);
					}
				}
			}
			// Both flags are written together and only when asked for, since Test2x1x0 removed
			// their saved copies.
			if (refreshOnLoad)
			{
				writer.MiLightPurple("refreshOnLoad", true);
				writer.MiLightPurple("upgradeOnRefresh", true);
			}
			// Child items are written after all attributes, between IndexOfItem and LanguageParse.
			foreach (T item in Thickness)
			{
				item.ToTimeStamp(writer);
			}
			writer.LanguageParse();
		}

		internal void EndingDailyAt(TXlsCellRange range, int rows, int activeCellColumn, FooLayout foo)
		{
			for (int i = 0; i < Thickness.Count; i++)
			{
				T val = Thickness[i];
				if (val != null)
				{
					val.GetValues(range, rows, activeCellColumn, foo);
				}
			}
		}

		internal void SendDelete(TXlsCellRange range, int rows, int activeCellColumn, FooLayout foo)
		{
			for (int i = 0; i < Thickness.Count; i++)
			{
				T val = Thickness[i];
				if (val != null)
				{
					val.AddStatement(range, rows, activeCellColumn, foo);
				}
			}
		}

		internal void MapIdMember(int newIndex, int valueIndex, ProxyBehavior handler)
		{
			for (int i = 0; i < Thickness.Count; i++)
			{
				T val = Thickness[i];
				if (val != null)
				{
					val.AddDeclarator(newIndex, valueIndex, handler);
				}
			}
		}

		/// <summary>
		/// Null children are dropped here, unlike QueryByCommand.EmitYieldBreak, which keeps null
		/// slots. The attribute array is new, but its entries are the same values.
		/// </summary>
		internal virtual StreamAcl<T> CopyDatabase(FooLayout f)
		{
			StreamAcl<T> streamAcl = CreateThunk();
			for (int i = 0; i < Thickness.Count; i++)
			{
				T val = Thickness[i];
				if (val != null)
				{
					streamAcl.Thickness.Add((T)(object)AzureADHeader.XMLBody(val, f));
				}
			}
			if (attributes != null)
			{
				streamAcl.attributes = new ViewProcessor[attributes.Length];
				for (int i = 0; i < attributes.Length; i++)
				{
					streamAcl.attributes[i] = attributes[i];
				}
			}
			return streamAcl;
		}
	}

}

namespace FlexCel.AddinFunctions
{
	internal static class PointData
	{
		/// <summary>
		/// A missing argument leaves num at 0, which gives UsPsa30_360. A present value is floored,
		/// so 2.7 becomes basis 2 and -0.5 becomes -1, which fails with ErrNum. The method returns
		/// null on success and an error value otherwise, and basis keeps its default on error.
		/// </summary>
		internal static object Download(ExcelFile xls, object[] plist, int position, out TDayCountBasis basis)
		{
			basis = TDayCountBasis.UsPsa30_360;
			double num = 0.0;
			if (plist.Length > position)
			{
				TFlxFormulaErrorValue errorValue;
				if (!TUserDefinedFunction.TryGetDouble(xls, plist[position], out num, out errorValue))
				{
					return errorValue;
				}
				num = Math.Floor(num);
			}
			if (num < 0.0 || num > 4.0)
			{
				return TFlxFormulaErrorValue.ErrNum;
			}
			basis = (TDayCountBasis)(int)num;
			return null;
		}
	}

}

namespace FlexCel.AddinFunctions
{
	/// <summary>
	/// Converting to DateTime uses the DateTime constructor, which throws for a day the month does
	/// not have.
	/// </summary>
	internal struct UnfocusEffect
	{
		internal int TabPage2;

		internal int PlatformTags;

		internal int SkydriveUpdate;

		internal UnfocusEffect(int year, int month, int day)
		{
			TabPage2 = year;
			PlatformTags = month;
			SkydriveUpdate = day;
		}

		internal UnfocusEffect(DateTime dt)
		{
			TabPage2 = dt.Year;
			PlatformTags = dt.Month;
			SkydriveUpdate = dt.Day;
		}

		public static implicit operator DateTime(UnfocusEffect date)
		{
			return new DateTime(date.TabPage2, date.PlatformTags, date.SkydriveUpdate);
		}

		public static implicit operator UnfocusEffect(DateTime dt)
		{
			return new UnfocusEffect(dt.Year, dt.Month, dt.Day);
		}

		/// <summary>
		/// Counts 360 days per year and 30 per month with no end-of-month adjustment. For example,
		/// 2020-03-31 minus 2020-01-15 gives 0·360 + 2·30 + 16 = 76.
		/// </summary>
		public double Replace7(UnfocusEffect other)
		{
			return (TabPage2 - other.TabPage2) * 360 + (PlatformTags - other.PlatformTags) * 30 + (SkydriveUpdate - other.SkydriveUpdate);
		}
	}

}

namespace FlexCel.AddinFunctions
{
	internal abstract class InternalLogger : IUserDefinedFunctionAggregator
	{
		private double result;

		private bool hasValue;

		private bool hasError;

		protected abstract double StartedOn(double a, double b);

		/// <summary>
		/// An error is sticky: once a value below 0 or above 2^53 arrives, later values are
		/// ignored, and Trigger returns ErrNum. Valid values are floored before combining, so 12.9
		/// counts as 12. The method always returns true, so processing goes on.
		/// </summary>
		public bool Process(double value, out TFlxFormulaErrorValue error)
		{
			error = TFlxFormulaErrorValue.ErrNA;
			if (value < 0.0)
			{
				hasError = true;
			}
			if (value < 0.0 || value > Math.Pow(2.0, 53.0))
			{
				hasError = true;
			}
			if (hasError)
			{
				return true;
			}
			if (hasValue)
			{
				result = StartedOn(result, Math.Floor(value));
			}
			else
			{
				result = Math.Floor(value);
				hasValue = true;
			}
			return true;
		}

		public object Trigger
		{
			get
			{
				// With no values processed there is nothing to combine, so the result is ErrNum.
				if (hasError || !hasValue)
				{
					return TFlxFormulaErrorValue.ErrNum;
				}
				return result;
			}
		}
	}

}

namespace FlexCel.AddinFunctions
{
	internal class WindowActions : InternalLogger, IUserDefinedFunctionAggregator
	{
		protected override double StartedOn(double a, double b)
		{
			return ColumnInt(a, b);
		}

		/// <summary>
		/// Uses Euclid's method with remainders, reducing the larger number each pass. For (12,
		/// 18), num2 becomes 6, then num1 becomes 0, and 6 is returned. A zero input returns the
		/// other number, so (0, 0) gives 0.
		/// </summary>
		internal static double ColumnInt(double num1, double num2)
		{
			while (num1 != 0.0 && num2 != 0.0)
			{
				if (num1 > num2)
				{
					num1 %= num2;
				}
				else
				{
					num2 %= num1;
				}
			}
			if (num1 == 0.0)
			{
				return num2;
			}
			return num1;
		}
	}

}

namespace FlexCel.AddinFunctions
{
	internal class Arglist : InternalLogger, IUserDefinedFunctionAggregator
	{
		protected override double StartedOn(double a, double b)
		{
			// Computes a·b divided by the value from ColumnInt. For 4 and 6 that is 24 / 2 = 12.
			// If either input is 0, the result is 0, and when both are 0 the zero check avoids
			// dividing 0 by 0.
			double num = WindowActions.ColumnInt(a, b);
			if (num == 0.0)
			{
				return 0.0;
			}
			return a * b / num;
		}
	}

}

namespace FlexCel.AddinFunctions
{
	internal class LeafReal128 : IUserDefinedFunctionAggregator
	{
		private double sum;

		private bool hasError;

		public bool Process(double value, out TFlxFormulaErrorValue error)
		{
			error = TFlxFormulaErrorValue.ErrNA;
			// Values outside 0 to 170 set a sticky error, which the Delimiter property reports as
			// ErrNum.
			if (value < 0.0 || value > 170.0)
			{
				hasError = true;
			}
			if (hasError)
			{
				return true;
			}
			// Applies IsNested to each value and multiplies the results, while the floored values
			// are summed for the final IsNested(sum) / product.
			double num = PatternMatcher.IsNested((int)value);
			sum += Math.Floor(value);
			product *= num;
			return true;
		}

		public object Delimiter
		{
			get
			{
				if (hasError)
				{
					return TFlxFormulaErrorValue.ErrNum;
				}
				if (product == 0.0)
				{
					return TFlxFormulaErrorValue.ErrDiv0;
				}
				// A sum above 170 is rejected before IsNested is called with it, matching the
				// per-value limit.
				if (sum > 170.0)
				{
					return TFlxFormulaErrorValue.ErrNum;
				}
				return PatternMatcher.IsNested((int)sum) / product;
			}
		}

		/// <summary>
		/// Field initializers run before any constructor, so product starts at 1.0 even though it
		/// is declared last.
		/// </summary>
		private double product = 1.0;
	}

}

namespace FlexCel.AddinFunctions
{
	internal class MetaExpr : IUserDefinedFunctionAggregator
	{
		private Dictionary<DateTime, DateTime> holidays = new Dictionary<DateTime, DateTime>();

		private Dictionary<DateTime, DateTime> outOfRange = new Dictionary<DateTime, DateTime>();

		private ExcelFile xls;

		private DateTime start;

		private DateTime end;

		internal bool[] XmlOpenTag;

		public MetaExpr(ExcelFile xls, DateTime startDate, DateTime endDate, bool[] weekend)
		{
			this.xls = xls;
			// The dates are swapped when given in reverse, so start is always on or before end.
			if (startDate <= endDate)
			{
				start = startDate;
				end = endDate;
			}
			else
			{
				start = endDate;
				end = startDate;
			}
			XmlOpenTag = weekend;
		}

		public bool Process(double date, out TFlxFormulaErrorValue error)
		{
			error = TFlxFormulaErrorValue.ErrNA;
			DateTime newDate;
			// Negative serials or ones that don't convert to a date fail with ErrNum and return
			// false, which stops processing. Fractions are floored to whole days.
			if (date < 0.0 || !FlxDateTime.TryFromOADate(Math.Floor(date), xls.OptionsDates1904, out newDate))
			{
				error = TFlxFormulaErrorValue.ErrNum;
				return false;
			}
			if (newDate < start || newDate > end)
			{
				// Out-of-range dates are kept apart so MapCreator can find them later. The indexer
				// lets the same date be recorded more than once.
				outOfRange[newDate] = newDate;
				return true;
			}
			// Dates on a weekend day or already listed are skipped, so holidays.Add never meets a
			// duplicate key. TokenGenerator then counts distinct in-range, non-weekend holidays.
			if (InformToken(newDate))
			{
				return true;
			}
			holidays.Add(newDate, newDate);
			return true;
		}

		public bool InformToken(DateTime newDate)
		{
			return DoInsert(newDate) || holidays.ContainsKey(newDate);
		}

		public bool DoInsert(DateTime newDate)
		{
			// Indexed by DayOfWeek, where Sunday is 0 and Saturday is 6, so the weekend array
			// needs seven entries.
			return XmlOpenTag[(int)newDate.DayOfWeek];
		}

		public bool MapCreator(DateTime newDate)
		{
			return outOfRange.ContainsKey(newDate);
		}

		public int TokenGenerator
		{
			get
			{
				return holidays.Count;
			}
		}
	}

}
