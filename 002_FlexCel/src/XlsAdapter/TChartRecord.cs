#region Using Directives
using FlexCel.Core;
#endregion

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// A chart record. Besides its own data it may own a list of child records, which are written
	/// right after it, counted in its size and copied with it.
	/// </summary>
	internal class TChartRecord : TXlsRecord
	{
		/// <summary>
		/// The child records, or null when the record has none.
		/// </summary>
		internal FooLayout SubExpr;

		#region Constructors
		internal TChartRecord(int id) : base(id, null, null)
		{
		}
		#endregion

		/// <summary>
		/// The same as SubExpr, under the name the record lists read.
		/// </summary>
		internal FooLayout i0d08c72f9b794e85bc3ca20a2436f66a
		{
			get { return SubExpr; }
		}

		/// <summary>
		/// The same as SubExpr, under the name the chart records (TChartLinkRecord, TChartSeriesRecord, RootDialog)
		/// read their child records by.
		/// </summary>
		internal FooLayout StateUnfocused
		{
			get { return SubExpr; }
		}

		/// <summary>
		/// The same as SubExpr, under the name the chart records (FrameProcSym, TagReader) search
		/// their child records by.
		/// </summary>
		internal FooLayout Table
		{
			get { return SubExpr; }
		}

		/// <summary>
		/// Gives the record its child list; the records add their children to it afterwards.
		/// </summary>
		internal void ValidateCache(FooLayout children)
		{
			SubExpr = children;
		}

		#region Overrides
		/// <summary>
		/// The record's own bytes go first and its children follow in list order, so the children
		/// are written right after their parent.
		/// </summary>
		internal override void SaveToStream(IXlsStreamWriter writer, TSaveData data, int id)
		{
			base.SaveToStream(writer, data, id);
			if (SubExpr != null) SubExpr.SimpleType(writer, data, id);
		}

		/// <summary>
		/// A record that owns a child list must be copied through RenameProject, which also copies
		/// the children. The plain copy is only valid while the list is null.
		/// </summary>
		protected override TBaseRecord DoCopy(TCopyContext copyFrom)
		{
			if (SubExpr != null) XlsMessages.ThrowException(XlsErr.ErrInternal);
			return base.DoCopy(copyFrom);
		}

		/// <summary>
		/// The bytes taken in the stream include those of the children.
		/// </summary>
		internal override int TotalStreamSize()
		{
			if (SubExpr == null) return base.TotalStreamSize();
			return checked(base.TotalStreamSize() + (int)SubExpr.snapshot);
		}
		#endregion

		/// <summary>
		/// Copies the record and its children. The copied children go in a new list made by
		/// allocator, so they register with the new container rather than with the source's.
		/// </summary>
		internal virtual TBaseRecord RenameProject(TypeManager allocator, TCopyContext copyFrom)
		{
			TChartRecord Result = (TChartRecord)base.DoCopy(copyFrom);
			if (SubExpr != null)
			{
				Result.SubExpr = SubExpr.GetRVA(allocator);
				Result.SubExpr.TestWithin(SubExpr, copyFrom);
			}
			return Result;
		}

		/// <summary>
		/// Returns the last child of type T, or null when there is no list or no match.
		/// </summary>
		internal T NamedRegister1<T>() where T : TChartRecord
		{
			if (SubExpr == null) return null;
			T ret;
			if (SubExpr.ReadMethodBody<T>(out ret)) return ret;
			return null;
		}

		/// <summary>
		/// Unpacks a color stored as 0x00BBGGRR: red in the low byte, then green, then blue.
		/// 0x0000FF gives pure red.
		/// </summary>
		internal static TUIColor PushEach(int color)
		{
			return TUIColor.FromArgb(color & 0xFF, (color >> 8) & 0xFF, (color >> 16) & 0xFF);
		}

		/// <summary>
		/// Renumbers the font indexes of a list of runs copied from source to target: the runs start
		/// at offset start, each step bytes long, with the font index 2 bytes into each run. The
		/// fonts are looked up in source and added to target. Nothing changes when there is no source.
		/// </summary>
		internal static void BuildPipeline(int start, int step, TWorkbookGlobals source, TWorkbookGlobals target, byte[] data, ref byte[] newData)
		{
			if (source == null) return;
			for (int i = start + 2; i < data.Length; i += step)
			{
				TCellList.ValidateNull(i, source, target, data, newData);
			}
		}
	}
}
