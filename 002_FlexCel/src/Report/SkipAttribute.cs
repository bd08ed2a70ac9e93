/*
 * Represents one node in a tree of report bands. Each band holds an optional data source, a parent
 * band, a hoisted band, a list of child bands, a working cell range and an untouched copy of the
 * range it was built with. The constructor registers the band in an owner list and may widen its
 * range to whole rows or whole columns, depending on its kind. Recursive walks push modes and
 * flags down through the children, while other walks climb the parent chain to test each source's
 * position. Offset helpers add up the row or column growth of flagged sibling bands, and the
 * release code disposes resources down the tree while honouring a per-band hold count.
 */
using System;

namespace FlexCel.Report
{
    internal class SkipAttribute : IComparable, HttpCookie
    {
        private Service2 source;
        /// <summary>
        /// Hold count read by SetDocumentId. While it is above zero, each call only decrements it
        /// and the band is not released.
        /// </summary>
        internal int WriteFloat;
        [FlexCel.Core.ArgbFunction]
        private SkipAttribute parentBand;
        [FlexCel.Core.ArgbFunction]
        private SkipAttribute hoistedBand;
        private SetMethod children;
        private FlexCel.Core.TXlsCellRange range;
        /// <summary>
        /// Unwidened copy of the constructor's range. CompareTo uses it to break ties when two
        /// working ranges are equal.
        /// </summary>
        private FlexCel.Core.TXlsCellRange originalRange;
        private MimeType kind;
        private string collectionName;
        private string label;
        private bool uriFormatText;
        internal SimpleList[] NFileSizeHigh;
        internal MySQLDelegate FileFlags;
        internal bool SuccessMode;
        internal int Alternatives;
        internal int InKeywordRole;
        internal int Friend;
        internal int Servers;
        internal CommandA Hseparator2;
        internal CommandA InputBindings;
        internal bool MonitorExit;
        internal int Match;
        internal bool TagSets;
        internal SkipAttribute NFileIndexHigh;
        internal bool NotFoundValue;
        internal int NoNamespace;

        /// <summary>
        /// Adds the band to ownerList before anything else. It then clones cellRange twice, so
        /// later edits to range leave both the caller's object and originalRange untouched. kind is
        /// assigned before the expansion test reads it through SecretKey. With expandRange set,
        /// TokenProvider and VersionString bands stretch to rows 1 through Max_Rows + 1, and
        /// HashVal and None bands stretch to columns 1 through Max_Columns + 1. Other kinds keep
        /// the given range. A null cellRange leaves both ranges null.
        /// </summary>
        internal SkipAttribute(ElementAuto ownerList, Service2 dataSource,
                      SkipAttribute parent, SkipAttribute hoisted,
                      FlexCel.Core.TXlsCellRange cellRange, string name,
                      MimeType bandKind, bool formatText,
                      string bandLabel, bool expandRange)
        {
            if (ownerList != null)
                ownerList.Add(this);

            this.source = dataSource;
            this.parentBand = parent;
            this.hoistedBand = hoisted;
            this.children = new SetMethod();
            this.kind = bandKind;
            this.collectionName = name;
            this.label = bandLabel;
            this.uriFormatText = formatText;
            if (cellRange != null)
            {
                this.range = (FlexCel.Core.TXlsCellRange)cellRange.Clone();
                this.originalRange = (FlexCel.Core.TXlsCellRange)cellRange.Clone();
                if (expandRange)
                {
                    if (SecretKey == MimeType.TokenProvider || SecretKey == MimeType.VersionString)
                    {
                        this.range.Top = 1;
                        this.range.Bottom = global::FlexCel.Core.FlxConsts.Max_Rows + 1;
                    }
                    if (SecretKey == MimeType.HashVal || SecretKey == MimeType.None)
                    {
                        this.range.Left = 1;
                        this.range.Right = global::FlexCel.Core.FlxConsts.Max_Columns + 1;
                    }
                }
            }
            else
            {
                this.originalRange = null;
                this.range = null;
            }
        }

        /// <summary>
        /// Uses the parent as the hoisted band as well.
        /// </summary>
        internal SkipAttribute(ElementAuto ownerList, Service2 dataSource,
                      SkipAttribute parent, FlexCel.Core.TXlsCellRange cellRange, string name,
                      MimeType bandKind, bool formatText,
                      string bandLabel, bool expandRange)
            : this(ownerList, dataSource, parent, parent, cellRange, name, bandKind, formatText, bandLabel, expandRange)
        {

        }

