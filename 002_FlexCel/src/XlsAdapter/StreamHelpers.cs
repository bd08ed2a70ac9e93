using System;
using FlexCel.Core;

#if (MONOTOUCH || ANDROID)
#else
#endif



namespace FlexCel.XlsAdapter
{
    internal class StreamHelpers: CallsiteInfo
    {
        internal ushort FRAMEDATA;
        internal ushort SYMBOLS;
        private byte HostBrowser;
        private int ChannelType;

        #region Bits
        /// <summary>
        /// bit FCorFunction
        /// </summary>
        private GrandChild WorkingSet;

        private void CheckBase(GrandChild aSet, bool CurrentValue)
        {
            if (CurrentValue) WorkingSet |= aSet;
            else WorkingSet &=  ~aSet;
        }

        internal bool CorFunction
        {
            get {return ((WorkingSet & GrandChild.WindDelta) != 0);}
            set {CheckBase(GrandChild.WindDelta, value);}
        }
        /// <summary>
        /// bit FResourceFiles
        /// </summary>
        internal bool ResourceFiles
        {
            get {return ((WorkingSet & GrandChild.LogicAnd) != 0);}
            set {CheckBase(GrandChild.LogicAnd, value);}
        }
        /// <summary>
        /// bit FQBitCount
        /// </summary>
        internal bool QBitCount
        {
            get {return ((WorkingSet & GrandChild.HeapList) != 0);}
            set {CheckBase(GrandChild.HeapList, value);}
        }
        /// <summary>
        /// bit FHasOutModifier
        /// </summary>
        internal bool HasOutModifier
        {
            get {return ((WorkingSet & GrandChild.BaseDate) != 0);}
            set {CheckBase(GrandChild.BaseDate, value);}
        }
        /// <summary>
        /// bit FScopeVariables
        /// </summary>
        internal bool ScopeVariables
        {
            get {return ((WorkingSet & GrandChild.VimBufferData) != 0);}
            set {CheckBase(GrandChild.VimBufferData, value);}
        }
        #endregion


        internal StreamHelpers(byte[] SubProperty1, CSharp718 TrackingLink)
        {

            ushort aFunction = BitConverter.ToUInt16(SubProperty1, 6);
            SYMBOLS = BitConverter.ToUInt16(SubProperty1, 10);
            HostBrowser= SubProperty1[12];

            if (aFunction == 32768 && HasAnyClaim())
            {//Formula result is a string, but since it's not empty, its stored in a next record.
                AsBoolean = 285;
            }
            else
                AsBoolean = unchecked ((ushort)(aFunction & 0x3fff));


            int Options = BitConverter.ToUInt16(SubProperty1, 14);
            CorFunction = ((Options & 0x1000) != 0);
            ResourceFiles = ((Options & 0x2000) != 0);
            QBitCount = ((Options & 0x4000) != 0);

            if (TrackingLink == null)
            {
                ChannelType = Options & 0xfff;
            }
            else
            {
                if (GetStartOfRun())
                    ChannelType = TrackingLink.TestReturn(Options & 0xfff);
                else
                    ChannelType = 0;
            }
        }

        internal StreamHelpers(int aLeft, bool aTop, int aRight, bool bTop, bool aShowDialog, bool aBottom, int aSelectMode, bool aSelectionChanged, bool aLeft1, bool aTop1)
        {
            if (aLeft >= 0 && aLeft <= StaticVisitor.UpVotes && aTop)
                ChannelType = aLeft;
            else
                ChannelType = 0;

            if (aRight <0)
                AsBoolean = 0;
            else if (aRight> StaticVisitor.OtherGuid)
                AsBoolean = (ushort)StaticVisitor.OtherGuid;
            else
                AsBoolean = unchecked ((ushort)aRight);

            HostBrowser = unchecked ((byte)((aShowDialog? 16:0) | (aBottom?32:0) | (bTop?64:0) | (aTop? 128:0)));
            Bitpos(aSelectMode);
            CorFunction = aLeft1;
            ResourceFiles = aTop1;
            QBitCount = aSelectionChanged;
        }

