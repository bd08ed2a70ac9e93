/*
 * Models a tree of report bands over worksheet cell ranges and the data sources that drive them.
 * Each Sprite keeps two copies of its range, a link to its master band, a list of detail bands
 * (CV_DISCARDED) and an optional HostArg. HostArg builds its table state from the master-detail
 * links it finds by walking the master chain outward. Movement and reset calls (GetSetMethod,
 * TypeSupported) run from a band down through its details, while checks such as AsyncStepOut and
 * BeginAsync walk up through its masters. A band, when disposed, releases its source, field
 * wrappers and value caches, and it can also release its details.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Globalization;

using System.Linq;
using FlexCel.Core;
using FlexCel.Render;
using System.Reflection;
using FlexCel.XlsAdapter;

#pragma warning disable 1591

namespace FlexCel.Report
{
    #region ObjectData
    /// <summary>
    /// Set of bands. A Sprite constructor given a non-null set adds the new band to it, and
    /// GetLines2 removes a band from it before disposing that band.
    /// </summary>
    class ObjectData:HashSet<Sprite>
    {
        internal static ObjectData GetStaticName(FlexCelReport report)
        {
            // A null report yields null, and the Sprite constructors and GetLines2 both accept a
            // null set and skip it.
            if (report == null) return null;
            return report.LastBottom;
        }
    }
    #endregion

    #region Sprite

    /// <summary>
    /// Node of the band tree. It holds a working cell range and an untouched original, its master
    /// and data master, its detail list and an optional data source. Bands sort by range through
    /// CompareTo, and they expose their working corners through AttributeRoute.
    /// </summary>
    class Sprite:IComparable, AttributeRoute
    {

        #region Variables
        /// <summary>
        /// Value cache keyed by rich strings. It is disposed with the band, and that also disposes
        /// each stored value.
        /// </summary>
        internal Predicate DelayInMs;
        /// <summary>
        /// List of hyperlink/value entries owned by the band and disposed in DisposeBand.
        /// </summary>
        internal HttpEndSend RootUsingScope;
        internal bool AliasKeyword;

        /// <summary>
        /// Field wrappers disposed one by one in DisposeBand; null entries are skipped.
        /// </summary>
        internal FieldsWrapper[] ScrollExtent;

        private HostArg dataSource;
        /// <summary>
        /// Subtracted from the source row count in Acknowledged.
        /// </summary>
        internal int JavaLegacy;
        /// <summary>
        /// Running total of the counts passed to WriteToBuffer.
        /// </summary>
        internal int Projection;
        /// <summary>
        /// Running total of the counts passed to AsInsert.
        /// </summary>
        internal int TwoFactor;
        /// <summary>
        /// Release counter. While it is positive, each GetLines2 call decrements it instead of
        /// disposing the band.
        /// </summary>
        internal int FullText;
        internal int CurPos;
        internal int Signaled;
        internal int Visuals;






        internal bool OnDispose;

        /// <summary>
        /// When set on this band or any descendant, ToBsonDocument returns true. ResetColor and
        /// SetKeepTemp read the details of the master's MdFinal.
        /// </summary>
        [ScriptPack]
        internal Sprite MdFinal;


        /// <summary>
        /// Parent link. AsyncStepOut, BeginAsync, the HostArg constructor and the
        /// WriteToBuffer/AsInsert propagation all follow it.
        /// </summary>
        [ScriptPack]
        Sprite masterBand;

        /// <summary>
        /// Set equal to the master by the shorter constructor.
        /// </summary>
        [ScriptPack]
        Sprite dataMasterBand;
        /// <summary>
        /// Created empty in the constructor and never replaced, so ResizeWithGrip is never null.
        /// </summary>
        private readonly CV_DISCARDED detailBands;
        GlowBlendOp bandType;
        private string bandCaption;
        private string bandName;


        internal bool TheEncoding;
        /// <summary>
        /// Copy count read by ResetColor, ExtractIconEx and SetKeepTemp.
        /// </summary>
        internal int MaxCopyTime;

        /// <summary>
        /// Working range. In full-range mode the constructor may widen it to whole rows or whole
        /// columns.
        /// </summary>
        private readonly TXlsCellRange cellRange;
        /// <summary>
        /// The range exactly as given, kept for tie-breaking in CompareTo.
        /// </summary>
        private readonly TXlsCellRange originalRange;

        /// <summary>
        /// Only details with this flag set are counted by ResetColor, ExtractIconEx and
        /// SetKeepTemp.
        /// </summary>
        internal bool XapUri;
        readonly bool fixedBand;
        /// <summary>
        /// Created lazily by RotateImageCCW, anchored at the band's left column plus an offset.
        /// </summary>
        internal AttributeBlock PicasaWeb;
        /// <summary>
        /// Created lazily by GetPixelSize, anchored at the band's top row plus an offset.
        /// </summary>
        internal AttributeBlock StartXPos;


        #endregion

        #region Constructor
#pragma warning disable 618 //obsolete
        internal Sprite(ObjectData bandList, HostArg aDataSource, Sprite aMasterBand, Sprite aDataMasterBand, TXlsCellRange range, string caption, GlowBlendOp aBandType, bool isFixed, string name, 
            bool fullRange)
        {

            // The band registers itself before any other field is set, so the set holds it even
            // when the later steps are skipped.
            if (bandList != null) bandList.Add(this);
            dataSource = aDataSource;
            masterBand = aMasterBand;
            dataMasterBand = aDataMasterBand;
            detailBands = new CV_DISCARDED();

            bandType = aBandType;
            bandCaption = caption;
            bandName = name;
            fixedBand = isFixed;


            if (range != null)
            {
                // Both ranges are clones, so widening cellRange leaves originalRange and the
                // caller's range unchanged.
                cellRange = (TXlsCellRange)range.Clone();
                originalRange = (TXlsCellRange)range.Clone();
                // AllStreams reads bandType, which was assigned above, so that assignment must
                // come first. Example: Top 5, Bottom 7 with type SetterCache becomes Top 1, Bottom
                // Max_Rows+1, with Left and Right unchanged and originalRange still 5..7.
                if (fullRange)
                {
                    if (AllStreams == GlowBlendOp.SetterCache || AllStreams == GlowBlendOp.ActiveLocation)
                    {
                        cellRange.Top = 1;
                        cellRange.Bottom = FlxConsts.Max_Rows + 1;
                    }
                    if (AllStreams == GlowBlendOp.Todoist || AllStreams == GlowBlendOp.Xmp)
                    {
                        cellRange.Left = 1;
                        cellRange.Right = FlxConsts.Max_Columns + 1;
                    }
                }
            }
            else
            {
                // With no range both copies stay null. CompareTo, the AttributeRoute members and
                // the offset methods read TimeHours, so they need a band that has a range.
                originalRange = null;
                cellRange = null;
            }

        }

        /// <summary>
        /// Uses the master band as the data master too.
        /// </summary>
        internal Sprite(ObjectData bandList, HostArg aDataSource, Sprite aMasterBand, TXlsCellRange range, string caption, GlowBlendOp aBandType, bool isFixed, string name, bool fullRange):
            this(bandList, aDataSource, aMasterBand, aMasterBand, range, caption, aBandType, isFixed, name, fullRange)
        {
        }
#pragma warning restore 618 //obsolete

        #endregion

        #region Public Properties
        internal HostArg HasEvents
        {
            get
            {
                return dataSource;
            }
            set
            {
                dataSource = value;
            }
        }

        /// <summary>
        /// With no data source, a band counts as one row.
        /// </summary>
        internal int JobStoreType
        {
            get
            {
                // Returns 1 when there is no data source.
                if (HasEvents == null) return 1;
                return HasEvents.CorProcess;
            }
        }

        /// <summary>
        /// Row count minus JavaLegacy, never below 1. Example: 10 rows with JavaLegacy 3 gives 7;
        /// with JavaLegacy 12 it gives -2, which is raised to 1.
        /// </summary>
        internal int Acknowledged
        {
            get
            {
                int p = JobStoreType - JavaLegacy;
                if (p < 1) p = 1;
                return p;
            }
        }

        /// <summary>
        /// Works only when the data table is a LayerPosition. Each non-null parent whose IndexCount
        /// equals c.HexChars sets c.File3 from that parent's filtered row count, and a later match
        /// overwrites an earlier one. A matching parent must have a data source.
        /// </summary>
        internal void AsInt32(Sprite[] parents)
        {
            if (HasEvents == null || HasEvents.CodeColumn == null) return;
            LayerPosition c = HasEvents.CodeColumn;

            for (int i = 0; i < parents.Length; i++)
            {
                if (parents[i] != null && c.HexChars == parents[i].IndexCount)
                {
                    c.File3 = TextMessage.GetNextLarger(parents[i].HasEvents.BuildCreator(), c.NonDBFile);
                }
              
            }
        }

        /// <summary>
        /// The argument order changes on the way to OnRowDeleting: (position, size, count).
        /// </summary>
        internal void RotateImageCCW(int count, int position, int size, int offset)
        {
            if (PicasaWeb == null) PicasaWeb = new AttributeBlock(TimeHours.Left + offset);
            PicasaWeb.OnRowDeleting(position, size, count);
        }
             
        /// <summary>
        /// Adds the count here and forwards it only to the direct master's column block, not
        /// further up.
        /// </summary>
        internal void WriteToBuffer(int count, int position, int size, int offset)
        {
            Projection += count;
            if (DateTimeValue != null) DateTimeValue.RotateImageCCW(count, position, size, offset);
        }

        /// <summary>
        /// Row counterpart of RotateImageCCW, anchored at Top instead of Left.
        /// </summary>
        internal void GetPixelSize(int count, int position, int size, int offset)
        {
            if (StartXPos == null) StartXPos = new AttributeBlock(TimeHours.Top + offset);
            StartXPos.OnRowDeleting(position, size, count);
        }
        
        /// <summary>
        /// Adds the count here and forwards it only to the direct master's row block.
        /// </summary>
        internal void AsInsert(int count, int position, int size, int offset)
        {
            TwoFactor += count;
            if (DateTimeValue != null) DateTimeValue.GetPixelSize(count, position, size, offset);
        }
        
        /// <summary>
        /// Resets this band's source first. Then, unless the mode is None, it moves each detail's
        /// source to the current master record (GenResult) and recurses. Binding is passed down as
        /// OPERATOR, so only the top call sees Binding. Within each detail, the recursion resets
        /// the source after GenResult has moved it.
        /// </summary>
        internal void GetSetMethod(BsonMinKey moveMode)
        {
            if (HasEvents != null) HasEvents.CreateRequest();
            if (moveMode == BsonMinKey.None) return;
            BsonMinKey childMode = moveMode;
            if (moveMode == BsonMinKey.Binding) childMode = BsonMinKey.OPERATOR;


            for (int i = 0; i < ResizeWithGrip.IsUnicodeClass; i++)
            {
                HostArg childSource = ResizeWithGrip[i].HasEvents;
                if (childSource != null) childSource.GenResult();
                ResizeWithGrip[i].GetSetMethod(childMode);
            }

        }
              
        /// <summary>
        /// Unlike GetSetMethod, it applies modifiers rather than resetting, and a band with no
        /// source returns before its details are touched. The details themselves are then handled
        /// through GetSetMethod.
        /// </summary>
        internal void TypeSupported(BsonMinKey moveMode)
        {
            if (HasEvents == null) return;
            HasEvents.FileTouched();
            if (moveMode == BsonMinKey.None) return;
            BsonMinKey childMode = moveMode;
            if (moveMode == BsonMinKey.Binding) childMode = BsonMinKey.OPERATOR;

            for (int i = 0; i < ResizeWithGrip.IsUnicodeClass; i++)
            {
                HostArg childSource = ResizeWithGrip[i].HasEvents;
                if (childSource != null) childSource.GenResult();
                ResizeWithGrip[i].GetSetMethod(childMode);
            }
        }

        /// <summary>
        /// A band with no source counts as already at end.
        /// </summary>
        internal bool SkipName()
        {
            if (HasEvents == null) return true;
            return HasEvents.GetPeopleAsync();
        }  

        /// <summary>
        /// Sets the flag on the whole subtree, visiting details from last to first.
        /// </summary>
        internal void ShouldBe(bool value)
        {
            AliasKeyword = value;
            if (ResizeWithGrip != null)
                for (int i = ResizeWithGrip.IsUnicodeClass - 1; i >= 0; i--)
                    ResizeWithGrip[i].ShouldBe(value);
        }

        internal TXlsCellRange TimeHours
        {
            get
            {
                return cellRange;
            }
        }
        internal TXlsCellRange UriToNameData
        {
            get
            {
                return originalRange;
            }
        }

        internal Sprite DateTimeValue
        {
            get
            {
                return masterBand;
            }
            set
            {
                masterBand = value;
            }
        }

        internal Sprite RequestDate
        {
            get
            {
                return dataMasterBand;
            }
            set
            {
                dataMasterBand = value;
            }
        }

        internal CV_DISCARDED ResizeWithGrip
        {
            get
            {
                return detailBands;
            }

        }

        internal GlowBlendOp AllStreams
        {
            get
            {
                return bandType;
            }
            set
            {
                bandType = value;
            }
        }

        internal bool Deletejob
        {
            get { return fixedBand; }
        }

        public string IndexCount
        {
            get
            {
                return bandName;
            }
            set
            {
                bandName = value;
            }
        }

        public string Translation
        {
            get
            {
                return bandCaption;
            }
            set
            {
                bandCaption = value;
            }
        }
        #endregion

        #region IComparable

        
        /// <summary>
        /// Orders by working range and breaks ties with the original range. The cast throws for
        /// objects that are not Sprite.
        /// </summary>
        public int CompareTo(object obj)
        {
            Sprite other = (Sprite)obj;
            
            TXlsCellRange otherRange = other.TimeHours;
            int result = Compare(cellRange, otherRange);
            if (result != 0) return result;
            
            TXlsCellRange otherOriginal = other.UriToNameData;
            return Compare(originalRange, otherOriginal);
            
        }

        /// <summary>
        /// Left ascending, then Top ascending, then Right and Bottom descending, so of two ranges
        /// sharing a top-left corner the larger comes first. Example: (1,1,5,5) against (1,1,3,3)
        /// returns -1 at the Right test.
        /// </summary>
        private static int Compare(TXlsCellRange range1, TXlsCellRange range2)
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

        #region AttributeRoute Members

        /// <summary>
        /// The corners come from the working range, which may be widened, not from the original.
        /// </summary>
        public int ExtentCount
        {
            get { return TimeHours.Top; }
        }

        public int Classification
        {
            get { return TimeHours.Left; }
        }

        public int IsCollapsed
        {
            get { return TimeHours.Bottom; }
        }

        public int PageLocation
        {
            get { return TimeHours.Right; }
        }

        #endregion

       
        /// <summary>
        /// Example: with FullText 2, the first two calls only decrement it and the third removes
        /// the band from the set and disposes it. Details are released through this same method, so
        /// their own counters apply.
        /// </summary>
        public void GetLines2(ObjectData bandList)
        {
            if (FullText > 0)
            {
                FullText--;
                return;
            }

            if (bandList != null && bandList.Contains(this)) bandList.Remove(this);

            DisposeBand(bandList, true);
        }

        /// <summary>
        /// Releases only this band's own resources; details and the set are left alone.
        /// </summary>
        public void GetViewSource()
        {
            DisposeBand(null, false);
        }

        /// <summary>
        /// Disposes the data source, the field wrappers and the two value caches. With
        /// disposeDetails set it also releases the detail bands, through GetLines2 when a list is
        /// given so their release counters are respected, or with their whole subtree when it is not.
        /// </summary>
        private void DisposeBand(ObjectData bandList, bool disposeDetails)
        {
            if (dataSource != null) dataSource.Dispose();
            if (ScrollExtent != null)
            {
                foreach (FieldsWrapper field in ScrollExtent)
                {
                    if (field != null) field.Dispose();
                }
            }

            if (DelayInMs != null) DelayInMs.Dispose();
            if (RootUsingScope != null) RootUsingScope.Dispose();
            if (disposeDetails)
            {
                for (int i = 0; i < ResizeWithGrip.IsUnicodeClass; i++)
                {
                    Sprite detail = ResizeWithGrip[i];
                    if (bandList == null)
                        detail.DisposeBand(null, true);
                    else
                        detail.GetLines2(bandList);
                }
            }
            GC.SuppressFinalize(this);            
        }

        /// <summary>
        /// Extra columns added by repeated detail bands of the master's MdFinal that start left of
        /// the column. Example: MaxCopyTime 3 and ColCount 2 add (3-1)*2=4, while a MaxCopyTime of
        /// 0 adds nothing.
        /// </summary>
        internal int ResetColor(int column)
        {
            if (DateTimeValue == null) return 0;
            if (DateTimeValue.MdFinal == null) return 0;

            int ans = 0;
            CV_DISCARDED details = DateTimeValue.MdFinal.ResizeWithGrip;
            for (int i = 0; i < details.IsUnicodeClass; i++)
            {
                if (details[i].XapUri && details[i].Classification < column)
                {
                    int copies = details[i].MaxCopyTime;
                    if (copies > 0) copies--; //if the max is ever 2, then we have already shrinked 1 in the repeater parent.
                    ans += copies*details[i].TimeHours.ColCount;
                }
            }
            return ans;
        }

        /// <summary>
        /// Same sum as ResetColor, but taken over this band's own details.
        /// </summary>
        internal int ExtractIconEx(int column)
        {
            int ans = 0;
            for (int i = 0; i < ResizeWithGrip.IsUnicodeClass; i++)
            {
                if (ResizeWithGrip[i].XapUri && ResizeWithGrip[i].Classification < column)
                {
                    int copies = ResizeWithGrip[i].MaxCopyTime;
                    if (copies > 0) copies--; //if the max is ever 2, then we have already shrinked 1 in the repeater parent.
                    ans += copies * ResizeWithGrip[i].TimeHours.ColCount;
                }
            }
            return ans;
        }


        /// <summary>
        /// Unlike the column sums, it adds MaxCopyTime as is, with no decrement and no range
        /// height. Example: two flagged details above the row with counts 2 and 3 give 5.
        /// </summary>
        internal int SetKeepTemp(int row)
        {
            if (DateTimeValue == null) return 0;
            if (DateTimeValue.MdFinal == null) return 0;
            
            int ans = 0;
            CV_DISCARDED details = DateTimeValue.MdFinal.ResizeWithGrip;
            for (int i = 0; i < details.IsUnicodeClass; i++)
            {
                if (details[i].XapUri && details[i].ExtentCount < row)
                    ans += details[i].MaxCopyTime;
            }
            return ans;
        }

        /// <summary>
        /// Depth-first search for MdFinal in this band or any descendant; it stops at the first
        /// hit.
        /// </summary>
        internal bool ToBsonDocument()
        {
            if (MdFinal != null) return true;
            for (int i = 0; i < ResizeWithGrip.IsUnicodeClass; i++) if (ResizeWithGrip[i].ToBsonDocument()) return true;
            return false;
        }

        /// <summary>
        /// True only when every band with a source, from this one up the master chain, is at
        /// position 0. Bands without a source are skipped.
        /// </summary>
        internal bool AsyncStepOut()
        {
            for (Sprite rs = this; rs != null; rs = rs.DateTimeValue)
                if (rs.HasEvents != null && rs.HasEvents.HasBody != 0) return false;

            return true;
        }

        /// <summary>
        /// True only when each source on the chain is at its last row, position RowCount-1.
        /// Example: 5 rows need position 4.
        /// </summary>
        internal bool BeginAsync()
        {
            for (Sprite rs = this; rs != null; rs = rs.DateTimeValue)
                if (rs.HasEvents != null && rs.HasEvents.HasBody != rs.JobStoreType - 1) return false;

            return true;
        }
    }
    #endregion

    #region ParseException
        /// <summary>
        /// Orders by Top, then Left, ignoring Right and Bottom.
        /// </summary>
        class ParseException:IComparer<AttributeRoute>
    {
        #region IComparer<AttributeRoute> Members

        public int Compare(AttributeRoute x, AttributeRoute y)
        {
            if (x.ExtentCount != y.ExtentCount) return x.ExtentCount.CompareTo(y.ExtentCount);
            return x.Classification.CompareTo(y.Classification);
        }

        #endregion
    }
    #endregion

    #region CV_DISCARDED
    /// <summary>
    /// List of detail bands with indexed access. TestSize sorts it through Sprite.CompareTo.
    /// </summary>
    class CV_DISCARDED
    {
        protected List<Sprite> IsoDateFormat;
        /// <summary>
        /// Shared instance of the Top-then-Left comparer.
        /// </summary>
        internal static readonly ParseException ChainConfigs = new ParseException();

        internal CV_DISCARDED()
        {
            IsoDateFormat = new List<Sprite>();
        }

        /// <summary>
        /// Appends to the end.
        /// </summary>
        internal void RemoveCapacity(Sprite band)
        {
            IsoDateFormat.Add(band);
        }

        /// <summary>
        /// Inserts before the given index, shifting later bands.
        /// </summary>
        internal void TestReconnect(int index, Sprite band)
        {
            IsoDateFormat.Insert(index, band);
        }

        internal Sprite this[int index]
        {
            get
            {
                return IsoDateFormat[index];
            }
            set
            {
                IsoDateFormat[index] = value;
            }
        }

        internal int IsUnicodeClass
        {
            get
            {
                return IsoDateFormat.Count;
            }
        }

        internal void EventEntry(int index)
        {
            IsoDateFormat.RemoveAt(index);
        }

        /// <summary>
        /// List.Sort uses each Sprite's IComparable, giving the Left/Top/size order.
        /// </summary>
        internal void TestSize()
        {
            IsoDateFormat.Sort();
        }
    }
    #endregion

    #region CrazyEncoder
    /// <summary>
    /// One stored entry: an optional hyperlink, a range, three cell values and an extra integer. It
    /// owns the three values.
    /// </summary>
    class CrazyEncoder : IDisposable
    {
        private readonly THyperLink hyperLink;
        private readonly TXlsCellRange cellRange;
        internal readonly TOneCellValue PopupHeight;
        internal readonly TOneCellValue Placeholder;
        internal readonly TOneCellValue HideBySig;
        internal readonly int Foldings;
        bool disposed;
        internal CrazyEncoder(THyperLink aHyperLink, TXlsCellRange aRange, TOneCellValue value1, TOneCellValue value2, TOneCellValue value3, int extra)
        {
            hyperLink = aHyperLink;
            cellRange = aRange;
            PopupHeight = value1;
            Placeholder = value2;
            HideBySig = value3;
            Foldings = extra;
        }

        /// <summary>
        /// Returns a clone, so callers can change the link without altering the stored one.
        /// </summary>
        internal THyperLink MatchSingle()
        {
            if (hyperLink == null) return null;
            return (THyperLink)hyperLink.Clone();
        }

        /// <summary>
        /// Passes the stored top-left corner shifted by the offsets. Example: Top 3 with rowOffset
        /// 2 passes 5.
        /// </summary>
        internal TXlsCellRange TestObjectId(int rowOffset, int colOffset)
        {
            return cellRange.Offset(cellRange.Top + rowOffset, cellRange.Left + colOffset);
        }

        /// <summary>
        /// The disposed flag makes repeated calls do nothing; values are released only on the
        /// disposing path.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    if (PopupHeight != null) PopupHeight.Dispose();
                    if (Placeholder != null) Placeholder.Dispose();
                    if (HideBySig != null) HideBySig.Dispose();
                }
                disposed = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
        }
    }
    #endregion

    #region HttpEndSend
    /// <summary>
    /// Owning list of CrazyEncoder entries; disposing the list disposes each entry.
    /// </summary>
    class HttpEndSend:IDisposable
    {
        private readonly List<CrazyEncoder> items = new List<CrazyEncoder>();
        private bool disposed;

        /// <summary>
        /// Wraps the arguments in a new entry; the list then owns the three cell values.
        /// </summary>
        internal void AddAndWait(THyperLink hyperLink, TXlsCellRange range, TOneCellValue value1, TOneCellValue value2, TOneCellValue value3, int extra)
        {
            items.Add(new CrazyEncoder(hyperLink, range, value1, value2, value3, extra));
        }

        internal int ChunksCount
        {
            get
            {
                return items.Count;
            }
        }

        internal CrazyEncoder this[int index]
        {
            get
            {
                return items[index];
            }
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    for (int i = 0; i < items.Count; i++)                    
                        if (items[i] != null) items[i].Dispose();                    
                }
                disposed = true;
            }
        }


        public void Dispose()
        {
            Dispose(true);
        }
    }
    #endregion

    #region Predicate
    /// <summary>
    /// Dispose releases every non-null value and leaves the keys untouched.
    /// </summary>
    class Predicate:Dictionary<TRichString, TOneCellValue>, IDisposable
    {
        #region IDisposable Members

        public void Dispose()
        {
            foreach (TOneCellValue od in Values)
            {
                if (od != null) od.Dispose();
            }
            GC.SuppressFinalize(this);
        }

        #endregion
    }
    #endregion

    #region OrderByClause
    /// <summary>
    /// Band lookup by integer key.
    /// </summary>
    class OrderByClause:Dictionary<int, Sprite>, IDisposable
    {
        /// <summary>
        /// A missing key reads as null instead of throwing; the setter adds or replaces.
        /// </summary>
        new public Sprite this[int key]
        {
            get 
            {
                Sprite band;
                if (!TryGetValue(key, out band)) return null;
                return band;
            }
            set 
            {
                base[key] = value;
            }
        }

        public void Dispose()
        {
            GC.SuppressFinalize(this);
        }
    }
    #endregion

    #region CodeWriter
    /// <summary>
    /// A missing key reads as false; the setter adds or replaces.
    /// </summary>
    class CodeWriter:Dictionary<int, bool>
    {
        new public bool this[int key]
        {
            get 
            {
                bool result;
                if (!TryGetValue(key, out result)) return false;
                return result;
            }
            set 
            {
                base[key] = value;
            }
        }
    }
    #endregion

    #region ArgModel

        /// <summary>
        /// Master-detail links collected for one data source while HostArg walks its masters.
        /// </summary>
        class ArgModel: List<TMasterDetailLink>
    {
        /// <summary>
        /// A relation with no column lists adds one link with column 0 and no field name. Lists of
        /// different lengths add nothing. Otherwise each parent/child column pair adds a link.
        /// </summary>
        public void DoneRecovering(VirtualDataTableState masterState, TRelation relation)
        {
            int[] parentColumns = relation.ParentColumns;
            int[] childColumns = relation.ChildColumns;

            if (parentColumns == null && childColumns == null)
            {
                Add(new TMasterDetailLink(masterState, 0, null));
                return;
            }

            if (parentColumns.Length != childColumns.Length) return;
            for (int i = 0; i < parentColumns.Length; i++)
            {
                string childFieldName = relation.ChildTable.GetColumnName(childColumns[i]);

                // Child fields are matched ignoring case and the first link kept. Since HostArg
                // walks from the nearest master outward, the nearest master wins for a shared
                // field.
                if (ContainsField(childFieldName)) continue;
                Add(new TMasterDetailLink(masterState, parentColumns[i], childFieldName));
            }
        }

        private bool ContainsField(string fieldName)
        {
            for(int i = 0; i<Count; i++)
            {
                if (string.Equals(this[i].ChildFieldName, fieldName, StringComparison.OrdinalIgnoreCase)) return true;
            }
            return false;
        }

    }
    #endregion
    #region HostArg
    /// <summary>
    /// Data source of a band: a table plus a state filtered by master links and an optional split
    /// link.
    /// </summary>
    class HostArg:IDisposable
    {

        private readonly VirtualDataTable dataTable;
        private VirtualDataTableState tableState;
        private readonly TMasterDetailLink[] masterDetailLinks;
        internal TSplitLink SystemAssembly;
        readonly string dataSourceName;

        /// <summary>
        /// For each master up the chain that has a source, it adds links in this order: the table's
        /// own relation, a split link when the master's state is a TextMessage naming this source,
        /// then manual relations from both collections. Only after the walk is the state created.
        /// </summary>
        public HostArg(string aName, VirtualDataTable aTable, AdHocHandler relations1, AdHocHandler relations2, Sprite masterBand, string sort, ItemsSample dataSources)
        {
            SystemAssembly = null;
            Sprite band = masterBand;

            ArgModel links = new ArgModel();

            for (; band != null; band = band.DateTimeValue)
            {
                if (band.HasEvents != null)
                {
                    TRelation relation = band.HasEvents.dataTable.GetRelationWith(aTable);
                    if (relation != null)
                    {
                        links.DoneRecovering(band.HasEvents.tableState, relation);
                    }


                    TextMessage splitTable = band.HasEvents.tableState as TextMessage;
                    if (splitTable != null && string.Equals(splitTable.WriteLog, aName, StringComparison.OrdinalIgnoreCase))
                    {
                        // Only one master may split this source; a second match throws.
                        if (SystemAssembly != null) FlxMessages.ThrowException(FlxErr.ErrSplitNeedsOnlyOneMaster, aName, splitTable.TableName, SystemAssembly.ParentDataSource.TableName);
                        SystemAssembly = new TSplitLink(splitTable, splitTable.RequestFormat);
                    }


                    AddManualRelations(dataSources, aTable, relations1, band, links);
                    AddManualRelations(dataSources, aTable, relations2, band, links);

                }
            }
            
            // The links are frozen into an array before CreateState, and BuildCreator and
            // GenResult reuse the same array.
            masterDetailLinks = links.ToArray();

            dataTable = aTable;
            tableState = aTable.CreateState(sort, masterDetailLinks, SystemAssembly);
            tableState.ContentLength = aName;
            dataSourceName = aName;
        }

        /// <summary>
        /// Both dataset names must resolve, or it throws. The relation applies only when the detail
        /// dataset is this table or one it derives from, and the master dataset relates the same
        /// way to the band's table.
        /// </summary>
        private static void AddManualRelations(ItemsSample dataSources, VirtualDataTable table, AdHocHandler relations, Sprite band, ArgModel links)
        {
            foreach (CV_PROCFLAGS rel in relations)
            {

                ToUnixTime masterInfo = dataSources.GetSentences2(rel.IsFixedSize);
                if (masterInfo == null || masterInfo.LockOwners == null) FlxMessages.ThrowException(FlxErr.ErrInvalidManualRelationshipDatasetNull, rel.IsFixedSize);
                ToUnixTime detailInfo = dataSources.GetSentences2(rel.InStream);

                if (detailInfo == null || detailInfo.LockOwners == null) FlxMessages.ThrowException(FlxErr.ErrInvalidManualRelationshipDatasetNull, rel.InStream);

                if (IsRelatedTable(detailInfo.LockOwners, table) && IsRelatedTable(masterInfo.LockOwners, band.HasEvents.dataTable))
                {                
                    // These two calls only check that the named columns exist in the dataset
                    // definitions, and they throw if one is missing.
                    GetColumnIndexes(masterInfo.LockOwners, rel.Libexec, true);
                    GetColumnIndexes(detailInfo.LockOwners, rel.IsExecuting, true);
                    // Against the actual tables a missing column gives null, and the relation is
                    // then skipped.
                    int[] childCols = GetColumnIndexes(table, rel.IsExecuting, false);
                    int[] parentCols = GetColumnIndexes(band.HasEvents.dataTable, rel.Libexec, false);
                    if (childCols != null && parentCols != null) links.DoneRecovering(band.HasEvents.tableState, new TRelation(band.HasEvents.dataTable, table, parentCols, childCols));
                }
            }
        }

        /// <summary>
        /// Example: names ["A","B"] found at 0 and 3 give [0,3]. The first missing name throws or
        /// returns null, depending on throwIfMissing.
        /// </summary>
        private static int[] GetColumnIndexes(VirtualDataTable table, string[] columnNames, bool throwIfMissing)
        {

            int[] result = new int[columnNames.Length];
            for (int i = 0; i < result.Length; i++)
            {
                int col = table.GetColumn(columnNames[i]);
                if (col < 0)
                {
                    if (throwIfMissing) FlxMessages.ThrowException(FlxErr.ErrColumNotFound, columnNames[i], table.TableName);
                    return null;
                }
                result[i] = col;
            }
            return result;
        }

        /// <summary>
        /// Follows the CreatedBy chain of source and compares table names. Example: source created
        /// by X, which was created by Y, matches a table named Y after two steps. Both null gives
        /// true.
        /// </summary>
        private static bool IsRelatedTable(VirtualDataTable table, VirtualDataTable source)
        {
            if (source == null) return table == null;
            if (table == null) return false;
            if (table.TableName == source.TableName) return true;
            return IsRelatedTable(table, source.CreatedBy);
        }

        /// <summary>
        /// Throws on a missing column, naming this data source.
        /// </summary>
        public int NewObj(string columnName)
        {
            int col = dataTable.GetColumn(columnName);
            if (col < 0)
            {
                FlxMessages.ThrowException(FlxErr.ErrColumNotFound, columnName, FindCoffeeShop);
            }
            return col;
        }

        /// <summary>
        /// Returns the lookup result unchanged, so a missing column gives a negative value.
        /// </summary>
        public int Nonnegative(string columnName)
        {
            int col = dataTable.GetColumn(columnName);
            return col;
        }

        public VirtualDataTable SkipWhitespace()
        {
            return dataTable;
        }

        public CultureInfo FirstExtent
        {
            get
            {
                return dataTable.Locale;
            }
        }

        /// <summary>
        /// Null unless the table is a LayerPosition, which AsInt32 checks.
        /// </summary>
        public LayerPosition CodeColumn
        {
            get
            {
                return dataTable as LayerPosition;
            }
        }

        /// <summary>
        /// Row count under the same master links and filters as the state.
        /// </summary>
        internal int BuildCreator()
        {
            return tableState.FilteredRowCount(masterDetailLinks);
        }

        public void GenResult()
        {
            tableState.MoveMasterRecord(masterDetailLinks, SystemAssembly);
        }

        public int CorProcess
        {
            get
            {
                return tableState.RowCount;
            }
        }

        public int HasBody
        {
            get
            {
                return tableState.Position;
            }
        }

        public void CreateRequest()
        {
            tableState.TestCommon();
        }

        public void FileTouched()
        {
            tableState.ApplyModifiers();
        }

        public bool GetPeopleAsync()
        {
            return tableState.Eof();
        }

        /// <summary>
        /// Column -1 gives the row count even at end. Past the end any other column throws, -2
        /// gives the current position, and other negatives throw.
        /// </summary>
        public object ReadProperty(int column)
        {
            if (column == -1) return tableState.RowCount;
            if (GetPeopleAsync()) FlxMessages.ThrowException(FlxErr.ErrReadAfterEOF);
            if (column < 0)
            {
                if (column == -2) return tableState.Position;
                FlxMessages.ThrowException(FlxErr.ErrInternal);
            }
            return tableState.GetValue(column);
        }

        /// <summary>
        /// Reads any row. The current row goes through the single-argument GetValue, other rows
        /// through the row/column form.
        /// </summary>
        public object TestPublic(int row, int column)
        {
            if (column == -1) return tableState.RowCount;
            if (row >= CorProcess) FlxMessages.ThrowException(FlxErr.ErrReadAfterEOF);
            if (row < 0) FlxMessages.ThrowException(FlxErr.ErrReadBeforeBOF);
            if (column < 0)
            {
                if (column == -2) return tableState.Position;
                FlxMessages.ThrowException(FlxErr.ErrInvalidColumn, column);
            }

            if (row == tableState.Position) return tableState.GetValue(column);
            return tableState.GetValue(row, column);
        }

        public int NewScreenshot
        {
            get
            {
                return dataTable.ColumnCount;
            }
        }

        public int Create2(int mapId)
        {
            return dataTable.FullDataSetColumnCount(mapId);
        }

        internal int Close1(int mapId, int column)
        {
            return dataTable.GetFullDataSetColumn(mapId, column);
        }

        /// <summary>
        /// A bare full-dataset tag maps to the empty name. A tag "X.&lt;suffix&gt;" drops the dot
        /// and the suffix, then trims, so " Orders ." with that suffix gives "Orders". Any other
        /// text throws.
        /// </summary>
        internal int ReadNextNoSeek(string tagText)
        {
            if (string.Equals(tagText, ReportTag.StrFullDs, StringComparison.OrdinalIgnoreCase) ||
                string.Equals(tagText, ReportTag.StrFullDsCaptions, StringComparison.OrdinalIgnoreCase))
                return dataTable.GetFullDataSetMapId("");

            if (tagText.EndsWith("." + ReportTag.StrFullDs, StringComparison.OrdinalIgnoreCase))
                return dataTable.GetFullDataSetMapId(tagText.Substring(0, tagText.Length - 1 - ReportTag.StrFullDs.Length).Trim());

            if (tagText.EndsWith("." + ReportTag.StrFullDsCaptions, StringComparison.OrdinalIgnoreCase))
                return dataTable.GetFullDataSetMapId(tagText.Substring(0, tagText.Length - 1 - ReportTag.StrFullDsCaptions.Length).Trim());


            FlxMessages.ThrowException(FlxErr.ErrInternal);
            return 0;
        }

        public string InvokeMethod(int column)
        {
            return dataTable.GetColumnCaption(column);
        }

        public string FindCoffeeShop
        {
            get
            {
                return dataSourceName;
            }
        }

        #region IDisposable Members

        /// <summary>
        /// Nulling the state makes a second call skip it; the table itself is not disposed here.
        /// </summary>
        public void Dispose()
        {
            if (tableState != null) tableState.Dispose();
            tableState = null;
            GC.SuppressFinalize(this);
        }

        #endregion

        internal VirtualDataTable AddCompileUnit(string relationName, VirtualDataTable detailTable)
        {
            return dataTable.GetDetail(relationName, detailTable);
        }

        internal bool UpdateState(TAggregateType aggregateType, int column, out object result)
        {
            return tableState.TryAggregate(aggregateType, column, out result);
        }

        /// <summary>
        /// Same end check as GetPeopleAsync.
        /// </summary>
        internal bool SameValue()
        {
            return tableState.Eof();
        }
    }
    #endregion
}
