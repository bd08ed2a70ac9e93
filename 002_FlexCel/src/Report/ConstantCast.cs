/*
 * Models a tree of nodes, each tied to an optional data source, a parent link, an ordered list of
 * child nodes and two copies of a cell range, one of which may be widened to whole rows or
 * columns. Nodes sort by position through CompareTo. RandomLock and Written1 accumulate counts
 * that are also forwarded to the parent's headers. Record moves and listening cascade down through
 * the children, while position checks walk up the parent chain. Disposal can be deferred through
 * NextBehavior and otherwise releases the data source, the helpers and, optionally, every
 * descendant.
 */
using System;
using System.Collections.Generic;

using FlexCel.Core;
using FlexCel.Render;


namespace FlexCel.Report
{
	internal class ConstantCast : IComparable, MefHelper
	{
		#region Variables
		/// <summary>
		/// Data source of this node; when null, the row count reads as 1 and record operations are
		/// skipped.
		/// </summary>
		private XunitHelper marcaPapel;
		/// <summary>
		/// Number of ParseWith calls to absorb before the node is really disposed.
		/// </summary>
		internal int NextBehavior;
		[WeakRef]
		private ConstantCast gePngW;
		[WeakRef]
		private ConstantCast kingOfStars;
		private readonly XshdImport medioMedioNumO;
		/// <summary>
		/// Copy of the cell range that the constructor may widen; it drives sorting, the position
		/// properties and the header offsets.
		/// </summary>
		private readonly TXlsCellRange marcaPapelCincoH;
		/// <summary>
		/// Unwidened copy of the cell range, compared only when the widened ranges tie.
		/// </summary>
		private readonly TXlsCellRange marcaPapelCincoV;
		private ParserState orientationPortrait;
		private string sobreOp;
		private string predOpParser;
		private readonly bool varPeriod;
		internal FakePolicy[] RestartService;
		internal AlbumCase CurToken;
		internal VersionCommand KeyField;
		internal bool Bookmarks;
		internal int RandomLock;
		internal int Written1;
		internal int ServerProxy;
		internal int HostBrowser;
		internal int AdditionRole;
		internal MessageHeader DwReserved0;
		internal MessageHeader Ensures;
		internal bool OutVar;
		internal int AskForContent;
		internal bool FirstUpper;
		[WeakRef]
		internal ConstantCast Reject;
		internal bool Thing;
		internal int Deflate;
		#endregion

		#region Constructors
		internal ConstantCast(LayerActions list, XunitHelper dataSource, ConstantCast parent, ConstantCast lockParent, TXlsCellRange cellRange, string name, ParserState mode, bool responses, string tableName, bool expandRange)
		{
			if (list != null) list.Add(this);

			marcaPapel = dataSource;
			gePngW = parent;
			kingOfStars = lockParent;
			medioMedioNumO = new XshdImport();
			orientationPortrait = mode;
			sobreOp = name;
			predOpParser = tableName;
			varPeriod = responses;

			// Each range is its own clone, so widening one leaves the caller's range and the other
			// copy unchanged.
			if (cellRange != null)
			{
				marcaPapelCincoH = (TXlsCellRange)cellRange.Clone();
				marcaPapelCincoV = (TXlsCellRange)cellRange.Clone();
				if (expandRange)
				{
					// NumberToTake reads orientationPortrait, which is assigned above, so mode
					// must be stored before this check. NotSet or KeyboardId widens the rows to 1
					// through Max_Rows + 1; Hash2 or 0 widens the columns in the same way.
					if (NumberToTake == ParserState.NotSet || NumberToTake == ParserState.KeyboardId)
					{
						marcaPapelCincoH.Top = 1;
						marcaPapelCincoH.Bottom = FlxConsts.Max_Rows + 1;
					}
					if (NumberToTake == ParserState.Hash2 || NumberToTake == 0)
					{
						marcaPapelCincoH.Left = 1;
						marcaPapelCincoH.Right = FlxConsts.Max_Columns + 1;
					}
				}
			}
			else
			{
				marcaPapelCincoV = null;
				marcaPapelCincoH = null;
			}
		}

		internal ConstantCast(LayerActions list, XunitHelper dataSource, ConstantCast parent, TXlsCellRange cellRange, string name, ParserState mode, bool responses, string tableName, bool expandRange)
			: this(list, dataSource, parent, parent, cellRange, name, mode, responses, tableName, expandRange)
		{
		}
		#endregion