        internal Service2 HasStackTrace
        {
            get { return this.source; }
            set { this.source = value; }
        }

        /// <summary>
        /// Returns 1 when the band has no data source; otherwise returns the source's DisableCaches
        /// value.
        /// </summary>
        internal int Member5
        {
            get
            {
                if (this.HasStackTrace == null) return 1;
                return this.HasStackTrace.DisableCaches;
            }
        }

        /// <summary>
        /// Member5 minus Match, floored at 1. With Member5 at 5 and Match at 2 it gives 3; with
        /// Match at 7 the raw result of -2 becomes 1.
        /// </summary>
        internal int County
        {
            get
            {
                int temp = Member5 - Match;
                if (temp < 1) temp = 1;
                return temp;
            }
        }

        /// <summary>
        /// Acts only when the source has a RefireCount object. Each non-null band whose OnLabel
        /// equals FirstUpper overwrites GeneralUpper with a value built from that band's source.
        /// With several matches the last one in the array wins; with no match nothing changes.
        /// </summary>
        internal void FileNotFound(SkipAttribute[] bands)
        {
            if (this.HasStackTrace != null && this.HasStackTrace.RefireCount != null)
            {
                FuncUtil fun = this.HasStackTrace.RefireCount;
                for (int i = 0; i < bands.Length; i++)
                {
                    if (bands[i] == null) continue;
                    if (fun.FirstUpper == bands[i].OnLabel) fun.GeneralUpper = global::FlexCel.Report.MockDataRecord.TestOkOne(bands[i].HasStackTrace.SetWriteRole(), fun.DefaultBlendOp);
                }
            }
        }
		
		/// <summary>
		/// Adds amount to Alternatives. If there is a parent, it records the change on the parent's
		/// Hseparator2, which is created on first use at the parent's left column plus offset.
		/// AddBeforeSelf is the row counterpart, using Top, InKeywordRole and InputBindings.
		/// </summary>
		internal void EnsurePositive(int amount, int first, int second, int offset)
		{
			this.Alternatives += amount;
		
			
			if(this.FileSummaries != null)
			{
				if(this.FileSummaries.Hseparator2 == null)
					this.FileSummaries.Hseparator2 = new CommandA(this.FileSummaries.Indexes.Left + offset); 
				
				this.FileSummaries.Hseparator2.DoInitialize(first, second, amount);
			}
		}
		
		internal void AddBeforeSelf(int amount, int first, int second, int offset)
		{
			this.InKeywordRole += amount;
			if(this.FileSummaries != null)
			{
				if(this.FileSummaries.InputBindings == null)
					this.FileSummaries.InputBindings = new CommandA(this.FileSummaries.Indexes.Top + offset);

				this.FileSummaries.InputBindings.DoInitialize(first, second, amount);
			}
		}
		
		/// <summary>
		/// Calls IsKnownType on the band's own source even for Ace_key, which then ends the walk.
		/// Otherwise each child's source gets TriggerPaused before the child recurses. PrivateField
		/// is passed down as CharSetNotSpec, so descendants never receive PrivateField.
		/// </summary>
		internal void UpdateUser(CheckedExpr mode)
		{
		    if (HasStackTrace != null) HasStackTrace.IsKnownType();
		    if (mode == CheckedExpr.Ace_key) return;
			CheckedExpr ce = mode;
			if(mode == CheckedExpr.PrivateField) ce = CheckedExpr.CharSetNotSpec;
			int count = AddressExample.MinCount;

			for (int i = 0; i < count; i++)
			{
				Service2 os = AddressExample[i].HasStackTrace;
				if (os != null) os.TriggerPaused();
				this.AddressExample[i].UpdateUser(ce);
			}
		}

		/// <summary>
		/// Same walk as UpdateUser, but it starts with OnPreviewKeyUp on the band's own source and
		/// returns at once when there is no source. Children are still handled through UpdateUser,
		/// not through this method.
		/// </summary>
		internal void AlreadyTracked(CheckedExpr mode)
		{
            if (HasStackTrace == null) return;
            HasStackTrace.OnPreviewKeyUp();
			if(mode == CheckedExpr.Ace_key) return;
			CheckedExpr ce = mode;
			if(mode == CheckedExpr.PrivateField) ce = CheckedExpr.CharSetNotSpec;

			int count = AddressExample.MinCount;

			for (int i = 0; i < count; i++)
			{
				Service2 os = AddressExample[i].HasStackTrace;
				if (os != null) os.TriggerPaused();
				this.AddressExample[i].UpdateUser(ce);
			}
		}

