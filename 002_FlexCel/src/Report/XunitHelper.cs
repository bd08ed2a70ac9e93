/*
 * Wraps one data table and the state created from it, linking the table to masters found along a
 * node's parent chain. The constructor gathers master-detail links from automatic relations and
 * from two lists of named relations, plus at most one split link, and then creates the state with
 * them. The links are kept so that later record moves and filtered row counts use the same set.
 * Other members read columns, captions, positions and values through the state or the table, and
 * Dispose releases only the state.
 */
using System;
using System.Globalization;

using FlexCel.Core;

using RectangleF = System.Drawing.RectangleF;
using Image = System.Drawing.Image;

namespace FlexCel.Report
{
	internal class XunitHelper : IDisposable
	{
		private readonly VirtualDataTable ds;
		/// <summary>
		/// State created from ds; Dispose sets it to null.
		/// </summary>
		private VirtualDataTableState vds;
		private readonly TMasterDetailLink[] mr;
		internal readonly TSplitLink InnerBehavior;
		private readonly string DatasetName;

		public XunitHelper(string FamilyName, VirtualDataTable aDataSet, GeneralAdorner InsertIdx, GeneralAdorner asCommand, ConstantCast aFile, string columnName, MemberRefTable variables)
		{
			InnerBehavior = null;
			ConstantCast mrl = aFile;
			LeafVFuncOff links = new LeafVFuncOff();

			// Walks from aFile through each ancestor; every ancestor with a data source can add
			// links, so a table can be the detail of several masters.
			for (; mrl != null; mrl = mrl.FriendlyDate)
			{
				if (mrl.Packages != null)
				{
					TRelation rel = mrl.Packages.ds.GetRelationWith(aDataSet);
					if (rel != null) links.GetConnection(mrl.Packages.vds, rel);

					AppBase vr = mrl.Packages.vds as AppBase;
					if (vr != null && string.Equals(vr.IsSane, FamilyName, StringComparison.OrdinalIgnoreCase))
					{
						// An ancestor whose state names FamilyName becomes the split link; a
						// second such ancestor is reported as ErrSplitNeedsOnlyOneMaster.
						if (InnerBehavior != null) FlxMessages.ThrowException(FlxErr.ErrSplitNeedsOnlyOneMaster, FamilyName, vr.TableName, InnerBehavior.ParentDataSource.TableName);
						InnerBehavior = new TSplitLink(vr, vr.CacheFilename);
					}

					GetSqlDbType(variables, aDataSet, InsertIdx, mrl, links);
					GetSqlDbType(variables, aDataSet, asCommand, mrl, links);
				}
			}

			// The links must be complete before CreateState, which receives them together with the
			// split link.
			mr = links.ToArray();
			ds = aDataSet;
			vds = aDataSet.CreateState(columnName, mr, InnerBehavior);
			vds.TargetName = FamilyName;
			DatasetName = FamilyName;
		}

		/// <summary>
		/// Both datasets named by a relation must exist and have a table, or
		/// ErrInvalidManualRelationshipDatasetNull is reported. A link is added only when the child
		/// resolves to ds and the master resolves to the ancestor's table, directly or through
		/// CreatedBy. Column names are checked strictly on the named tables and then resolved
		/// leniently on the actual ones, where a missing column just skips the link.
		/// </summary>
		private static void GetSqlDbType(MemberRefTable vars, VirtualDataTable ds, GeneralAdorner relations, ConstantCast ds1, LeafVFuncOff links)
		{
			foreach (GroupByBuilder rs in relations)
			{
				CustomLanguage mv = vars.FindBundle(rs.CorThread);
				if (mv == null || mv.SpaRoom3 == null) FlxMessages.ThrowException(FlxErr.ErrInvalidManualRelationshipDatasetNull, rs.CorThread);

				CustomLanguage cv = vars.FindBundle(rs.TraceEventType);
				if (cv == null || cv.SpaRoom3 == null) FlxMessages.ThrowException(FlxErr.ErrInvalidManualRelationshipDatasetNull, rs.TraceEventType);

				if (QueryCommits(cv.SpaRoom3, ds) && QueryCommits(mv.SpaRoom3, ds1.Packages.ds))
				{
					ValidateCookie(mv.SpaRoom3, rs.IsUnpausing, true);
					ValidateCookie(cv.SpaRoom3, rs.SomeOtherValue, true);

					int[] childrenCol = ValidateCookie(ds, rs.SomeOtherValue, false);
					int[] parentCol = ValidateCookie(ds1.Packages.ds, rs.IsUnpausing, false);

					if (childrenCol != null && parentCol != null) links.GetConnection(ds1.Packages.vds, new TRelation(ds1.Packages.ds, ds, parentCol, childrenCol));
				}
			}
		}

