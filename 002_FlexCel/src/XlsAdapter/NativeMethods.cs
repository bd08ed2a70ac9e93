/*
 * A FamilyDetails collection of NancyContext items that reports changes to an OrderLineItem and
 * measures or writes its items for one row. GetProcess is the single loop behind both jobs: with a
 * PlainStylizer it writes, and with null it only sums sizes, which is how InsertAt and Include
 * measure. Items in the column range are handled one by one. An item whose StartReceiving reports
 * that it continues into the next one is instead measured with its run, and written as a group
 * when WebsiteUrl is true. NLogLogWriter is a variant with no OrderLineItem and an XrdElements of
 * -1.
 */
using FlexCel.Core;


namespace FlexCel.XlsAdapter
{
    internal class NativeMethods : FamilyDetails
    {
        #region Variables
        /// <summary>
        /// After the base hooks run, Roles is given the item's Abbreviated value through
        /// AddUsageVector or ConvertCharset whenever that value is non-null.
        /// </summary>
        [Borrower]
        readonly private OrderLineItem Roles;
        #endregion

        #region Constructors
        internal NativeMethods(OrderLineItem OutputCount, int IsInstance): base(IsInstance)
        {
            Roles = OutputCount;
        }
        #endregion

        #region Overrides
        public override void HidesByName(NancyContext Claims, int FriendlyName)
        {
            base.HidesByName(Claims, FriendlyName);

            var v = Claims.Abbreviated;
            if (v != null) { Roles.AddUsageVector(v); }
        }

        public override void FindChildren(NancyContext UserUrl, int HttpGone)
        {
            base.FindChildren(UserUrl, HttpGone);
            
            var v = UserUrl.Abbreviated;
            if (v != null) { Roles.ConvertCharset(v);  }
        }
        #endregion

        #region Public Methods
        public void SetFinalize()
        {
            TrimExcess();
        }
        #endregion

        #region Privates
        internal virtual bool WebsiteUrl
        {
            get
            {
                return false;
            }
        }

        bool CreateBaseName(ref int MenuCategory, int IsVerbatim, out NancyContext DocumentSize, ref NancyContext BusyToolTip)
        {
            // Steps a two-item window. DocumentSize takes the lookahead, the index advances, and
            // BusyToolTip loads the next item while one exists. With Count 2 the calls give item 0
            // with lookahead item 1, then item 1 with the lookahead left at item 1, and then
            // false.
            DocumentSize = BusyToolTip;
            checked {MenuCategory++;}
            if (MenuCategory < IsVerbatim) { BusyToolTip = this[MenuCategory]; }
            return MenuCategory <= IsVerbatim;
        }

        int GetProcess(PlainStylizer LoggingRules, ProdTypeB AuthType, int ShowLogo, TXlsCellRange Percent)
        {
            int Size = 0;
            // A row outside Top..Bottom contributes nothing and writes nothing.
            if (ShowLogo < Percent.Top || ShowLogo > Percent.Bottom) return 0;

            int Count = this.Count;
            if (Count <= 0) return 0;
            
            NancyContext child = this[0];
            NancyContext child2 = child;

            int count = 0;
            while (CreateBaseName(ref count, Count, out child, ref child2))
            {
                int col = child.SecondaryColor;
                // Items outside the column range are skipped but still advance the window.
                if (col < Percent.Left || col > Percent.Right) continue;
                // A run is handled as a group only when it continues within the range and this
                // subclass allows grouping; otherwise items are handled one at a time.
                if (child.StartReceiving(child2, Percent.Right) && WebsiteUrl)
                {
                    int countx = count;

                    // Working copies let the measuring pass scan ahead without moving the main
                    // cursor.
                    NancyContext StdDevQIPT = child; NancyContext fBiffT = child2;

                    // A run's size is the first item's HasHeader, plus ParseTwoGate for each
                    // following item while the run continues, plus GetFullTree for the item that
                    // closes it.
                    int ListUpdateSampleTime = child.HasHeader();
                    CreateBaseName(ref countx, Count, out StdDevQIPT, ref fBiffT);
                    while (StdDevQIPT.StartReceiving(fBiffT, Percent.Right))
                    {
                        checked {ListUpdateSampleTime += StdDevQIPT.ParseTwoGate();}
                        CreateBaseName(ref countx, Count, out StdDevQIPT, ref fBiffT);
                    }
                    checked {ListUpdateSampleTime += StdDevQIPT.GetFullTree();}
                    checked {Size += ListUpdateSampleTime;}


                    if (LoggingRules != null) //We can't exit early if Workbook is null, because we still need to save sheet positions.
                    {
                        // The measured total goes to the first item before the rest are written
                        // with SendFile, and the closing item with ToStreamAsync.
                        child.InvalidToken(LoggingRules, AuthType, ShowLogo, ListUpdateSampleTime);
                        
                        CreateBaseName(ref count, Count, out child, ref child2);
                        while (child.StartReceiving(child2, Percent.Right))
                        {
                            child.SendFile(LoggingRules, AuthType);
                            CreateBaseName(ref count, Count, out child, ref child2);
                        }
                        child.ToStreamAsync(LoggingRules, AuthType);
                    }
                    else
                    {
                        // When only measuring, the main cursor jumps to where the measuring pass
                        // stopped.
                        child = StdDevQIPT; count = countx; child2 = fBiffT;
                    }
                }
                else
                {
                    // Single items are written with XrdElements, and each adds its ClearDirtyFlag
                    // size.
                    if (LoggingRules != null) child.MediaBubbling7(LoggingRules, AuthType, ShowLogo, XrdElements);
                    checked {Size += child.ClearDirtyFlag();}
                }               
            }
            return Size;
        }

        internal override void IllegalAsync(PlainStylizer ValueUser, ProdTypeB MyLookup, int SubjectFormat, TXlsCellRange DebugMessages)
        {
            GetProcess(ValueUser, MyLookup, SubjectFormat, DebugMessages);
        }

        internal override long InsertAt(TXlsCellRange Passives)
        {
            // Measures only the range's top row, with no writer and a new ProdTypeB.
            return GetProcess(null, new ProdTypeB(), Passives.Top, Passives);
        }
        #endregion
      
        #region FormatWriter
        public override void ActiveBuffer2(PlainStylizer SmtpPort, ProdTypeB OrderType, int Slider)
        {
            // The range spans row 0 to Max_Rows and column 0 to Max_Columns, so no column is
            // filtered out.
            TXlsCellRange cr = new TXlsCellRange(0, 0, FlxConsts.Max_Rows, FlxConsts.Max_Columns);
            IllegalAsync(SmtpPort, OrderType, Slider, cr);
        }
        #endregion

        #region Adapter
        internal override long Include
        {
            get
            {
                TXlsCellRange cr = new TXlsCellRange(0, 0, FlxConsts.Max_Rows, FlxConsts.Max_Columns);
                return InsertAt(cr);
            }
        }
        #endregion
    }

    internal class NLogLogWriter: NativeMethods
    {
        internal NLogLogWriter()
        : base(null, 0)
        {
        }

        internal override int XrdElements
        {
            // -1 is what single items receive when they are written.
            get { return  -1; }
        }
    }
}