		#region Static functions
		/// <summary>
		/// Orders by Left, then by Top ascending, then by Right and Bottom descending, so the
		/// larger of two ranges that share a top-left corner sorts first. For example, Left 1, Top
		/// 1, Right 5 comes before Left 1, Top 1, Right 3. A null range sorts before any non-null
		/// one.
		/// </summary>
		private static int Compare(TXlsCellRange lhs, TXlsCellRange rhs)
		{
			if (object.ReferenceEquals(lhs, rhs)) return 0;
			if (lhs == null) return -1;
			if (rhs == null) return 1;

			if (lhs.Left < rhs.Left) return -1;
			if (lhs.Left > rhs.Left) return 1;

			if (lhs.Top < rhs.Top) return -1;
			if (lhs.Top > rhs.Top) return 1;

			if (lhs.Right > rhs.Right) return -1;
			if (lhs.Right < rhs.Right) return 1;

			if (lhs.Bottom > rhs.Bottom) return -1;
			if (lhs.Bottom < rhs.Bottom) return 1;

			return 0;
		}
		#endregion

		#region Properties
		/// <summary>
		/// Applies only when this node's table is a PdbReader. For each non-null item whose
		/// ServerUrl equals ReaderSettings, sets Unreachable502 from that item's filtered row count
		/// and Navigators; a later match overwrites an earlier one.
		/// </summary>
		internal void ResetSelection(ConstantCast[] items)
		{
			if (Packages == null || Packages.ClientPassword == null) return;
			PdbReader idt = Packages.ClientPassword;

			for (int i = 0; i < items.Length; i++)
			{
				if (items[i] != null && idt.ReaderSettings == items[i].ServerUrl)
				{
					idt.Unreachable502 = AppBase.ListQueuesImpl(items[i].Packages.TestMatches(), idt.Navigators);
				}
			}
		}
		internal XunitHelper Packages
		{
			get
			{
				return marcaPapel;
			}
			set
			{
				marcaPapel = value;
			}
		}

		internal int DisposeCalled
		{
			get 
			{
				if (Packages == null) return 1;
				return Packages.ConcreteType; 
			}
		}

		/// <summary>
		/// Row count minus AskForContent, never below 1: with 5 rows and AskForContent 7, the
		/// result -2 becomes 1.
		/// </summary>
		internal int AreChanged
		{
			get 
			{
				int iFromIdg = DisposeCalled - AskForContent;
				if (iFromIdg < 1) iFromIdg = 1;
				return iFromIdg;
			}
		}

		/// <summary>
		/// The header is created on the first call, starting at the widened Left plus Range; later
		/// calls reuse it and ignore Range. Number is passed last to FulfillAsync.
		/// </summary>
		internal void SelectEmail(int Number, int Attributes, int NumVal, int Range)
		{
            if (DwReserved0 == null)
            {
                DwReserved0 = new MessageHeader(WatermarkText.Left + Range);
            }
            DwReserved0.FulfillAsync(Attributes, NumVal, Number);
		}

        /// <summary>
        /// Adds InsertCount to RandomLock, then passes all four values to the parent's SelectEmail;
        /// a root node only updates its counter.
        /// </summary>
        internal void LoadInputFile(int InsertCount, int InsertOrder, int DeleteCount, int DeleteOrder)
		{
			RandomLock += InsertCount;

			if (FriendlyDate != null)
			{
				FriendlyDate.SelectEmail(InsertCount, InsertOrder, DeleteCount, DeleteOrder);
			}
		}

        /// <summary>
        /// Counterpart of SelectEmail on Ensures, offset from the widened Top plus DeleteOrder.
        /// </summary>
        internal void ToXmlString(int Field, int InsertOrder, int DeleteCount, int DeleteOrder)
		{
            if (Ensures == null)
            {
                Ensures = new MessageHeader(WatermarkText.Top + DeleteOrder);
            }
            Ensures.FulfillAsync(InsertOrder, DeleteCount, Field);
		}

		/// <summary>
		/// Counterpart of LoadInputFile: adds to Written1 and forwards to the parent's ToXmlString.
		/// </summary>
		internal void TestBadUpdate(int InsertCount, int InsertCol, int DeleteCount, int DeleteCol)
		{
			Written1 += InsertCount;
			 
			if (FriendlyDate != null)
			{
				FriendlyDate.ToXmlString(InsertCount, InsertCol, DeleteCount, DeleteCol);
			}
		}