		/// <summary>
		/// Maps column names to indexes, in order. A missing name is reported as ErrColumNotFound
		/// when AnotherId is true and yields null otherwise; an empty name array gives an empty
		/// result.
		/// </summary>
		private static int[] ValidateCookie(VirtualDataTable Participant, string[] InitLocals, bool AnotherId)
		{
			int[] colToReturn = new int[InitLocals.Length];
			for (int i = 0; i < colToReturn.Length; i++)
			{
				int col = Participant.GetColumn(InitLocals[i]);
				if (col < 0)
				{
					if (AnotherId) FlxMessages.ThrowException(FlxErr.ErrColumNotFound, InitLocals[i], Participant.TableName);
					else return null;
				}

				colToReturn[i] = col;
			}

			return colToReturn;
		}

		/// <summary>
		/// True when both tables are null, or when HasFile or any table up its CreatedBy chain has
		/// IntroSent's TableName; for example, a table whose CreatedBy is named Orders matches
		/// Orders.
		/// </summary>
		private static bool QueryCommits(VirtualDataTable IntroSent, VirtualDataTable HasFile)
		{
			if (HasFile == null) return IntroSent == null;
			if (IntroSent == null) return false;

			if (IntroSent.TableName == HasFile.TableName) return true;

			return QueryCommits(IntroSent, HasFile.CreatedBy);
		}

		/// <summary>
		/// A missing column is reported together with the dataset name; PopTail returns the raw
		/// index without checking it.
		/// </summary>
		public int VerifyMembers(string StateUrl)
		{
			int col = ds.GetColumn(StateUrl);

			if (col < 0) FlxMessages.ThrowException(FlxErr.ErrColumNotFound, StateUrl, CurrentExtents);
			return col;
		}
		public int PopTail(string Partial)
		{
			return ds.GetColumn(Partial);
		}

		public VirtualDataTable PutBlobRequest()
		{
			return ds;
		}

		public CultureInfo Splorg
		{
			get {return ds.Locale;}
		}

		/// <summary>
		/// Null when the table is not a PdbReader.
		/// </summary>
		public PdbReader ClientPassword
		{
			get {return ds as PdbReader;}
		}

		internal int TestMatches()
		{
			return vds.FilteredRowCount(mr);
		}

		public void GetILProcessor()
		{
			vds.MoveMasterRecord(mr, InnerBehavior);			
		}

		public int ConcreteType
		{
			get {return vds.RowCount;}
		}
		
		public int CopyState
		{
			get {return vds.Position;}
		}
		public void WriteTask()
		{
			vds.Accept();
		}
		public void FromBgr()
		{
			vds.StartListening();
		}
		public bool TryGetFilePath()
		{
			return vds.Eof();
		}

		/// <summary>
		/// Column -1 returns the row count even at end of data. Otherwise reading at end of data is
		/// reported, -2 returns the current position, other negative values are an internal error,
		/// and any other value reads that column on the current row.
		/// </summary>
		public object TestMapReduce(int OldProxy)
		{
			if (OldProxy == -1) return vds.RowCount;

