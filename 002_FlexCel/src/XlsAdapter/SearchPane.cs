/*
 * Abstract base for an item that holds a list of child restrictions and a saved array of attribute
 * entries. RotateImage saves the entries from VisualTop, leaving out four names and optionally
 * adding an "invalid" entry first. OnPostShutdown later writes them to a Controller1, then asks
 * each child to write itself, and then calls ShowInternal. Forward3, GetTypedValue and TryAction
 * pass their arguments on to each non-null child. NewDate builds a copy through the subclass
 * factory AsNullableInt.
 */
using System.Collections.Generic;
using System;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal abstract class SearchPane<T>where T: PackerEncoding
	{
		/// <summary>
		/// Stays null until RotateImage runs. While it is null, OnPostShutdown writes nothing.
		/// </summary>
		private SimpleJob2[] Thissym;
		protected List<T> Restrictions;

        #region Constructors
        protected SearchPane()
		{
			Restrictions = new List<T>();
		}

        #endregion

        #region Abstract
		
		protected void RotateImage(EnableAll VisualTop, bool DefaultKey)
		{
			List<SimpleJob2> aXmlns = new List<SimpleJob2>();

			if (DefaultKey)
			{
				// Added before the copied entries. The filter below drops any "invalid" that comes
				// from VisualTop, so the name appears at most once.
				aXmlns.Add(new SimpleJob2(string.Empty, "invalid", "true", string.Empty));
			}

			foreach (SimpleJob2 Search in VisualTop.Optionals())
			{
				// OnPostShutdown writes refreshOnLoad and upgradeOnRefresh itself, and only when
				// HasFixedSize is true.
				if (Search.ResolveResults != "id" && Search.ResolveResults != "invalid" && Search.ResolveResults != "refreshOnLoad" && Search.ResolveResults != "upgradeOnRefresh")
				{
					aXmlns.Add(Search);
				}
			}

			Thissym = aXmlns.ToArray();
		}

		internal void OnPostShutdown(Controller1 IdMemberMap, string MaxTimeToLive, bool HasFixedSize)
		{
			// Returns before any call on IdMemberMap, so ShowInternal is skipped too.
			if (Thissym == null)
			{
				return;
			}

			IdMemberMap.ThrowIfFrozen(MaxTimeToLive, true);
			foreach (SimpleJob2 aXmlns in Thissym)
			{
				// Entries in the XML namespace-declaration namespace are not written.
				if (aXmlns.Cres2 != "http://www.w3.org/2000/xmlns/")
				{
					if (aXmlns.ResolveResults == "cacheId")
					{
						// The value comes from the subclass's DebugMessages, not from the saved
						// entry.
						IdMemberMap.FirstCall("cacheId", DebugMessages);
					}
					else
					{
						IdMemberMap.CalcMD5(aXmlns.IsIndexer, aXmlns.Cres2, aXmlns.ResolveResults, aXmlns.UsingScope);
					}
				}
			}

			if (HasFixedSize)
			{
				IdMemberMap.StopTotal("refreshOnLoad", true);
				IdMemberMap.StopTotal("upgradeOnRefresh", true);
			}

			foreach(PackerEncoding a in Restrictions)
			{
				a.FindField(IdMemberMap);
			}

			// Called last, after the entries, the two flags and every child.
			IdMemberMap.ShowInternal();
		}

		internal void Forward3(TXlsCellRange HttpsRequired, int SwitchSections, int InLock, Birthdate InitLocals)
		{
			for (int i = 0; i < Restrictions.Count; i++)
			{
				T Item = Restrictions[i];

				if (Item != null)
				{
					Item.Nonnegative(HttpsRequired, SwitchSections, InLock, InitLocals);
				}
			}
		}

		internal void GetTypedValue(TXlsCellRange RecentData, int ILOffset, int AcceptUrl, Birthdate LBraceToken)
		{
			for (int i = 0; i < Restrictions.Count; i++)
			{
				T Item = Restrictions[i];

				if (Item != null)
				{
					Item.MatchProperty(RecentData, ILOffset, AcceptUrl, LBraceToken);
				}
			}
		}

		internal void TryAction(int IsRoot, int BuildNumber, SubSubSubDest IsStaticCache)
		{
			for (int i = 0; i < Restrictions.Count; i++)
			{
				T Item = Restrictions[i];

				if (Item != null)
				{
					Item.ResetLine(IsRoot, BuildNumber, IsStaticCache);
				}
			}
		}

		#region ICloneable Members

		/// <summary>
		/// Unlike MemberMapping.IsJsonType, null children are dropped rather than kept. The copy
		/// gets its own array holding the same entries.
		/// </summary>
		internal virtual SearchPane<T> NewDate(Birthdate ForeachToken)
		{
            SearchPane<T> Result = AsNullableInt();

			foreach (T Restriction in Restrictions)
			{
				if (Restriction != null)
				{
					Result.Restrictions.Add((T)(object)EffectData.UpdateName((EffectData)(object)Restriction, ForeachToken));
				}
			}

			if (Thissym != null)
			{
				Result.Thissym = new SimpleJob2[Thissym.Length];
				for (int i = 0; i < Thissym.Length; i++)
				{
					Result.Thissym[i]  = Thissym[i];
				}
			}

			return Result;
		}

        #endregion

        #endregion

		internal abstract long DebugMessages { get; }

		internal abstract SearchPane<T> AsNullableInt();
	}
}
