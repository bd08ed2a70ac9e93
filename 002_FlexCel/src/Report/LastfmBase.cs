using System;
#if(!COMPACTFRAMEWORK)
using System.Collections.Generic;
#endif
using FlexCel.Core;

namespace FlexCel.Report
{
    internal class LastfmBase: IComparable, DeletesEntity
    {
        #region Fields
        private IdMap2 TokenCookieKey;

        /// <summary>
        /// Used to ignore the remainig bands when recovering from third party plugin errors.
        /// </summary>
        internal int RecoveryAction = 0;
               
        [ResourceTypeIs]
        private LastfmBase BeginArray;
        [ResourceTypeIs]
        private LastfmBase LoopLabelVar;

        private PartialFilter DefaultAccept;


        TXlsCellRange ActiveLambdas;
        TXlsCellRange Bookmarks;

        AnalysisMode TestModel = AnalysisMode.None;

        string MaxForwards;
        string Quality;

        bool Anchors=false;

        internal StatController[]  DataSet = null;



        #endregion

        #region Constructors

        internal LastfmBase(GenericItem ShowMinimized, 
            IdMap2 Contact, LastfmBase ExitKind, LastfmBase ImageSize, TXlsCellRange MinimumValue, string Orientation, AnalysisMode IsReplicaSet, bool ResponseType, string UpdateMD5, bool LastExpr)
        {
            if (ShowMinimized != null) ShowMinimized.Add(this);
            TokenCookieKey = Contact;
            BeginArray = ExitKind;
            LoopLabelVar = ImageSize;
            DefaultAccept = new PartialFilter();
            TestModel = IsReplicaSet;
            MaxForwards = Orientation;
            Quality = UpdateMD5;
            Anchors = ResponseType;
            if (MinimumValue != null)
            {
                ActiveLambdas = (TXlsCellRange)MinimumValue.Clone();
                Bookmarks = (TXlsCellRange)MinimumValue.Clone();
                if (LastExpr)
                {
                    
                    if (InnerRoot ==  AnalysisMode.IsThis || InnerRoot ==  AnalysisMode.ContentLoaded)
                    {
                        ActiveLambdas.Top = 1;
                        ActiveLambdas.Bottom = FlxConsts.Max_Rows + 1;
                    }
                
                    if (InnerRoot ==  AnalysisMode.NewSlot || InnerRoot == AnalysisMode.None)
                    {
                        ActiveLambdas.Left = 1;
                        ActiveLambdas.Right = FlxConsts.Max_Columns + 1;
                    }
                   
                }
            }
            else
            {
                Bookmarks = null;
                ActiveLambdas = null;
            }
        }


        internal LastfmBase(GenericItem ReadOnlyProxy, 
            IdMap2 OwnerEmail, LastfmBase ByteValue, TXlsCellRange Object1, string EndDate, AnalysisMode TestClient, bool AddressFamily, string FontHeight, bool OriginalBar)
            : this(ReadOnlyProxy, OwnerEmail, ByteValue, ByteValue, Object1, EndDate, TestClient, AddressFamily, FontHeight, OriginalBar)
        {
            
        }
       
        #endregion

        #region Properties
        internal IdMap2 IsFatalEnabled
        {
            get { return TokenCookieKey; } 
            set { TokenCookieKey = value; }
        }

        internal int SkipFrames
        {
            get { if (IsFatalEnabled == null) return 1; return IsFatalEnabled.NewRangeStart; }
        }

        internal int GlobalLock
        {
            get
            {
                int Result = SkipFrames-FpSave;
                if (Result < 1) Result = 1;
                return Result;
            }
        }


        internal LastfmBase BTreeMatches { get { return BeginArray; } set { BeginArray = value; } }
        internal LastfmBase DataPath { get { return LoopLabelVar; } set { LoopLabelVar = value; } }

        internal PartialFilter Studio { get { return DefaultAccept; } }

        internal AnalysisMode InnerRoot { get { return TestModel; } set { TestModel = value; } }

        internal bool HttpResponse { get { return Anchors; } }
        #endregion

        #region CommandResults
        internal void ClearPages(LastfmBase[] Lowercase)
        {
            if (IsFatalEnabled != null && IsFatalEnabled.MetaObject != null)
            {
                FuncUtil FUtil = IsFatalEnabled.MetaObject;
                for (int l = 0; l < Lowercase.Length; l++)
                {
                    if (Lowercase[l] != null && FUtil.Assignment == Lowercase[l].ForeignKeysSql)
                    {
                        FUtil.Families = ContinueKind.TestLength7(Lowercase[l].IsFatalEnabled.SendBundle(), FUtil.CopyUnknownId);
                    }
                }
            }            
        }

        #endregion