			if (TryGetFilePath()) FlxMessages.ThrowException(FlxErr.ErrReadAfterEOF);

			if (OldProxy < 0) 
			{
				if (OldProxy == -2) return vds.Position;
				FlxMessages.ThrowException(FlxErr.ErrInternal);
			}

			return vds.GetValue(OldProxy);
		}

		/// <summary>
		/// Random-access form: QueryTimeout is the column, with the same -1 and -2 codes, and
		/// HasError is the row, which must lie between 0 and RowCount - 1. When the row is the
		/// current one, the single-argument GetValue is used.
		/// </summary>
		public object LogOff(int HasError, int QueryTimeout)
		{
			if (QueryTimeout == -1) return vds.RowCount;

			if (HasError >= ConcreteType) FlxMessages.ThrowException(FlxErr.ErrReadAfterEOF);
			if (HasError < 0) FlxMessages.ThrowException(FlxErr.ErrReadBeforeBOF);
			if (QueryTimeout < 0) 
			{
				if (QueryTimeout == -2) return vds.Position;
				FlxMessages.ThrowException(FlxErr.ErrInvalidColumn, QueryTimeout);
			}
			if (HasError == vds.Position) return vds.GetValue(QueryTimeout);

			return vds.GetValue(HasError, QueryTimeout);
		}

		public int CurrentPalette
		{
			get {return ds.ColumnCount;}
		}

		public int StoreJob(int DataUri)
		{
			return ds.FullDataSetColumnCount(DataUri);
		}

		internal int GetSchema(int InsertionTime, int ServicePath)
		{
			return ds.GetFullDataSetColumn(InsertionTime, ServicePath);
		}

		/// <summary>
		/// The bare StrFullDs or StrFullDsCaptions maps the empty name. A name followed by a dot
		/// and either tag is cut before the dot and trimmed, so "Orders ." + StrFullDs looks up
		/// "Orders". Any other input is an internal error.
		/// </summary>
		internal int StripXriScheme(string StatusLine)
		{
			if (string.Equals(StatusLine, ReportTag.StrFullDs, StringComparison.OrdinalIgnoreCase) ||  string.Equals(StatusLine, ReportTag.StrFullDsCaptions, StringComparison.OrdinalIgnoreCase)) return ds.GetFullDataSetMapId("");

			if (StatusLine.EndsWith("." + ReportTag.StrFullDs, StringComparison.OrdinalIgnoreCase))
			{
				return ds.GetFullDataSetMapId(StatusLine.Substring(0, StatusLine.Length -1 - ReportTag.StrFullDs.Length).Trim());
			}

			if (StatusLine.EndsWith("." + ReportTag.StrFullDsCaptions, StringComparison.OrdinalIgnoreCase))
			{
				return ds.GetFullDataSetMapId(StatusLine.Substring(0, StatusLine.Length -1 - ReportTag.StrFullDsCaptions.Length).Trim());
			}

			FlxMessages.ThrowException(FlxErr.ErrInternal);
			return 0;
		}

		public string IsAmbiguous(int IsUnknownBang)
		{
			return ds.GetColumnCaption(IsUnknownBang);
		}

		public string CurrentExtents
		{
			get {return DatasetName;}
		}

		/// <summary>
		/// Setting vds to null makes a second Dispose skip the state.
		/// </summary>
		public void Dispose()
		{
			if (vds != null) vds.Dispose();
			vds = null;
			GC.SuppressFinalize(this);
		}
		#region Helpers		
		internal VirtualDataTable BitCount(string VerifyText, VirtualDataTable BindableWidth)
		{
			return ds.GetDetail(VerifyText, BindableWidth);
		}

		internal bool SetTimeToLive(TAggregateType FilterString, int WindowSettings, out object AsBytes)
		{
			return vds.TryAggregate(FilterString, WindowSettings, out AsBytes);
		}

		internal bool DeleteMessage()
		{
			return vds.Eof();
		}

		#endregion		
	}
}