		/// <summary>
		/// A band without a data source counts as true; otherwise the source's SetWeights decides.
		/// </summary>
		internal bool IListContains()
		{
			if (this.HasStackTrace == null) 
                return true;

			return this.HasStackTrace.SetWeights();
		}

		/// <summary>
		/// Sets SuccessMode on this band and then, depth first, on every descendant.
		/// </summary>
		internal void MatchStFld(bool value)
		{
			this.SuccessMode = value;
			
			if(this.AddressExample!=null)
				for(int i = this.AddressExample.MinCount - 1; i >= 0; i--)
					this.AddressExample[i].MatchStFld(value);
		}


        /// <summary>
        /// Working range, possibly widened by the constructor. The IndentXml, Signum, UrlReferrer
        /// and HasPInvokeInfo shortcuts read its Top, Left, Bottom and Right.
        /// </summary>
        internal FlexCel.Core.TXlsCellRange Indexes
        {
            get { return this.range; }
        }

        internal FlexCel.Core.TXlsCellRange ResolutionUsec
        {
            get { return this.originalRange; }
        }

        internal SkipAttribute FileSummaries
        {
            get { return this.parentBand; }
            set { this.parentBand = value; }
        }

        internal SkipAttribute HoistedReturn
        {
            get { return this.hoistedBand; }
            set { this.hoistedBand = value; }
        }

        internal SetMethod AddressExample
        {
            get { return this.children; }
        }

        internal MimeType SecretKey
        {
            get { return this.kind; }
            set { this.kind = value; }
        }

        internal bool UriFormatText
        {
            get { return this.uriFormatText; }
        }

        public string OnLabel
        {
            get { return this.label; }
            set { this.label = value; }
        }

        public string CollectionName
        {
            get { return this.collectionName; }
            set { this.collectionName = value; }
        }

        /// <summary>
        /// Casts other to SkipAttribute, so comparing with any other type throws. Working ranges
        /// decide first, and original ranges break ties.
        /// </summary>
        public int CompareTo(object other)
        {
            FlexCel.Core.TXlsCellRange otherRange = ((SkipAttribute)other).Indexes;
            int ret = CompareRanges(this.range, otherRange);
            if (ret != 0) return ret;
            FlexCel.Core.TXlsCellRange otherOriginalRange = ((SkipAttribute)other).ResolutionUsec;

            return CompareRanges(this.originalRange, otherOriginalRange);
        }

        /// <summary>
        /// Orders by Left and then Top ascending, then by Right and Bottom descending, so of two
        /// ranges with the same top-left corner the larger sorts first. For example, (Left 1, Top
        /// 1, Right 5, Bottom 5) against (1, 1, 3, 3) returns -1 at the Right test. Both arguments
        /// are dereferenced, so both ranges must be non-null.
        /// </summary>
        private static int CompareRanges(FlexCel.Core.TXlsCellRange first, FlexCel.Core.TXlsCellRange second)
        {
            if (first.Left < second.Left) return -1;
            if (first.Left > second.Left) return 1;
            if (first.Top < second.Top) return -1;
            if (first.Top > second.Top) return 1;
            if (first.Right > second.Right) return -1;
            if (first.Right < second.Right) return 1;
            if (first.Bottom > second.Bottom) return -1;
            if (first.Bottom < second.Bottom) return 1;
            return 0;
        }

        public int IndentXml { get { return this.Indexes.Top; } }
        public int Signum { get { return this.Indexes.Left; } }
        public int UrlReferrer { get { return this.Indexes.Bottom; } }
        public int HasPInvokeInfo { get { return this.Indexes.Right; } }


        /// <summary>
        /// While WriteFloat is positive, a call only uses up one hold. The call made with no holds
        /// left removes the band from ownerList, if it is there, and releases it together with its
        /// children.
        /// </summary>
        public void SetDocumentId(ElementAuto ownerList)
        {
            if (this.WriteFloat > 0)
            {
                --this.WriteFloat;
                return;
            }

            if (ownerList != null && ownerList.Contains(this)) ownerList.Remove(this);
            
            this.UpdateClient(ownerList, true);
        }

        /// <summary>
        /// Releases only this band's own resources. Children are left alone and no owner list is
        /// touched.
        /// </summary>
        public void KeyDown1()
        {
            this.UpdateClient(null, false);
        }