		/// <summary>
		/// Accepts the current record, then, unless NotifyActivity is 0, moves each child's master
		/// record and recurses. OctalInteger reaches children as SetMethod, so only this first
		/// level ever sees OctalInteger.
		/// </summary>
		internal void PerformCopy(SimpleObjectC NotifyActivity)
		{
			if (Packages != null) Packages.WriteTask();

			if (NotifyActivity == 0) return;

			SimpleObjectC FullCode = NotifyActivity;
			if (NotifyActivity == SimpleObjectC.OctalInteger) FullCode = SimpleObjectC.SetMethod;
			for (int i = 0; i < MaximumValue.CodeValue1;i++)
			{
				XunitHelper ODS = MaximumValue[i].Packages;

				if (ODS != null) ODS.GetILProcessor();

				MaximumValue[i].PerformCopy(FullCode);
			}
		}
		
		/// <summary>
		/// Starts listening on this node's own source and returns early when there is none;
		/// children are then handled by PerformCopy, not by GetToken.
		/// </summary>
		internal void GetToken(SimpleObjectC NotifyActivity)
		{
			if (Packages == null) return;
			Packages.FromBgr();

			if (NotifyActivity == 0) return;

			SimpleObjectC FullCode = NotifyActivity;
			if (NotifyActivity == SimpleObjectC.OctalInteger) FullCode = SimpleObjectC.SetMethod;
			for (int i = 0; i < MaximumValue.CodeValue1;i++)
			{
				XunitHelper ODS = MaximumValue[i].Packages;

				if (ODS != null) ODS.GetILProcessor();

				MaximumValue[i].PerformCopy(FullCode);
			}
		}

		/// <summary>
		/// A node without a data source counts as being at end of data.
		/// </summary>
		internal bool ReadElementEnd()
		{
			if (Packages == null) return true;
			return Packages.TryGetFilePath();
		}

		/// <summary>
		/// Sets Bookmarks on this node and on every descendant, visiting children from last to
		/// first.
		/// </summary>
		internal void VerifyAccess(bool DesignMode)
		{
			Bookmarks = DesignMode;

			if (MaximumValue != null)
			{
				for (int i = MaximumValue.CodeValue1 - 1; i >= 0; i--)
				{
					MaximumValue[i].VerifyAccess(DesignMode);
				}
			}
		}

        /// <summary>
        /// Widened range; null when the node was built without a cell range.
        /// </summary>
        internal TXlsCellRange WatermarkText
		{
			get {return marcaPapelCincoH; }
		}
		
        internal TXlsCellRange AsBsonArray
		{
			get { return marcaPapelCincoV; }
		}
	
		internal ConstantCast FriendlyDate
		{
			get {return gePngW;}
			set {gePngW = value;}
		}

		internal ConstantCast LockHandler
		{
			get {return kingOfStars;}
			set {kingOfStars = value;}
		}

		internal XshdImport MaximumValue
		{
			get {return medioMedioNumO;}
		}
		
		internal ParserState NumberToTake
		{
			get {return orientationPortrait;}
			set {orientationPortrait = value;}
		}

		internal bool Responses
		{
			get {return varPeriod;}
		}

		public string ServerUrl
		{
			get {return predOpParser; }
			set {predOpParser = value;}
		}

		public string Jobgroup
		{
			get {return sobreOp;}
			set {sobreOp = value;}
		}
		#endregion

		#region generic IComparable
		//Allows to sort datasets by position, so we can check for recursions.
		//datasets should not overlap on a valid layout, so this is simple.
		public int CompareTo(object obj)
		{
			// A null argument or one that is not a ConstantCast sorts before this node; otherwise
			// the widened ranges decide, and the unwidened ranges break ties.
			ConstantCast item = obj as ConstantCast;
			if (item == null) return 1;

			TXlsCellRange rowsrange = item.WatermarkText;
			int opt = Compare(marcaPapelCincoH, rowsrange);
			if (opt != 0) return opt;

			TXlsCellRange colsrange = item.AsBsonArray;
			return Compare(marcaPapelCincoV, colsrange);
		}
		#endregion

		/// <summary>
		/// Top, Left, Bottom and Right of the widened range; MongoUrl and the sums below read
		/// these.
		/// </summary>
		public int Bootstrapper
		{
			get {return marcaPapelCincoH.Top;}
		}

		public int IsInt32
		{
			get { return marcaPapelCincoH.Left; }
		}

		public int IsReuseSlot
		{
			get { return marcaPapelCincoH.Bottom; }
		}

		public int PostalCode
		{
			get { return marcaPapelCincoH.Right; }
		}

		/// <summary>
		/// While NextBehavior is positive, each call only decrements it. With NextBehavior 2, the
		/// first two calls return and the third removes the node from the list and disposes it,
		/// passing the list on to the children so their own counters apply.
		/// </summary>
		public void ParseWith(LayerActions AsecondEncoding)
		{
			if (NextBehavior > 0)
			{
				NextBehavior--;
				return;
			}

			if (AsecondEncoding != null && AsecondEncoding.Contains(this))
			{
				AsecondEncoding.Remove(this);
			}
	
			AlreadyTracked (AsecondEncoding, true);
		}

