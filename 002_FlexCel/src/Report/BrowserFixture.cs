/*
 * Represents one band in a tree of report bands. Each band holds an optional data source, a cell
 * range, a parent, a data master and a list of child bands. CreateApp and TestIn step a band's own
 * data source, then call BinaryToHex on each child's source and recurse into that child, so
 * children follow their master's current record. CompareTo orders bands by range. Protect and
 * FormatLabel release the data source, the VisitedFile actions and Sizeof; Protect also releases
 * children and counts down GenericsOnly first.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Report
{
	#region BrowserFixture
	internal class BrowserFixture: IComparable, TcpService
	{
		#region Variables
		private HasBytes FDataSource;
		internal int GenericsOnly;
		[RefreshToken]private BrowserFixture FParent;
		[RefreshToken] private BrowserFixture FDataMaster;
		private TextboxHelper FChildren;
		private TXlsCellRange FCellRange;
		private TXlsCellRange FOriginalRange; //used to detect overlaps.
		private Instance2 FBandType;
		private string FName;
		private string FSourceName;
		private bool FFixedSize;
		internal EffectsActions[] VisitedFile;
		
		internal ThreeSettings Sizeof;
		internal bool Collection;

        internal int LoginName;
        internal int DeleteQuery;
        internal int StateLocked;
        internal int LaunchCount;
        internal OAuthToken IsImplicit;
        internal OAuthToken LastRealChar;
        internal bool TopLeftOffset;
        internal int IsCrossDomain;
		#endregion

		#region Constructors
		/// <summary>
		/// Registers the band in bandList first, when a list is given. FBandType is assigned before
		/// the expandRange check because IsChildContext reads that field. Both ranges start as
		/// clones of cellRange, and only FCellRange is widened afterwards.
		/// </summary>
		internal BrowserFixture(ValueParser bandList, HasBytes dataSource, BrowserFixture parent, BrowserFixture dataMaster, TXlsCellRange cellRange,
			string name, Instance2 bandType, bool fixedSize, string sourceName, bool expandRange) 
		{
            if (bandList != null)
            {
                bandList.Add(this);
            }
			
			FDataSource = dataSource;
			FParent = parent;
			FDataMaster = dataMaster;

			FChildren = new TextboxHelper();

			FBandType = bandType;
			FName = name;
			FSourceName = sourceName;
			FFixedSize = fixedSize;

			if (cellRange != null)
			{
				FCellRange = (TXlsCellRange)cellRange.Clone();
				FOriginalRange = (TXlsCellRange)cellRange.Clone();

				if (expandRange)
				{
					// For these two band types, the rows are widened to run from 1 to Max_Rows +
					// 1, keeping the original columns.
					if (IsChildContext == Instance2.ShardRouter || IsChildContext == Instance2.ResponseMock)
					{
						FCellRange.Top = 1;
						FCellRange.Bottom = FlxConsts.Max_Rows + 1;
					}

					// For these two band types, the columns are widened to run from 1 to
					// Max_Columns + 1. Only four band types are widened this way.
					if (IsChildContext == Instance2.IsJson || IsChildContext == Instance2.SitecoreProvider)
					{
						FCellRange.Left = 1;
						FCellRange.Right = FlxConsts.Max_Columns + 1;
					}
				}
			}
			else
			{
				FOriginalRange = null;
				FCellRange = null;
			}
		}


		/// <summary>
		/// Uses the parent band as the data master too.
		/// </summary>
		internal BrowserFixture(ValueParser bandList, HasBytes dataSource, BrowserFixture parent, TXlsCellRange cellRange, 
			string name, Instance2 bandType, bool fixedSize, string sourceName, bool expandRange) :
			this(bandList, dataSource, parent, parent, cellRange, name, bandType, fixedSize, sourceName, expandRange) 	
		{
		}
		#endregion

		internal HasBytes IsComplex
		{
			get
			{
				return FDataSource;
			}
			set
			{
				FDataSource = value;
			}
		}

		/// <summary>
		/// Gives the row count of the data source, or 1 when there is no source, so a band without
		/// data counts as a single record.
		/// </summary>
		internal int KeyContainer
		{
			get
			{
				if (IsComplex == null) return 1;
				return IsComplex.Chunks;
			}
		}

		/// <summary>
		/// Subtracts IsCrossDomain from KeyContainer and never returns less than 1. With 5 rows and
		/// IsCrossDomain 2 it returns 3; with IsCrossDomain 7 it returns 1.
		/// </summary>
		internal int CapturedScopes
		{
			get
			{
				int result = KeyContainer - IsCrossDomain;
				if (result < 1) result = 1;

				return result;
			}
		}

        
        /// <summary>
        /// Adds amount to LoginName. When there is a parent, it also records first, last and amount
        /// on the parent's IsImplicit token. That token is created lazily at the parent's range
        /// Left plus offset.
        /// </summary>
        internal void GetPerson(int amount, int first, int last, int offset)
        {
            LoginName += amount;

            if (Balance != null)
            {
                if (Balance.IsImplicit == null)
                {
                    Balance.IsImplicit = new OAuthToken(Balance.WrappedProxy.Left + offset);
                }

                Balance.IsImplicit.GetTypeName(first, last, amount);

            }
        }

        /// <summary>
        /// Mirrors GetPerson for rows: it updates DeleteQuery and the parent's LastRealChar token,
        /// which is anchored at the parent's range Top plus offset.
        /// </summary>
        internal void AsNamespaced(int amount, int first, int last, int offset)
        {
            DeleteQuery += amount; 
            if (Balance != null)
            {
                if (Balance.LastRealChar == null)
                {
                    Balance.LastRealChar = new OAuthToken(Balance.WrappedProxy.Top + offset);
                }

                Balance.LastRealChar.GetTypeName(first, last, amount);
            }
        }
        
		/// <summary>
		/// A mode of NoName touches only this band's own source. LPWStr is passed to children as
		/// AfterStop; every other mode passes down unchanged. Each child's source runs BinaryToHex,
		/// which moves its master record, before the recursion.
		/// </summary>
		internal void CreateApp(ExceptionJob moveMode)
		{
			if (IsComplex != null) IsComplex.GetTwoArgs();
			if (moveMode == ExceptionJob.NoName) return;

			ExceptionJob childMode = moveMode;
			if (moveMode == ExceptionJob.LPWStr) childMode = ExceptionJob.AfterStop;

			for (int i = 0; i < IsSecondary.RelativeUrl; i++)
			{
				HasBytes ds = IsSecondary[i].IsComplex;
				if (ds != null) ds.BinaryToHex();
				IsSecondary[i].CreateApp(childMode);
			}
		}

		/// <summary>
		/// Unlike CreateApp, this method returns before touching children when there is no data
		/// source. It calls ByteArrays on its own source, then handles children through CreateApp,
		/// not TestIn.
		/// </summary>
		internal void TestIn(ExceptionJob moveMode)
		{
			if (IsComplex == null) return;
			IsComplex.ByteArrays();
			if (moveMode == ExceptionJob.NoName) return;

			ExceptionJob childMode = moveMode;
			if (moveMode == ExceptionJob.LPWStr) childMode = ExceptionJob.AfterStop;

			for (int i = 0; i < IsSecondary.RelativeUrl; i++)
			{
				HasBytes ds = IsSecondary[i].IsComplex;
				if (ds != null) ds.BinaryToHex();
				IsSecondary[i].CreateApp(childMode);
			}
		}

		/// <summary>
		/// Returns true when there is no data source, so a band without data reads as finished.
		/// </summary>
		internal bool PreferConvert()
		{
			if (IsComplex == null) return true;
			return IsComplex.ToUInt32();
		}

		/// <summary>
		/// Sets Collection on this band and on every descendant, walking the children from last to
		/// first.
		/// </summary>
		internal void ClearDirtyFlag(bool value)
		{
			Collection = value;
			if (IsSecondary != null) for (int i = IsSecondary.RelativeUrl - 1; i >= 0; i--) IsSecondary[i].ClearDirtyFlag(value);
		}

		#region Properties
		internal TXlsCellRange WrappedProxy
		{
			get { return FCellRange; }
		}

		internal TXlsCellRange IsAnsiClass
		{
			get { return FOriginalRange; }
		}

		internal BrowserFixture Balance
		{
			get
			{
				return FParent;
			}
			set
			{
				FParent = value;
			}
		}

		internal BrowserFixture CanGet
		{
			get
			{
				return FDataMaster;
			}
			set
			{
				FDataMaster = value;
			}
		}

		internal TextboxHelper IsSecondary
		{
			get
			{
				return FChildren;
			}
		}

		internal Instance2 IsChildContext
		{
			get
			{
				return FBandType;
			}
			set
			{
				FBandType = value;
			}
		}

		internal bool StartPoint
		{
			get { return FFixedSize; }
		}

		public string ScrollOffset
		{
			get { return FSourceName; }
			set { FSourceName = value; }
		}

		public string AppSecret
		{
			get { return FName; }
			set { FName = value; }
		}
		#endregion

		#region IComparable Members
		/// <summary>
		/// The argument is cast to BrowserFixture, so any other type throws. Bands are compared by
		/// their current range first and by their original range only on a tie.
		/// </summary>
		public int CompareTo(object obj)
		{
			TXlsCellRange other1 = ((BrowserFixture)obj).WrappedProxy;
			int result = CompareRanges(FCellRange, other1);
			if (result != 0) return result;

			TXlsCellRange other2 = ((BrowserFixture)obj).IsAnsiClass;
			return CompareRanges(FOriginalRange, other2);
		}

		/// <summary>
		/// Sorts Left and Top ascending, then Right and Bottom descending, so the larger of two
		/// ranges sharing a top-left corner comes first. For example, A1:C3 against A1:B2 returns
		/// -1 at the Right check, because 3 is greater than 2.
		/// </summary>
		private static int CompareRanges(TXlsCellRange range1, TXlsCellRange range2)
		{
			if (range1.Left < range2.Left) return -1;
			if (range1.Left > range2.Left) return 1;

			if (range1.Top < range2.Top) return -1;
			if (range1.Top > range2.Top) return 1;

			if (range1.Right > range2.Right) return -1;
			if (range1.Right < range2.Right) return 1;

			if (range1.Bottom > range2.Bottom) return -1;
			if (range1.Bottom < range2.Bottom) return 1;

			return 0;
		}
		#endregion

		#region TcpService Members
		/// <summary>
		/// TotalBytes and FontSize expose the top row and left column of the current range;
		/// BundleObject sorts on them.
		/// </summary>
		public int TotalBytes
		{
			get { return WrappedProxy.Top; }
		}

		public int FontSize
		{
			get { return WrappedProxy.Left; }
		}

		/// <summary>
		/// Each unit of a positive GenericsOnly absorbs one call. Only a call that finds it at zero
		/// removes the band from bandList and disposes it together with its children.
		/// </summary>
		public void Protect(ValueParser bandList)
		{
			if (GenericsOnly > 0)
			{
				GenericsOnly--;
				return;
			}

			if (bandList != null)
			{
				if (bandList.Contains(this)) bandList.Remove(this);
			}
			
			DoDispose(bandList, true);
		}
		
		/// <summary>
		/// Releases this band's own resources but leaves its children and any band list untouched.
		/// </summary>
		public void FormatLabel()
		{
			DoDispose(null, false);
		}

		private void DoDispose(ValueParser bandList, bool disposeChildren)
		{
			if (FDataSource != null) FDataSource.Dispose();
			if (VisitedFile != null)
			{
				foreach (EffectsActions action in VisitedFile)
				{
					if (action != null) action.Dispose();
				}
			}

			if (Sizeof != null) Sizeof.Dispose();
			if (disposeChildren)
			{
				// When bandList is null, children are disposed directly and recursively, and their
				// GenericsOnly counters are ignored. Otherwise each child goes through Protect, so
				// its counter and its removal from the list apply.
				for (int i = 0; i < IsSecondary.RelativeUrl; i++)
				{
					BrowserFixture child = IsSecondary[i];
					if (bandList == null) child.DoDispose(null, true);
					else child.Protect(bandList);
				}
			}
			
			System.GC.SuppressFinalize(this);
		}
		#endregion
	}
	#endregion
}