        /// <summary>
        /// Disposes the data source, each non-null NFileSizeHigh entry and FileFlags, then
        /// optionally the children, and finally suppresses finalization.
        /// </summary>
        private void UpdateClient(ElementAuto ownerList, bool doSons)
        {

          if (source != null) source.Dispose();
            if (NFileSizeHigh != null)
            {
                foreach (SimpleList sl in NFileSizeHigh) if (sl != null) sl.Dispose();
            }

          if (FileFlags != null) FileFlags.Dispose();
                
            if (doSons)
            {
            
                // With an owner list, children go through SetDocumentId so their own holds are
                // honoured. Otherwise each child is released with its whole subtree.
                int numSons = children.MinCount;
                for (int i = 0; i < numSons; i++)
                {
                    SkipAttribute son = children[i];
                    if (ownerList == null)
                        son.UpdateClient(null, true);
                    else
                        son.SetDocumentId(ownerList);
                }
                
                
            }

            System.GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Sums column growth over the children of the parent's NFileIndexHigh band that have
        /// NotFoundValue set and start left of column. Each one adds NoNamespace minus one, times
        /// its column count. NoNamespace 3 over a 2-column range adds 4, while NoNamespace 1 or 0
        /// adds nothing. Without a parent or an NFileIndexHigh band the result is 0.
        /// </summary>
        internal int PreWhen(int column)
        {
            if(this.FileSummaries == null) return 0;
            if(this.FileSummaries.NFileIndexHigh == null) return 0;

            int ReturnValue = 0;

            SetMethod c = this.FileSummaries.NFileIndexHigh.children;

            for(int i =0; i < c.MinCount; i++)
            {
                if (c[i].NotFoundValue && c[i].Signum < column)
                {
                    int routPath = c[i].NoNamespace;
                    if (routPath > 0) routPath--;
                    ReturnValue += routPath * c[i].Indexes.ColCount;
                }
            }

            return ReturnValue;
        }

        /// <summary>
        /// Same column sum as PreWhen, but taken over this band's own children instead of the
        /// parent's NFileIndexHigh band.
        /// </summary>
        internal int MethodTests(int column)
        {
            int ReturnValue = 0;

            for (int i = 0; i < this.children.MinCount; i++)
            {
                if (this.children[i].NotFoundValue && this.children[i].Signum < column)
                {
                    int routPath = this.children[i].NoNamespace;
                    if (routPath > 0) routPath--;
                    ReturnValue += routPath * this.children[i].Indexes.ColCount;
                }
            }

            return ReturnValue;
        }

        /// <summary>
        /// Row counterpart of PreWhen, but it adds NoNamespace as it stands for each flagged band
        /// starting above row. It does not subtract one or scale by height, so values 2 and 3 give
        /// 5.
        /// </summary>
        internal int GdkColorAlpha(int row)
        {
            if (this.FileSummaries == null) return 0;
            if (this.FileSummaries.NFileIndexHigh == null) return 0;

            int ReturnValue = 0;

            SetMethod c = this.FileSummaries.NFileIndexHigh.children;

            for (int i = 0; i < c.MinCount; i++)
            {
                if (c[i].NotFoundValue && c[i].IndentXml < row)
                {
                    ReturnValue += c[i].NoNamespace;
                }
            }

            return ReturnValue;

        }

        /// <summary>
        /// True when this band or any descendant has NFileIndexHigh set; the search stops at the
        /// first hit.
        /// </summary>
        internal bool WriteNull()
        {
            if (this.NFileIndexHigh != null) return true;

            for (int i = 0; i < this.children.MinCount; i++)
                if (this.children[i].WriteNull())
                    return true;

            return false;
        }

        /// <summary>
        /// Climbs from this band through every parent. Bands without a source are skipped, and any
        /// source whose CodeValue2 is not 0 makes the result false.
        /// </summary>
        internal bool AddCssAsset()
        {
            SkipAttribute curCallScope = this;
            while (curCallScope != null)
            {
                if (curCallScope.HasStackTrace != null && curCallScope.HasStackTrace.CodeValue2 != 0) return false;
                curCallScope = curCallScope.FileSummaries;
            }

            return true;
        }

        /// <summary>
        /// Same climb as AddCssAsset, but each source must have CodeValue2 equal to its band's
        /// Member5 minus one; with DisableCaches at 4, that means 3.
        /// </summary>
        internal bool BaseInvocation()
        {
            SkipAttribute curCallScope = this;
            while (curCallScope != null)
            {
                if (curCallScope.HasStackTrace != null && curCallScope.HasStackTrace.CodeValue2 != curCallScope.Member5 - 1) return false;
                curCallScope = curCallScope.FileSummaries;
            }

            return true;
        }


    }
}