		/// <summary>
		/// Releases only this node's own resources; the children and any list membership are left
		/// alone.
		/// </summary>
		public void GetPercentile()
		{
			AlreadyTracked(null, false);
		}

		/// <summary>
		/// Disposes the data source, every non-null FakePolicy, CurToken and KeyField. With AllOK
		/// the children follow: without a list they are disposed at once, whatever their
		/// NextBehavior; with a list they go through ParseWith.
		/// </summary>
		private void AlreadyTracked(LayerActions DataSource, bool AllOK)
		{
			if (marcaPapel != null) marcaPapel.Dispose();

			if (RestartService != null)
			{
				foreach (FakePolicy cr in RestartService)
				{
					if (cr != null) cr.Dispose();
				}
			}
			if (CurToken != null) CurToken.Dispose();
			if (KeyField != null) KeyField.Dispose();

			if (AllOK)
			{
				for (int i = 0; i < MaximumValue.CodeValue1; i++)
				{
					ConstantCast sr = MaximumValue[i];
					if (DataSource == null)
					{
						sr.AlreadyTracked(null, true);
					}
					else
					{
						sr.ParseWith(DataSource);
					}
				}
			}
			
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Returns 0 without a parent or a Reject. Otherwise sums, over the children of the
		/// parent's Reject whose Thing is set and whose Left is below GroupingSettings, (Deflate -
		/// 1, not below 0) times the column count: Deflate 3 with 4 columns adds 8, and Deflate 0
		/// or 1 adds 0.
		/// </summary>
		internal int CopyDatabase(int GroupingSettings)
		{
			if (gePngW == null || gePngW.Reject == null) return 0;

			int TotalCount = 0;

			XshdImport sd = gePngW.Reject.MaximumValue;
			for (int i = 0; i < sd.CodeValue1; i++)
			{
				if (sd[i].Thing && sd[i].IsInt32 < GroupingSettings) 
				{
					int groupLevel = sd[i].Deflate;
					if (groupLevel > 0) groupLevel --;


					TotalCount += groupLevel * sd[i].WatermarkText.ColCount;
				}
			}
			return TotalCount;
		}

		/// <summary>
		/// Same sum as CopyDatabase, taken over this node's own children.
		/// </summary>
		internal int WriteItems(int ParseInt)
		{
			int TotalCount = 0;
			for (int i = 0; i < MaximumValue.CodeValue1; i++)
			{
					if (MaximumValue[i].Thing && MaximumValue[i].IsInt32 < ParseInt) 
					{
						int groupLevel = MaximumValue[i].Deflate;
						if (groupLevel > 0) groupLevel --;
						TotalCount += groupLevel * MaximumValue[i].WatermarkText.ColCount;
					}
			}
			return TotalCount;
		}

		/// <summary>
		/// Sums Deflate, without reducing it, for the parent's Reject children whose Thing is set
		/// and whose Top is below Timeout.
		/// </summary>
		internal int DeleteObject(int Timeout)
		{
			if (gePngW == null || gePngW.Reject == null) return 0;

			int TotalCount = 0;

			XshdImport sd = gePngW.Reject.MaximumValue;

			for (int i = 0; i < sd.CodeValue1; i++)
			{
				if (sd[i].Thing && sd[i].Bootstrapper < Timeout) TotalCount += sd[i].Deflate;
			}

			return TotalCount;
		}

		/// <summary>
		/// Depth-first search of this subtree, this node included, for any node with Reject set.
		/// </summary>
		internal bool ExecuteHook()
		{
			if (Reject != null) return true;

			for (int i = 0; i < MaximumValue.CodeValue1;i++)
			{
				if (MaximumValue[i].ExecuteHook()) return true;
			}
			return false;
		}

		/// <summary>
		/// True only when every node from here up the parent chain that has a data source is at
		/// position 0; nodes without one are skipped.
		/// </summary>
		internal bool IsEolChar()
		{
			for (ConstantCast isr = this; isr != null; isr = isr.gePngW)
			{
				if (isr.Packages != null && isr.Packages.CopyState != 0) return false;
			}
			return true;
		}

		/// <summary>
		/// Like IsEolChar, but each data source must be on its last row, at position RowCount - 1.
		/// </summary>
		internal bool ToDocument()
		{
			for (ConstantCast isr = this; isr != null; isr = isr.gePngW)
			{
				if (isr.Packages != null && isr.Packages.CopyState != isr.DisposeCalled - 1) return false;
			}
			return true;
		}
	}
}
