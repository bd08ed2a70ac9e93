using System.Collections.Generic;
using FlexCel.Core;

#if FULLYMANAGED
using System.Drawing.Drawing2D;
#else
#endif

namespace FlexCel.Render
{
	internal class ConfigA
	{
		private TFlxFormat[,] IsFistNonWs;
		private int EqualsArray;
		private int BaseRuleSet;
		private int CmdLineList;
		private int Changes;
		private byte[] FormatMap;
		private byte[] InnerObjects;
        
		internal ConfigA(int UriFormatText, int HttpResponse, int DisabledMode, int SalePrice)
		{
			EqualsArray = UriFormatText;
			BaseRuleSet = HttpResponse;
			CmdLineList = DisabledMode + 1;
			Changes = SalePrice + 1;
		    IsFistNonWs = new TFlxFormat[CmdLineList, Changes];	   		
			FormatMap = new byte[CmdLineList];
			InnerObjects = new byte[Changes];
		}

		internal bool Configure(int HttpNotFound, int DeletedCount)
		{
			return HttpNotFound >= EqualsArray && HttpNotFound < EqualsArray + CmdLineList && DeletedCount >= BaseRuleSet && DeletedCount < BaseRuleSet + Changes;
		}

		internal bool TestFindNulls(int PreviewLink, int Birthday)
		{
			return Configure(PreviewLink, Birthday) && IsFistNonWs[PreviewLink - EqualsArray, Birthday - BaseRuleSet] != null; 
		}

		internal void MakeLevelsAuto(int IsProcessed, int OhlohUser, TFlxFormat LockTime)
		{
			if (!Configure(IsProcessed, OhlohUser)) return; 
			IsFistNonWs[IsProcessed - EqualsArray, OhlohUser - BaseRuleSet] = LockTime; 
		}

		internal TFlxFormat MaskAvg(int LessThan, int IsTableEntity)
		{
			return IsFistNonWs[LessThan - EqualsArray, IsTableEntity - BaseRuleSet];
		}

		internal byte RoundingNeeded(int Configurates)
		{
			return FormatMap[Configurates - EqualsArray];
		}

		internal byte RedrawText(int IsAcquired)
		{
			return InnerObjects[IsAcquired - BaseRuleSet];
		}

		internal void RemoveOrThrow(int DuplicateLayer, byte RunningVersion)
		{
			FormatMap[DuplicateLayer - EqualsArray] = RunningVersion;
		}

		internal void ListContainers(int IsFull, byte VariableName)
		{
			InnerObjects[IsFull - BaseRuleSet] = VariableName;
		}
	}

	internal class SspiHandle
	{
		private ConfigA Automatic;
		private Dictionary<int, TFlxFormat> StandardScheme;


		public SspiHandle()
		{
			StandardScheme = new Dictionary<int, TFlxFormat>();
		}

		private bool ReplyWith(ExcelFile BeginRegexType, int LayoutName, int Issued)
		{
			byte RowStatus = 0;
			byte ColStatus = 0;
			bool HasVisibleCache = false;

			if (Automatic != null && Automatic.Configure(LayoutName, Issued))
			{	
				RowStatus = Automatic.RoundingNeeded(LayoutName);
				ColStatus = Automatic.RedrawText(Issued);
				HasVisibleCache = true;
			}

			if (RowStatus == 0) 
			{
				int RowHeight = BeginRegexType.GetRowHeight(LayoutName, true);
				if (RowHeight > 0) RowStatus = 1;
				else RowStatus = 2;
				if (HasVisibleCache) Automatic.RemoveOrThrow(LayoutName, RowStatus); 
			}
			if (ColStatus == 0) 
			{
				int ColWidth = BeginRegexType.GetColWidth(Issued, true);
				if (ColWidth > 0) ColStatus = 1;
				else ColStatus = 2;
				if (HasVisibleCache) Automatic.ListContainers(Issued, ColStatus); 
			}

			return ColStatus == 1 && RowStatus == 1;
		}

		public TFlxFormat GetAssociation(ExcelFile Value4, int InLock, int ConditionType, bool IsEnabled)
		{
            int f = Value4.DefaultFormatId; 

			bool IsVisible = IsEnabled || ReplyWith(Value4, InLock, ConditionType); 
			if (IsVisible)
			{
				if (Automatic != null && Automatic.TestFindNulls(InLock, ConditionType)) return Automatic.MaskAvg(InLock, ConditionType);
				f = Value4.GetCellVisibleFormat(InLock, ConditionType); 
			}


			TFlxFormat DefaultCellCached;
			if (!StandardScheme.TryGetValue(f, out DefaultCellCached))
			{
				DefaultCellCached = Value4.GetFormat(f);
				StandardScheme[f] = DefaultCellCached; 
			}

			if (IsVisible)
			{

				TFlxFormat CachedCopy = Value4.ConditionallyModifyFormat(DefaultCellCached, InLock, ConditionType);
				if (CachedCopy != null)
				{
					if (Automatic != null) if (IsVisible) Automatic.MakeLevelsAuto(InLock, ConditionType, CachedCopy);
					return CachedCopy;
				}
			}
			if (Automatic != null) if (IsVisible) Automatic.MakeLevelsAuto(InLock, ConditionType, DefaultCellCached);
			return DefaultCellCached;
		}

		public void FromBgr()
		{
			StandardScheme.Clear();
		}

		public void AddLocalName(TXlsCellRange ExceptionText)
		{
			Automatic = new ConfigA(ExceptionText.Top, ExceptionText.Left, ExceptionText.RowCount, ExceptionText.ColCount);
		}

		public void IncrementTest()
		{
			Automatic = null;
		}
	}

	internal class Accept
	{                           
		private List<TXlsCellRange> ListDict;
		internal Accept()
		{
			ListDict = new List<TXlsCellRange>();
		}
        
		internal bool CreateMethod(int RuleSet, int ImageSource, out int DesiredXPos)
		{
			for (int i = ListDict.Count - 1; i >= 0; i--) //write the last write in the file.
			{
				TXlsCellRange cr = ListDict[i];
				if (cr.HasRow(RuleSet) && cr.HasCol(ImageSource)) 
				{
					DesiredXPos = i;
					return true;
				}
			}
			DesiredXPos = -1;
			return false;
		}
		
		internal bool GetDisplayName(int TildeToken, int AuthType)
		{
			int i;
			return CreateMethod(TildeToken, AuthType, out i);
		}

		internal void TestQuartz558(int Explain, int ThisName, int ActivityType, int Writable)
		{
			ListDict.Add(new TXlsCellRange(Explain, ThisName, ActivityType - 1, Writable -1));
		}

		internal void GetToolbar(int CurrentResult)
		{
			for (int i = ListDict.Count - 1; i >= 0; i--) 
			{
				TXlsCellRange cr = ListDict[i];
				if (cr.Bottom < CurrentResult) ListDict.RemoveAt(i);
			}
		}

		internal TXlsCellRange this[int IsExpando]
		{
			get{return ListDict[IsExpando];}
		}
    }
}
