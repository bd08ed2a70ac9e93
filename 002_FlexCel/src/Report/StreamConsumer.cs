/*
 * Places several tables side by side as one table. Its columns are every source's columns joined
 * in source order, and row N of the result is row N of each source. StreamConsumer turns a
 * combined column index into a source and a local index by adding up earlier sources' column
 * counts. Procedure keeps one state per source and a precomputed owner and offset for each
 * combined column. It reports the largest source row count, and a source with fewer rows reads as
 * null past its end.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using FlexCel.Core;
using System.Linq;
using System.Runtime.InteropServices;

namespace FlexCel.Report
{
	internal class StreamConsumer: VirtualDataTable
	{
		internal List<VirtualDataTable> IsOptional;

		public StreamConsumer(string Values4, VirtualDataTable Indexed, VirtualDataTable[] Interceptor): base(Values4, Indexed)
		{
			IsOptional = new List<VirtualDataTable>(Interceptor.Length);
			IsOptional.AddRange(Interceptor);
		}
		
		public override CultureInfo Locale
		{
			get 
			{
				return IsOptional[0].Locale;
			}
		}
		
		public override VirtualDataTableState CreateState(string DrawFrame, TMasterDetailLink[] IsCancel, TSplitLink ContentPreview)
		{
			return new Procedure(this, IsOptional, DrawFrame, IsCancel, ContentPreview);
		}

		public override int ColumnCount
		{
			get 
			{
				// Recomputed on each call by summing the current source column counts.
				int Ret = 0;
				for (int i = 0; i < IsOptional.Count; i++)
					Ret += IsOptional[i].ColumnCount;

				return Ret;
			}
		}
		
		public override int GetColumn(string RealObject)
		{
			// Example: sources Orders(Id, Date) and Items(Id, Qty). "Items.Id" skips Orders' 2
			// columns and returns 2, while plain "Id" returns 0 from Orders.
			int DotPos = RealObject.IndexOf(".", StringComparison.Ordinal);
			if (DotPos > 0)
			{
				string Dt = RealObject.Substring(0, DotPos);
				int Offset = 0;
				for (int i = 0; i < IsOptional.Count; i++)
				{
					if (string.Equals(IsOptional[i].TableName, Dt, StringComparison.OrdinalIgnoreCase))
					{
						int Uof = IsOptional[i].GetColumn(RealObject.Substring(DotPos + 1));
						if (Uof >= 0) return Uof + Offset;
						// A prefix that names a table but not one of its columns gives -1 without
						// trying the unprefixed search.
						return -1;
					}
					Offset += IsOptional[i].ColumnCount;
				}
			}

			// Reached when there is no dot or the prefix matches no table; the whole string is
			// then tried in each source, first match winning.
			int Offwert = 0;
			for (int i = 0; i < IsOptional.Count; i++)
			{
				int Ulof = IsOptional[i].GetColumn(RealObject);
				if (Ulof >= 0) return Ulof + Offwert;
				Offwert += IsOptional[i].ColumnCount;
			}
			return -1;
		}

		public override string GetColumnName(int VisualColumn)
		{
			int Offset = 0;
			for (int i = 0; i < IsOptional.Count; i++)
			{
				// Example: sources with 2 and 3 columns; index 3 gives local column 1 of the
				// second source.
				if ((VisualColumn - Offset) < IsOptional[i].ColumnCount)
				{
					return IsOptional[i].GetColumnName(VisualColumn - Offset);
				}
				Offset += IsOptional[i].ColumnCount;
			}
			FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrInvalidColumn, VisualColumn);
			return string.Empty;
		}
		
		public override string GetColumnCaption(int HasClrType)
		{
			int Offset = 0;
			for (int i = 0; i < IsOptional.Count; i++)
			{
				if ((HasClrType - Offset) < IsOptional[i].ColumnCount)
				{
					return IsOptional[i].GetColumnCaption(HasClrType - Offset);
				}
				Offset += IsOptional[i].ColumnCount;
			}
			FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrInvalidColumn, HasClrType);
			return string.Empty;
		}

		/// <summary>
		/// Turns column DelegateToken of source IsEmpty into a combined index. Example: with 2 and
		/// 3 columns, source 1 column 1 gives 3. An out-of-range source is left to the base class.
		/// </summary>
		public override int GetFullDataSetColumn(int DelegateToken, int IsEmpty)
		{
			if (IsEmpty < 0 || IsEmpty >= IsOptional.Count) return base.GetFullDataSetColumn(DelegateToken, IsEmpty);
			int FirstCol = 0;
			for (int i = 0; i < IsEmpty; i++)
				FirstCol += IsOptional[i].ColumnCount;

			return FirstCol + DelegateToken;
		}
		
		public override int FullDataSetColumnCount(int IssueMarker)
		{
			// Column count of the single source IsSource, or the base result when the index is out
			// of range.
			if (IssueMarker < 0 || IssueMarker >= IsOptional.Count) return base.FullDataSetColumnCount(IssueMarker);

			return IsOptional[IssueMarker].ColumnCount;
		}

		/// <summary>
		/// Finds a source by table name, ignoring case; null or empty gives -1, and an unmatched
		/// name raises ErrInternal.
		/// </summary>
		public override int GetFullDataSetMapId(string IsWrapper)
		{
			if (string.IsNullOrEmpty(IsWrapper)) return -1;
			for (int i = 0; i < IsOptional.Count; i++)
			{
				if (string.Equals(IsOptional[i].TableName, IsWrapper, StringComparison.OrdinalIgnoreCase))
				{
					return i;
				}
			}
			
			FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrInternal);
			return -1;
		}
	}

	/// <summary>
	/// Owner of one combined column: the source state and the combined index of that source's first
	/// column.
	/// </summary>
	[StructLayout(LayoutKind.Auto)]
	internal struct UnCheckedExpr
	{
		public VirtualDataTableState McNamespace;
		public int FnDo15;

		public UnCheckedExpr(VirtualDataTableState ViewDispatcher, int IsLocalHoliday)
		{
			McNamespace = ViewDispatcher;
			FnDo15 = IsLocalHoliday;
		}
	}

	internal class Procedure : VirtualDataTableState
	{
		private readonly List<VirtualDataTableState> Filedata;
		/// <summary>
		/// Indexed by combined column; subtracting FnDo15 from a combined index gives the owner's
		/// local index.
		/// </summary>
		private readonly UnCheckedExpr[] MaxFileCount;
		/// <summary>
		/// Largest source row count, used as this state's row count.
		/// </summary>
		private int DefaultLocale;

		public Procedure(VirtualDataTable AsGuid, List<VirtualDataTable> IsPublic, string ToPath, TMasterDetailLink[] CommandMode, TSplitLink BaseDirectory): base(AsGuid)
		{
			Filedata = new List<VirtualDataTableState>(IsPublic.Count);
			// Sized from the table's ColumnCount, the same sum of source column counts that the
			// loop below fills.
			MaxFileCount = new UnCheckedExpr[AsGuid.ColumnCount];
			DefaultLocale = 0;
			int Offset = 0;
			int Colincpy = 0;
			for (int i = 0; i < IsPublic.Count; i++)
			{
				Filedata.Add(IsPublic[i].CreateState(ToPath, CommandMode, BaseDirectory));
				if (Filedata[i].RowCount > DefaultLocale) DefaultLocale = Filedata[i].RowCount;
				int Count = IsPublic[i].ColumnCount;
				for (int j = 0; j < Count; j++)
				{
					MaxFileCount[Colincpy] = new UnCheckedExpr(Filedata[i], Offset);
					Colincpy++;
				}
				Offset += Count;
			}
		}

		public override int RowCount
		{
			get 
			{
				return DefaultLocale;
			}
		}

		private VirtualDataTableState WriteToken(int ScheduledAt, out int TotalLength)
		{
			// Out-of-range columns give a null state and offset -1, which GetValue turns into
			// null.
			if (ScheduledAt < 0 || ScheduledAt >= MaxFileCount.Length)
			{
				TotalLength = -1;
				return null;
			}

			TotalLength = MaxFileCount[ScheduledAt].FnDo15;

			return MaxFileCount[ScheduledAt].McNamespace;
		}

		public override object GetValue(int MapReduce)
		{
			int Offset;
			VirtualDataTableState Tr = WriteToken(MapReduce, out Offset);
			if (Tr == null) return null;
			if (Tr.Eof()) return null;

			// Reads at the owning source's own cursor.
			return Tr.GetValue(MapReduce - Offset);
		}
		
		public override object GetValue(int DnsSafeHost, int MasterKey)
		{
			int Offset;
			VirtualDataTableState Tr = WriteToken(MasterKey, out Offset);
			if (Tr == null) return null;
			// Rows past the end of this source give null.
			if (DnsSafeHost >= Tr.RowCount) return null;

			return Tr.GetValue(DnsSafeHost, MasterKey - Offset);
		}

		public override void MoveFirst()
		{
			for (int i = 0; i < Filedata.Count; i++)
				Filedata[i].ValidateNull();
		}
		
		public override void MoveNext()
		{		
			// Only sources not yet at their end advance, so they stay row-aligned until each runs
			// out.
			for (int i = 0; i < Filedata.Count; i++)
				if (!Filedata[i].Eof()) Filedata[i].ErrorMessage1();
		}

		private int IsNullOrEmpty()
		{
			int MaxCount = 0;
			for (int i = 0; i < Filedata.Count; i++)
			{
				int C = Filedata[i].RowCount;
				if (MaxCount < C) MaxCount = C;
			}
			return MaxCount;
		}
	
		public override void MoveMasterRecord(TMasterDetailLink[] ShowModifiers, TSplitLink ReadEncoding)
		{
			for (int i = 0; i < Filedata.Count; i++)
				Filedata[i].MoveMasterRecord(ShowModifiers, ReadEncoding);

			// Master filtering changes the source row counts, so the maximum is recomputed.
			DefaultLocale = IsNullOrEmpty();
		}

		/// <summary>
		/// Takes the maximum, matching how RowCount is defined.
		/// </summary>
		public override int FilteredRowCount(TMasterDetailLink[] Political)
		{
			int MaxCount = 0;
			for (int i = 0; i < Filedata.Count; i++)
			{
				int C = Filedata[i].FilteredRowCount(Political);
				if (MaxCount < C) MaxCount = C;
			}
			return MaxCount;
		}

		protected override void Dispose(bool BlobString)
		{
			base.Dispose(BlobString);
			if (BlobString)
			{
				foreach (VirtualDataTableState State in Filedata)
					if (State != null) State.Dispose();
			}
		}
	}
}