        internal StreamHelpers(int aColumn, bool hasResult)
        {
            AsBoolean = (ushort)aColumn;
            HostBrowser = hasResult? (byte) 0: (byte)64;
            ChannelType = 0;
        }

        internal override int Collation { get => 0x208; }

        internal int LogOnToolTip
        {
            get
            {
                if (GetStartOfRun())
                    return ChannelType; 
                else
                    return 0;
            }
            set
            {
                HostBrowser |= unchecked((byte)128);
                ChannelType = value;
            }
        }
        #region Token records
        internal ushort AsBoolean
        {
            get{return FRAMEDATA;}
            set
            {
                if (value > StaticVisitor.OtherGuid) value = (ushort)StaticVisitor.OtherGuid;
                if (value < 0) value = 0;
                FRAMEDATA = value;
            }
        }

        internal void TryPutRecord()
        {
            HostBrowser |= unchecked((byte)64);//Always set to one here.
        }

        internal void TryGetValue()
        {
            HostBrowser &= unchecked((byte)(~64));//set to zero here, check is done beforehand
        }

        internal void WrappingSearch(int aGroup, TCollapseChildrenMode aHasDictionary, bool aIsNameExpr)
        {
            int DisplayLevel = EmitNull();
            if (DisplayLevel == 0) return; //most usual case.

            if (DisplayLevel >= aGroup) //if we have reached max
            {
                HostBrowser |= (byte)32;
                if (aIsNameExpr)
                {
                    if (aHasDictionary == TCollapseChildrenMode.Collapsed)//collapse++
                        HostBrowser |= (byte)16;

                    if (aHasDictionary == TCollapseChildrenMode.Expanded)//expand++
                        HostBrowser &= unchecked((byte)(~16));

                }
            }
            else if (aIsNameExpr && DisplayLevel == aGroup - 1)
            { //this column must be expanded. 
                HostBrowser &= unchecked((byte)(~32)); //don't set rowhidden and manual here. or will hide the summary column/rows
                HostBrowser &= unchecked((byte)(~16));
                HostBrowser |= (byte)16;
            }
            else
            {
                HostBrowser &= unchecked((byte)(~32));
                HostBrowser &= unchecked((byte)(~16));
            }
        }
          
        /// <summary>
        /// Sets Format flag. This is, row/col was manually formatted.
        /// </summary>
        internal void UpdateCurrent(bool aCurrentLocale)
        {
            if (aCurrentLocale) HostBrowser |= unchecked((byte)32);
            else HostBrowser &= unchecked((byte)(~32));
        }

        internal bool HasAnyClaim()
        {
            return (HostBrowser & 0x40) != 0x40;
        }

        /// <summary>
        /// Bit Collapsed (grouping info for cols/rows).
        /// </summary>
        internal bool TakeStart()
        {
            return (HostBrowser & 0x10) == 0x10;
        }

        /// <summary>
        /// Bit Format. Means row/col was manually formatted.
        /// </summary>
        internal bool SetNormalColor()
        {
            return (HostBrowser & 0x20) == 0x20;
        }

        internal bool GetStartOfRun()
        {
            return (HostBrowser & 0x80) == 0x80;
        }

        internal bool AsReadFile(int aInitialSize, bool aIsWriteOver)
        {
            bool FColFmtRw = (HostBrowser & 32)!=0;
            bool DifCollapsed = aIsWriteOver ^ FColFmtRw;

            return (HostBrowser & ~0x20) != 0 || DifCollapsed || this.AsBoolean != aInitialSize;
        }

        internal int FillEllipse()
        {
            return (HostBrowser +256);
        }

        internal void ReadGenericArg(int aUnmanagedSize)
        {
            HostBrowser = (byte)(aUnmanagedSize & 0xff);
        }

