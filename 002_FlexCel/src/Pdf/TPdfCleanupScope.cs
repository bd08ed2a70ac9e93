/*
 * Writes PDF object framing and resource dictionaries. ListItemData starts and ends indirect
 * objects and formats references to them, taking one of two paths depending on
 * RefundStatus.XrdsUrl. UniquePolicy collects named DockingManager values and sorted,
 * duplicate-free lists of items. AsyncContinue then writes a resources dictionary from that state
 * through the MethodRefSig helpers.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace FlexCel.Pdf
{
	internal static class ListItemData
	{
		/// <summary>
		/// Begins object number BindingCreator. With XrdsUrl set it goes through SetPooled and
		/// SegmentCount.SchemaChanged; otherwise TextSpecBasics registers the number before the
		/// object header is written.
		/// </summary>
		public static void ParseTo(TokenRegistry SegmentCount, RefundStatus OutputProp, int BindingCreator)
		{
			if (OutputProp.XrdsUrl)
			{
				OutputProp.SetPooled(SegmentCount, BindingCreator);
				SegmentCount.SchemaChanged(BindingCreator, OutputProp.LeftJoin(SegmentCount), OutputProp.OpenImpl);
			}
			else
			{
				SegmentCount.TextSpecBasics(BindingCreator, OutputProp);
				MisfireJob.AddJobListener(OutputProp, string.Format(CultureInfo.InvariantCulture, TPdfTokens.GetString(TPdfToken.Obj), BindingCreator));
			}
		}

		/// <summary>
		/// Writes the end-object token only on the path where ParseTo wrote an object header, so
		/// the two calls pair up under the same XrdsUrl state.
		/// </summary>
		public static void GetNextBatch(RefundStatus MobilePhone)
		{
			if (!MobilePhone.XrdsUrl)
			{
				MisfireJob.AddJobListener(MobilePhone, TPdfTokens.GetString(TPdfToken.EndObj));
			}
		}

		#region CallObj
		/// <summary>
		/// Writes a reference to object Employees; NestedArray returns the same text without
		/// writing it.
		/// </summary>
		public static void Require(RefundStatus Quotes, int Employees)
		{
			MisfireJob.AddJobListener(Quotes, string.Format(CultureInfo.InvariantCulture, TPdfTokens.GetString(TPdfToken.CallObj), Employees));
		}

		public static string NestedArray(int ReservedSeats)
		{
			return string.Format(CultureInfo.InvariantCulture, TPdfTokens.GetString(TPdfToken.CallObj), ReservedSeats);
		}
		#endregion
	}

	/// <summary>
	/// MakeRegion stores values by name, and a later call with the same name replaces the earlier
	/// value. Each of the other add methods keeps its list sorted by the element type's default
	/// comparer and ignores an element equal to one already present.
	/// </summary>
	internal class UniquePolicy
	{
		#region Variables
		readonly InMemoryBus Importable = new InMemoryBus();
		readonly System.Collections.Generic.List<ESConsts> HeadRequest = new System.Collections.Generic.List<ESConsts>();
		readonly System.Collections.Generic.List<ModifierEntity> RouteData = new System.Collections.Generic.List<ModifierEntity>();
		readonly System.Collections.Generic.List<MethodFactory> DontCare = new System.Collections.Generic.List<MethodFactory>();
		readonly System.Collections.Generic.List<HtmlHelpers> SystemProperty = new System.Collections.Generic.List<HtmlHelpers>();
		readonly System.Collections.Generic.List<DbiModuleInfo> AllKeys = new System.Collections.Generic.List<DbiModuleInfo>();
		readonly System.Collections.Generic.List<RopeCacheEntry> Level2 = new System.Collections.Generic.List<RopeCacheEntry>();
		#endregion

		#region Methods
		public void MakeRegion(string BoolNull, DockingManager IsNumeric)
		{
			Importable[BoolNull] = IsNumeric;
		}

		internal void LoadList(ESConsts RootUsingScope)
		{
			// BinarySearch returns the complement of the insertion point when the item is absent.
			// For example, with [2, 5] adding 3 yields ~1, so 3 goes in at index 1, giving [2, 3,
			// 5]. A non-negative result means a duplicate, which is skipped.
			int List2KeepSameScrollPos = HeadRequest.BinarySearch(0, HeadRequest.Count, RootUsingScope, null);

			if (List2KeepSameScrollPos < 0)
			{
				HeadRequest.Insert(~List2KeepSameScrollPos, RootUsingScope);
			}
		}

		internal void GetVisualPos(ModifierEntity CompletionList)
		{
			int List2KeepSameScrollPos = RouteData.BinarySearch(0, RouteData.Count, CompletionList, null);

			if (List2KeepSameScrollPos < 0)
			{
				RouteData.Insert(~List2KeepSameScrollPos, CompletionList);
			}
		}

		internal void ConvertChar(MethodFactory IsDefType)
		{
			int List2KeepSameScrollPos = DontCare.BinarySearch(0, DontCare.Count, IsDefType, null);

			if (List2KeepSameScrollPos < 0)
			{
				DontCare.Insert(~List2KeepSameScrollPos, IsDefType);
			}
		}

		internal void OnInlineSByte(HtmlHelpers IsResuming)
		{
			int List2KeepSameScrollPos = SystemProperty.BinarySearch(0, SystemProperty.Count, IsResuming, null);

			if (List2KeepSameScrollPos < 0)
			{
				SystemProperty.Insert(~List2KeepSameScrollPos, IsResuming);
			}
		}

		internal void CompareUnary(RopeCacheEntry LastAccessDate)
		{
			int List2KeepSameScrollPos = Level2.BinarySearch(0, Level2.Count, LastAccessDate, null);

			if (List2KeepSameScrollPos < 0)
			{
				Level2.Insert(~List2KeepSameScrollPos, LastAccessDate);
			}
		}

		internal void SyncUpBase(DbiModuleInfo CredentialData)
		{
			int List2KeepSameScrollPos = AllKeys.BinarySearch(0, AllKeys.Count, CredentialData, null);

			if (List2KeepSameScrollPos < 0)
			{
				AllKeys.Insert(~List2KeepSameScrollPos, CredentialData);
			}
		}

		/// <summary>
		/// Writes the resources key and then a dictionary whose entries come from the MethodRefSig
		/// helpers in this order. OnFirstWrite is passed by reference to DisabledMode1 and can
		/// change there.
		/// </summary>
		internal void AsyncContinue(RefundStatus RightMost, TokenRegistry Members, ref int OnFirstWrite)
		{
			MisfireJob.AddJobListener(RightMost, TPdfTokens.GetString(TPdfToken.ResourcesName));
			BrowserFixture.ResumeTriggers(RightMost);

			MethodRefSig.RunTest(RightMost, Members, Importable);
			MethodRefSig.IListCopyTo(RightMost, Members, HeadRequest);
			MethodRefSig.DisabledMode1(RightMost, Members, RouteData, DontCare, SystemProperty, ref OnFirstWrite);
			MethodRefSig.EndReply(RightMost, Members, Level2);

			BrowserFixture.ApplyDefaults(RightMost);
		}
		#endregion
	}
}
