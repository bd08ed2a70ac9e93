/*
 * Writes the structure tree root and its two companion objects. FreezeList collects the root's
 * child ids in call order, and IsMatch fixes the root's object id on first use, so both can be
 * called before TransformCall. TransformCall writes the root with K, ParentTree,
 * ParentTreeNextKey, RoleMap and Type entries, then the Nums object and the role map object. All
 * of this happens with TypeUri started by IsBetween, and GetSymReader flushes it at the end.
 */
using System.Collections.Generic;
using System.Globalization;

namespace FlexCel.Pdf
	{
	internal class VolumeInfo
		{
		private int Members = -1;

		private readonly List<int> PushCount = new List<int>();

		public void TransformCall(RefundStatus Telescope, TokenRegistry CacheDiscovery, TimerType Lifetime, IPdfTagActions Models)
		{
			Telescope.IsBetween(CacheDiscovery);
			IsMatch(CacheDiscovery);
			ListItemData.ParseTo(CacheDiscovery, Telescope, Members);

			BrowserFixture.ResumeTriggers(Telescope);

			AddToNamespace(Telescope, PushCount);
	
			int AELinks = CacheDiscovery.BindWhere();
			// ParentTreeNextKey is one past Lifetime.PlatformTags; for example, 12 gives 13.
			BeginResize(Telescope, CacheDiscovery, AELinks, Lifetime.PlatformTags + 1);

			int ins= CacheDiscovery.BindWhere();
			EmitWriteField(Telescope, CacheDiscovery, ins);

			BrowserFixture.DeleteCore(Telescope, TPdfToken.TypeName, TPdfToken.StructTreeRootName);

			BrowserFixture.ApplyDefaults(Telescope);

			ListItemData.GetNextBatch(Telescope);
			// The two referenced objects are written only after the root object is closed, using
			// the ids reserved above.
			OnInlineSwitch(Telescope, CacheDiscovery, AELinks, Lifetime);
			DeleteFold1(Telescope, CacheDiscovery, ins, Models);
			Telescope.GetSymReader(CacheDiscovery);
		}

		/// <summary>
		/// A single id follows the key after a space, and several ids go in an array. Each id but
		/// the last is held back one step, so the last can be written separately. An empty or null
		/// sequence writes nothing, not even the key. Example: [3, 7, 9] writes the key, the
		/// opening bracket, 3, 7, 9 and the closing bracket.
		/// </summary>
		internal static void AddToNamespace(RefundStatus NewEndTime, IEnumerable<int> DockItem)
		{
			if (DockItem == null) return;
			int i = 0;
			int digitCols = 0;

			foreach (int p in DockItem)
			{
				if (i == 0) NewEndTime.EscapesQuotes(TPdfTokens.GetString(TPdfToken.KName));
				if (i > 0)
				{
					if (i == 1) NewEndTime.EscapesQuotes(TPdfTokens.GetString(TPdfToken.OpenArray));
					NewEndTime.AddJobListener(digitCols.NestedArray());
				}

				digitCols = p; 
				i++;
			}

			if (i == 1)
				NewEndTime.EscapesQuotes(" ");

			if (i > 0)
				NewEndTime.EscapesQuotes(digitCols.NestedArray());

			if (i > 1)
				NewEndTime.EscapesQuotes(TPdfTokens.GetString(TPdfToken.CloseArray));
		}

		private void BeginResize(RefundStatus ChildProperty, TokenRegistry CustomerName, int CurrentChunk, int InstanceId)
		{
			ChildProperty.Grouping4(TPdfToken.ParentTreeName, CurrentChunk.NestedArray());
			ChildProperty.ClearBit(TPdfToken.ParentTreeNextKeyName, InstanceId);
		}

		private void OnInlineSwitch(RefundStatus IsNewSlot, TokenRegistry InnerException, int ReferenceCount, TimerType FindCoffeeShop)
		{
			ListItemData.ParseTo(InnerException, IsNewSlot, ReferenceCount);
			IsNewSlot.ResumeTriggers();
			IsNewSlot.EscapesQuotes(TPdfTokens.GetString(TPdfToken.NumsName));
			IsNewSlot.EscapesQuotes(TPdfTokens.GetString(TPdfToken.OpenArray));

			for (int i = 0; i < FindCoffeeShop.TheInt1; i++)
			{
				IconLoader sp = FindCoffeeShop[i];
				// Entries where either number is negative are left out of the Nums array.
				if (sp.CmdLineArgsVar < 0 || sp.GettingContent < 0) continue;
				IsNewSlot.EscapesQuotes(sp.CmdLineArgsVar.ToString(CultureInfo.InvariantCulture) + " ");
				IsNewSlot.AddJobListener(sp.GettingContent.NestedArray());
			}

			IsNewSlot.EscapesQuotes(TPdfTokens.GetString(TPdfToken.CloseArray));

			BrowserFixture.ApplyDefaults(IsNewSlot);
			ListItemData.GetNextBatch(IsNewSlot);
		}

		private void EmitWriteField(RefundStatus BindByName, TokenRegistry IsThreadSafe, int Include)
		{
			BindByName.Grouping4(TPdfToken.RoleMapName, Include.NestedArray());
		}

		private void DeleteFold1(RefundStatus HostName, TokenRegistry ProfileValues, int Succeed, IPdfTagActions IsIterator)
		{
			ListItemData.ParseTo(ProfileValues, HostName, Succeed);
			HostName.ResumeTriggers();

			IsIterator.DefineRoles(new FrameCookie(HostName));
			BrowserFixture.ApplyDefaults(HostName);
			ListItemData.GetNextBatch(HostName);
		}

		internal int IsMatch(TokenRegistry Definition)
		{
			// The id is assigned once, so TransformCall and earlier callers share the same root
			// id.
			if (Members < 0) Members = Definition.BindWhere();
			return Members;
		}

		internal void FreezeList(int JumpList)
		{
			PushCount.Add(JumpList);
		}
	}
	}