        internal void Bitpos(int aJobModeDir)
        {
            HostBrowser = unchecked((byte)((HostBrowser & ~7) | (aJobModeDir & 7)));
        }

        internal int EmitNull()
        {
            return (HostBrowser & 7);
        }
        #endregion


        internal void HashAttribute(PlainStylizer aBuf, ProdTypeB aWriter, int OverviewInformation, int BiggerThan, int aIndex, uint anAnchor, uint aUri1)
        {	
            if (anAnchor < OverviewInformation) anAnchor = unchecked((ushort) OverviewInformation);
            if (aUri1 > (BiggerThan + 1)) aUri1 = unchecked((ushort)(BiggerThan + 1));
            if (anAnchor > aUri1) anAnchor = aUri1;

            EndWritePages(aBuf, aWriter, aIndex, anAnchor, aUri1);
        }

        protected override Shortie MovePrevious(MvxImageCache aBuf)
        {
            return (StreamHelpers)base.MovePrevious(aBuf);
        }

        internal override void GetIdAsync(PlainStylizer aBuf, ProdTypeB aWriter, int SingleUpdated)
        {
            FlxMessages.ThrowException(FlxErr.ErrInternal);
        }

        internal void EndWritePages(PlainStylizer aBuf, ProdTypeB aWriter, int StreamError, uint ScriptureData, uint aEventn)
        {
            aBuf.InitAttributes(0x208, unchecked ((ushort)InvokeCompiler()));

            aBuf.BreakLease(StreamError);
            aBuf.MakeUsingScope(unchecked ((ushort) ScriptureData));
            aBuf.MakeUsingScope(unchecked ((ushort) aEventn));
            ushort xIndex = this.AsBoolean;
            if (StaticVisitor.OtherGuid < xIndex) xIndex = (ushort)StaticVisitor.OtherGuid;
            aBuf.MakeUsingScope(xIndex);
            aBuf.MakeUsingScope(0);
            aBuf.MakeUsingScope(this.SYMBOLS);
            aBuf.MakeUsingScope((ushort)this.FillEllipse());
            int I_link = GetStartOfRun() ? aWriter.GetRouteValues(ChannelType) : 0x0f;//Blank result.
            OpenIdStrings.ListAllGitAcls(I_link);
            aBuf.MakeUsingScope(GetEncodedPath(I_link));
        }

        internal ushort GetEncodedPath(int IMode)
        {
            return unchecked ((ushort)(IMode + (CorFunction?0x1000:0) + (ResourceFiles?0x2000:0) + (QBitCount?0x4000:0)));
        }

        internal override byte ProcessEndRead()
        {
            return 8;
        }

        internal override void ResetContext(BlobHeapBuffer aData, int SurfaceDefArrayIndex, MyArray aDirData)
        {
            if (SurfaceDefArrayIndex > 0x3fff) return;
            aData.IntValueConst(8);
            aData.ResetBatch(unchecked ((ushort) SurfaceDefArrayIndex));
				
            ushort xIndex = this.AsBoolean;
            if (StaticVisitor.OtherGuid < xIndex) xIndex = (ushort)StaticVisitor.OtherGuid;
            aData.ResetBatch(xIndex);

            ushort SetBits= 0;
            if (GetStartOfRun() && SetNormalColor()) SetBits = (ushort)(SetBits | 1); //bit 0, force Recalc


            aData.ResetBatch(SetBits);
            aData.ResetBatch(aDirData.EscapeFunction( this.LogOnToolTip));//Token
        }

        internal override  int InvokeCompiler()
        {
            return base.InvokeCompiler() + 12;
        }

        internal void BuildList(Customer aRecords)
        {
            ThreadScope.CtorNullType(ref ActiveTypes, aRecords);
        }

        internal ThreadScope ActiveTypes;
        internal double NullableRoleId;
        internal int StepOut;
        internal int RootClass;
        internal int CONTINUE;
        internal int StepComplete;
    }
}