        #region Top-Left
        public string ForeignKeysSql
        {
            get { return Quality; }
            set { Quality = value;  }
        }

        public string JumpList
        {
            get { return MaxForwards; }
            set { MaxForwards = value; }
        }

        public int CompareTo(object MyCollection)
        {
            TXlsCellRange m2 = ((LastfmBase)MyCollection).IsSpecialName;

            int Res = GetUriString(ActiveLambdas, m2);
            if (Res != 0) return Res;

            TXlsCellRange m4 = ((LastfmBase)MyCollection).NumberScanned;

            return GetUriString(Bookmarks, m4);
        }

        private static int GetUriString(TXlsCellRange TypeElements, TXlsCellRange IsInReplace)
        {
            if (TypeElements.Left < IsInReplace.Left) return -1;
            if (TypeElements.Left > IsInReplace.Left) return 1;

            if (TypeElements.Top < IsInReplace.Top) return -1;
            if (TypeElements.Top > IsInReplace.Top) return 1;

            if (TypeElements.Right > IsInReplace.Right) return -1;
            if (TypeElements.Right < IsInReplace.Right) return 1;

            if (TypeElements.Bottom > IsInReplace.Bottom) return -1;
            if (TypeElements.Bottom < IsInReplace.Bottom) return 1;

            return 0;
        }


        public int CodeSize
        {
            get { return IsSpecialName.Top; }
        }

        public int IsSecondary
        {
            get { return IsSpecialName.Left; }
        }

        public int HasEquals
        {
            get { return IsSpecialName.Bottom; }
        }

        public int Responses
        {
            get { return IsSpecialName.Right; }
        }
        #endregion


        #region Cached Expressions


        internal TXlsCellRange IsSpecialName
        {
            get { return ActiveLambdas; }
        }

        internal TXlsCellRange NumberScanned
        {
            get { return Bookmarks; }
        }
        #endregion

        #region Dispose
        internal bool Effects = false;
        public void Display(GenericItem TrimWhiteSpace)
        {
            if (RecoveryAction > 0)
            {
                RecoveryAction--;
                return;
            }

            if (TrimWhiteSpace != null && TrimWhiteSpace.Contains(this)) TrimWhiteSpace.Remove(this);
            AnyIsHiddenBy(TrimWhiteSpace, true);            
        }

        public void TodayAt()
        {
            AnyIsHiddenBy(null, false);
        }

        private void AnyIsHiddenBy(GenericItem RegistrantName, bool MacKey)
        {
            if (TokenCookieKey != null) TokenCookieKey.Dispose(); 

            if (DataSet != null)
            {
                foreach (StatController UpdatedData in DataSet)
                {
                    if (UpdatedData != null) UpdatedData.Dispose(); 
                }   
            }

            if (WebBrowser1 != null) WebBrowser1.Dispose();
            if (ReceivingLock != null) ReceivingLock.Dispose();

            if (MacKey) for (int k=0; k<Studio.HasVariables; k++)
            {
                LastfmBase WidgetInfo = Studio[k];
                if (RegistrantName == null) WidgetInfo.AnyIsHiddenBy(null, true); else WidgetInfo.Display(RegistrantName);
            }
            GC.SuppressFinalize(this);

        }
        #endregion


        #region Internal methods
        internal int ConvertNum(int RetentionDays)
        {
            if (BTreeMatches == null) return 0;
            if (BTreeMatches.ErrorHandlers == null) return 0;

            int Result = 0;
            PartialFilter cc = BTreeMatches.ErrorHandlers.Studio;
            for (int j = 0; j < cc.HasVariables; j++)
            {
                if (cc[j].ToDelete && cc[j].IsSecondary < RetentionDays)
                {                    
                    int HPerc = cc[j].TypeMode;
                    if (HPerc > 0) HPerc--;
                    Result +=  HPerc*cc[j].IsSpecialName.ColCount;
                }
            }
            return Result;
        }

        internal int VerifyFormat(int InvertedList)
        {
            int Result = 0;
            for (int j = 0; j < Studio.HasVariables; j++)
            {
                if (Studio[j].ToDelete && Studio[j].IsSecondary < InvertedList)
                {
                    int HPerc = Studio[j].TypeMode;
                    if (HPerc > 0) HPerc--;
                    Result += HPerc * Studio[j].IsSpecialName.ColCount;
                }
            }
            return Result;
        }


        internal int MaxLinesTest(int CalendarName)
        {
            if (BTreeMatches == null) return 0;
            if (BTreeMatches.ErrorHandlers == null) return 0;

            int Result = 0;
            PartialFilter cc = BTreeMatches.ErrorHandlers.Studio;
            for (int j = 0; j < cc.HasVariables; j++)
            {
                if (cc[j].ToDelete && cc[j].CodeSize < CalendarName)
                {
                    Result += cc[j].TypeMode;
                }
            }
            return Result;
        }

