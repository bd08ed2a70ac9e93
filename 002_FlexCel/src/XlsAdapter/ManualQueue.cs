/*
 * A record derived from ArrayComparer that keeps up to three RootModule references in Sealed. Each
 * one is mirrored as a long stored at offset 4 + i*4 from Startpoint in MergeResult, alongside
 * values at offsets 0, 16 and 20. The second constructor either keeps ids for slots 0 and 1
 * pending, for GetCompileUnit to resolve through a Scheduler, or stores them directly. OnExpanding
 * builds a copy whose modules come from GetAccessor. PartialCycle2 and GetCompileUnit rebuild
 * Sealed from the stored values through EnumScope.AutoSend.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class ManualQueue : ArrayComparer
	{
		/// <summary>
		/// Slots 0, 1 and 2 are exposed as NegativeOne, UrlData and TokenSecret.
		/// </summary>
		private RootModule[] Sealed;
		/// <summary>
		/// Pending id for slot 0, kept only when IsHideBySig is true; GetCompileUnit uses it once
		/// and then zeroes it.
		/// </summary>
		private int StringSize;
		private int ViaWiFiNetwork;

		#region Functors
		#region const
		internal ManualQueue(OAuthToken OptionValues, NewDelegate DeletedCount, FileMetadata FalseBool, ServiceRemoved TypeArgument): 
			base(OptionValues, DeletedCount, FalseBool, TypeArgument)
		{
			// Both constructors allocate the three slots before anything touches them.
			OnResponse();	
		}

		internal ManualQueue(OAuthToken Endtime, int RealObject, int  IsStatic, int NewNode, int CustomerName, int DefaultTitle, bool IsHideBySig, NewDelegate Rating, FileMetadata OmitRootObject, ServiceRemoved Flags32): 
			base(Endtime, Rating, OmitRootObject, Flags32)
		{
			OnResponse();

			PageEnumerator = OmitRootObject.PipelineItems.CheckAll();

			// Non-positive counts leave the slot alone. For example, RealObject 7 with IsHideBySig
			// true is held in StringSize until later; with IsHideBySig false, 7 is stored at
			// offset 4 straight away.
			if (RealObject > 0)
			{
				if (IsHideBySig) StringSize = RealObject;
				else EnforceMerge(0, RealObject);
			}

			if (IsStatic > 0)
			{
				if (IsHideBySig) ViaWiFiNetwork = IsStatic;
				else EnforceMerge(1, IsStatic);
			}
			
			// Slot 2 has no pending path; it is resolved later from AutoSend.
			if (NewNode > 0) EnforceMerge(2, NewNode);


			if (CustomerName > 0) SlidingTimeout = CustomerName;
			if (DefaultTitle > 0) DefaultOffset = DefaultTitle;

			DefaultAccept = StartVC;
		}
		#endregion const
		#endregion //Functors

		private void OnResponse()
		{
			Sealed = new RootModule[3];
		}

		protected override VenuePage OnExpanding(int IgnoreAreaUrl, int CommitCalled, FileMetadata LearnMoreLink, NewDelegate ImportsClauses, HorzJoinRec BoundType)
		{
			// The cast relies on the base copy being a ManualQueue.
			ManualQueue Result = (ManualQueue)base.OnExpanding(IgnoreAreaUrl, CommitCalled, LearnMoreLink, ImportsClauses, BoundType);

			// Gives the copy its own array, so it does not share slots with the source.
			Result.OnResponse();
			for (int i = 0; i < 3; i++)
			{
				RootModule api = Sealed[i];
				if (api != null)
				{
					// When GetAccessor yields null, the copy's slot stays null and its stored
					// value becomes 0.
					Result.Sealed[i] = (RootModule)api.GetAccessor(BoundType.AddressType);
					RootModule apiClone = Result.Sealed[i];
					if (apiClone != null)
						Result.EnforceMerge(i, apiClone.IsProtected);
					else Result.EnforceMerge(i, 0);
				}
			}

			Result.PageEnumerator = LearnMoreLink.PipelineItems.CheckAll();
			return Result;
		}

		internal long PageEnumerator
		{
			get {return MergeResult.FindValueIndex(Startpoint, 0); }

			set { MergeResult.DeleteStream(Startpoint, 0, value); }
		}
	
		internal long ReplyUpdated(int IssueMarker)
		{
			// Slot offsets are 4, 8 and 12 for indexes 0, 1 and 2, which ends just before the
			// value at 16.
			return MergeResult.FindValueIndex(Startpoint, 4 + IssueMarker * 4); 
		}

		internal void EnforceMerge(int CONFUSED, long SQLite)
		{
			MergeResult.DeleteStream(Startpoint, 4 + CONFUSED * 4, SQLite);
		}

		internal long SlidingTimeout
		{
			get {return MergeResult.FindValueIndex(Startpoint, 16); }
			set { MergeResult.DeleteStream(Startpoint, 16, value); }
		}

		internal long DefaultOffset
		{
			get { return MergeResult.FindValueIndex(Startpoint, 20); }
			set	{MergeResult.DeleteStream(Startpoint, 20, value);}
		}

		/// <summary>
		/// Clears every slot that holds CurrentView and zeroes its stored value. It returns true
		/// when slot 2 is empty afterwards, including when it was already empty.
		/// </summary>
		internal override  bool CustomMarshal1(RootModule CurrentView)
		{
			for (int i = 0; i < 3; i++)
			{
				if (Sealed[i] == CurrentView)
				{
					Sealed[i] = null;
					EnforceMerge(i, 0);
				}
			}

			return Sealed[2] == null;
		}

		internal override void PartialCycle2()
		{
			// Does nothing unless EnumScope, its PipelineItems and its AutoSend are all present.
			if (EnumScope == null || EnumScope.PipelineItems == null || EnumScope.AutoSend == null) return;

			EnumScope.PipelineItems.IsFullTrust(PageEnumerator);
			for (int i = 0; i < 3; i++)
			{
				// When AutoSend reports a position for the stored value, the slot takes the entry
				// there; otherwise the slot is cleared.
				if (EnumScope.AutoSend.RemoveLink(ReplyUpdated(i), out var Pos))
				{
					Sealed[i] = EnumScope.AutoSend[Pos];
				}
				else Sealed[i] = null;
			}
		}

		internal override void GetCompileUnit( Scheduler HasShopVerb)
		{
			if (EnumScope == null || EnumScope.PipelineItems == null || EnumScope.AutoSend == null) return;

			EnumScope.PipelineItems.IsFullTrust(PageEnumerator);

			// The slot is cleared when there is no pending id or the Scheduler lookup fails. If
			// the lookup succeeds but PerformEnd returns null, the slot is left as it was.
			if (StringSize > 0 && HasShopVerb.TryGetValue(StringSize, out ServiceRemoved s))
			{
				RootModule api = s.PerformEnd<RootModule>();
				if (api != null) 
				{
					Sealed[0] = api;
					EnforceMerge(0, api.IsProtected);
				}
			}
			else Sealed[0] = null;
			StringSize = 0;

			if (ViaWiFiNetwork > 0 && HasShopVerb.TryGetValue(ViaWiFiNetwork, out s))
			{
				RootModule api = s.PerformEnd<RootModule>();
				if (api != null) 
				{
					Sealed[1] = api;
					EnforceMerge(1, api.IsProtected);
				}
			}
			else Sealed[1] = null;
			ViaWiFiNetwork = 0;



			// Only slot 2 is resolved from its stored value here; slots 0 and 1 came from the
			// pending ids above.
			for (int i = 2; i < 3; i++)
			{
				if (EnumScope.AutoSend.RemoveLink(ReplyUpdated(i), out var Pos))
				{
					Sealed[i] = EnumScope.AutoSend[Pos];
				}
				else Sealed[i] = null;
			}

		}

		internal override void DivRem(int AllowNullItems, int ExitFlag, HorzJoinRec Battery)
		{
			RootModule d = Sealed[2];
			// Acts only when slot 2 holds a module that has an accessor for Battery.AddressType
			// and PipelineItems exists.
			if (d != null && d.GetAccessor(Battery.AddressType) != null && EnumScope.PipelineItems !=null)
			{
				EnumScope.PipelineItems.DumbName.TrySetMember(EnumEventProps(this, AllowNullItems, ExitFlag, EnumScope, QuoteName, Battery));
			}
		}

		internal RootModule NegativeOne {get {return Sealed[0];}}
		internal RootModule UrlData {get {return Sealed[1];}}
		internal RootModule TokenSecret {get {return Sealed[2];}}
	}
}
