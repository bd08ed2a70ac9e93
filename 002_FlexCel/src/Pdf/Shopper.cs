/*
 * Keeps StubConnection entries in insertion order and forwards each call to every entry.
 * CachedValues joins the ids the entries return, and NumberComplex and AddSubscriber look only at
 * BecomeClone entries.
 */
using System;
using System.Collections.Generic;
using System.Text;
using FlexCel.Core;

namespace FlexCel.Pdf
{
	internal class Shopper
	{
		#region Private Fields
		private List<StubConnection> SyncingUp;
		#endregion

		#region Constructors
		internal Shopper()
		{
			SyncingUp = new List<StubConnection>();
		}
		#endregion

		#region Public Properties
		internal int SomeField1
		{
			get
			{
				return SyncingUp.Count;
			}
		}
		#endregion

		#region Private Methods
		/// <summary>
		/// Entries returning a negative id are skipped. Ids 5 and 7 give their two GuessHintType
		/// values separated by a space, wrapped in array tokens unless CacheHits is true. No ids
		/// gives String.Empty.
		/// </summary>
		internal string CachedValues(MethodExpr IsSingleLine, Notify HttpBadRequest, bool CacheHits)
		{
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < SomeField1 ; i++)
			{
				int curTagId = SyncingUp[i].TryFindColumn(IsSingleLine, HttpBadRequest, CacheHits);
				if (curTagId >= 0)
				{
					if (sb.Length > 0) sb.Append(" ");
					sb.Append(SeatQuantity.GuessHintType(curTagId));
				}
			}
			if (sb.Length == 0) return String.Empty;
			if (CacheHits) return sb.ToString();
			return PdbLine.CloseInternal(TPdfToken.OpenArray) + sb.ToString() + PdbLine.CloseInternal(TPdfToken.CloseArray);
		}

		internal void OptimizeBranch(MethodExpr MenuIcon, Notify ReturnValue, Handlers DBProvider)
		{
			for(int i = 0; i < SomeField1; i++)
			{
				SyncingUp[i].LoadBaml(MenuIcon, ReturnValue, DBProvider);
			}
		}

		internal void AlterUrl(MethodExpr ToolLayer)
		{
			for(int i = 0; i < SomeField1 ; i++)
			{
				SyncingUp[i].CreateBlendOp(ToolLayer);
			}
		}
		#endregion

		#region Internal Methods
		internal void UnmapMember(StubConnection ResultUrl)
		{
			SyncingUp.Add(ResultUrl);
		}

		internal bool NumberComplex()
		{
			foreach(StubConnection tag in SyncingUp)
			{
				if (tag is BecomeClone) return true;
			}
			return false;
		}


		/// <summary>
		/// Uses only the first BecomeClone and returns -1 when there is none.
		/// </summary>
		internal int AddSubscriber(MethodExpr RChevron, Notify RoutePattern)
		{
			foreach(StubConnection o in SyncingUp)
			{
				BecomeClone tag = o as BecomeClone;
				if (tag != null) return tag.MakeTreeNode(RChevron, RoutePattern);
			}

			return -1;
		}

		#endregion
	}
}
