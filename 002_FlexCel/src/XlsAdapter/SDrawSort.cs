/*
 * Small records that can copy themselves; WriteDelegate and SspiPackage can also write their parts
 * and report their size. Each optional part is copied through ItemsSample.CreateMatch, and the
 * always-present LeafCmplx128 through AppendHeader. The write and size methods skip the optional
 * part when it is null.
 */
using System.Collections.Generic;
using FlexCel.Core;
using FlexCel.XlsAdapter.Serialization;
using FlexCel.Render;

namespace FlexCel.XlsAdapter
{
	internal class WriteDelegate
	{
		[Serialize(null)] internal FnMethod Public;
		[Serialize(typeof(LeafCmplx128))] internal LeafCmplx128 OnStage = new LeafCmplx128();

		internal WriteDelegate TestLengthTwo(CreateBug ResultPath) 
        {
            WriteDelegate FiendDup = new WriteDelegate() {Public = (FnMethod)ItemsSample.CreateMatch(Public, ResultPath)};
            FiendDup.OnStage.AppendHeader(OnStage, ResultPath);

            return FiendDup;
        }
	
				
		/// <summary>
		/// Writes Public first when present, then OnStage, which is always written.
		/// </summary>
		internal void GetFieldNames(MessageOpcode ReadLocalTime, AMapEntry RogueProperty)
		{
			if (Public != null) Public.GetProfile(ReadLocalTime, RogueProperty, 0);

            OnStage.Tailoff(ReadLocalTime, RogueProperty, 0);
		}

		/// <summary>
		/// The size is OnStage.HasSymbols plus Public's size, or just OnStage.HasSymbols when
		/// Public is null.
		/// </summary>
		internal int EvaluateList()
		{
            return (Public == null ? 0 : Public.InitToolbar()) + 
				   (int) OnStage.HasSymbols;
		}

		internal void EnumEventProps()
		{

		}
	}

	internal class Event2
	{
		public readonly List<DropTarget> EndColumn = new List<DropTarget>();
		public TXlsCellRange CommentName;
		public QuitValue SegmentLength;
		public LeafChar YOffset;

		/// <summary>
		/// Returns a copy moved by ListItemValue rows and SubFlowMode columns; for a CommentName
		/// with Top 3 and Left 2, a shift of (2, 1) offsets it to (5, 3).
		/// </summary>
		public Event2 ChangeType (int ListItemValue, int SubFlowMode)
		{
			Event2 Fiend = new Event2();
			if (CommentName != null) Fiend.CommentName = CommentName.Offset(CommentName.Top + ListItemValue, CommentName.Left + SubFlowMode);

			for (int i = 0; i < EndColumn.Count; i++)
			{
				Fiend.EndColumn.Add(EndColumn[i].GetSystemStats());
			}


			if (SegmentLength != null) Fiend.SegmentLength = SegmentLength.BindOrderBy();
			Fiend.YOffset = LeafChar.BindSingle(YOffset);

			return Fiend;

		}
	}


	internal class DropTarget
	{


		/// <summary>
		/// Holds no data, so a copy is just a new instance.
		/// </summary>
		public DropTarget GetSystemStats()
		{

			return new DropTarget();
		}
	}





	internal class SspiPackage
	{
		[Serialize] internal SaveCommand ZeroPosition;
		[Serialize(typeof(LeafCmplx128))] internal LeafCmplx128 KeySelector = new LeafCmplx128();


		internal SspiPackage GetTeam(CreateBug IsUnmanaged)
		{
			
			SspiPackage SectionBase = new SspiPackage()
			{
                ZeroPosition = (SaveCommand)ItemsSample.CreateMatch(ZeroPosition, IsUnmanaged)
			};
			SectionBase.KeySelector.AppendHeader(KeySelector, IsUnmanaged);
			return SectionBase;
		}

		/// <summary>
		/// With no ZeroPosition nothing is written, not even KeySelector, and CreatePlugin returns
		/// 0 to match.
		/// </summary>
		internal void AddKeyToIndex(MessageOpcode Bodytype, AMapEntry ReplaceMode)
		{
            if (ZeroPosition != null)
            {
                ZeroPosition.GetProfile(Bodytype, ReplaceMode, 0);
                KeySelector.Tailoff(Bodytype, ReplaceMode, 0);
            }
		}


		internal long CreatePlugin() 
        {
            if (ZeroPosition == null) return 0;
            return ZeroPosition.InitToolbar() +
                   KeySelector.HasSymbols;
        }
	}
}