        internal void GetLCID(int ResultUrl, int InvalidSlug, int ViewType, int ChildPopup)
        {
            if (MouseDown == null) MouseDown = new BsonUndefined(IsSpecialName.Left + ChildPopup);
            MouseDown.DoXmlEscape(InvalidSlug, ViewType, ResultUrl);
        }

        internal void IsPrimType(int HostFactories, int TargetFolder, int NavigateToData, int BottomPadding)
        {
            FlagVirtual+=HostFactories;
            if (BTreeMatches!=null) BTreeMatches.GetLCID(HostFactories, TargetFolder, NavigateToData, BottomPadding);
        }

        internal void ReadElemValue(int IsDistinct, int ServicePoint, int Exterior, int Jobname)
        {
            if (WebSocketFunc == null) WebSocketFunc = new BsonUndefined(IsSpecialName.Top + Jobname);
            WebSocketFunc.DoXmlEscape(ServicePoint, Exterior, IsDistinct);
        }

        internal void Input7(int IgnoredIfNull, int RootNode, int MediaPath, int HasEvents)
        {
            Closes += IgnoredIfNull;
            if (BTreeMatches != null) BTreeMatches.ReadElemValue(IgnoredIfNull, RootNode, MediaPath, HasEvents);
        }

        internal bool TestOneBinary()
        {
            if (ErrorHandlers != null) return true;
            for (int u = 0; u < Studio.HasVariables; u++)
            {
                if (Studio[u].TestOneBinary()) return true;
            }
            return false;
        }

        internal bool ReadTimestamp()
        {
            LastfmBase Band = this;
            while (Band != null)
            {
                if (Band.IsFatalEnabled != null && Band.IsFatalEnabled.AllFoldings != 0) return false;
                Band = Band.BTreeMatches;
            }
            return true;
        }

        internal bool GetCurrentOp()
        {
            LastfmBase Band = this;
            while (Band != null)
            {
                if (Band.IsFatalEnabled != null && Band.IsFatalEnabled.AllFoldings != Band.SkipFrames-1) 
                    return false;
                Band = Band.BTreeMatches;
            }
            return true;
        }

        internal void StatusMessage1(GenProxy VisitorPlugins)
        {
            if (TokenCookieKey != null) TokenCookieKey.GetCtorArgs();
            if (VisitorPlugins ==  GenProxy.None) return;
            
            GenProxy Proxy = VisitorPlugins;
            if (VisitorPlugins ==  GenProxy.AllExpressions) Proxy =  GenProxy.LineMiddle;

            for (int k=0; k<Studio.HasVariables; k++)
            {
                IdMap2 Data = Studio[k].IsFatalEnabled;
                if (Data != null) Data.OraclePaging();

                Studio[k].StatusMessage1(Proxy);
            }
        }

        internal void FromRgbColor(GenProxy RequiredInput)
        {
            if (TokenCookieKey == null) return;

            TokenCookieKey.ItemQuestion1();
            if (RequiredInput ==  GenProxy.None) return;
            
            GenProxy Proxy = RequiredInput;
            if (RequiredInput ==  GenProxy.AllExpressions) Proxy =  GenProxy.LineMiddle;

            for (int k=0; k<Studio.HasVariables; k++)
            {
                IdMap2 Data = Studio[k].IsFatalEnabled;
                if (Data != null) Data.OraclePaging();

                Studio[k].StatusMessage1(Proxy);
            }
        }

        internal bool JobWasExecuted()
        {
            if (TokenCookieKey == null) return true;
            return TokenCookieKey.GetSplitValues();
        }

        internal void TestTrueFalse(bool BindingCreator)
        {
            DeleteTrigger = BindingCreator;

            if (Studio != null) for (int j=Studio.HasVariables - 1; j >= 0; j--) Studio[j].TestTrueFalse(BindingCreator);

        }
        #endregion

        #region PassBetweenVisitors
        internal bool DeleteTrigger=false;
        internal int FlagVirtual=0;
        internal int Closes=0;
        internal int StringEmpty = 0;
        internal int UIntLogTable = 0;
        internal int StartCol = 0;
        internal BsonUndefined MouseDown = null;
        internal BsonUndefined WebSocketFunc = null;
        internal bool EntryGoto = false;
        internal int FpSave = 0;
        internal TDerivedClass ReceivingLock = null;
        internal JobFile WebBrowser1 = null;

        [ResourceTypeIs]
        internal LastfmBase ErrorHandlers=null;
        internal bool ToDelete=false;
        internal int TypeMode=0;
        #endregion
    

    }

}
