/*
 * Wraps a list of T in which every change sets Statistics, while Graph1 records that GoToNextTab
 * has sorted the list with TypeIdentity. ReadOnly and FillProperty pass their arguments on to each
 * item's SetSize or AddPolicies.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class DisplayFlags<T> where T: RedBranchVal
        {
		protected List<T> Isunaligned;
		/// <summary>
		/// Comparer used by GoToNextTab. Nothing here assigns it, and List.Sort uses the default
		/// comparer of T when it is null.
		/// </summary>
		protected IComparer<T> TypeIdentity;
		protected bool Graph1;
		protected bool Statistics;

		internal DisplayFlags()
			{
			Graph1 = false;
			Isunaligned = new List<T>();
			}

		internal void InitFromString(T TagCacheData)
			{
			Isunaligned.Add(TagCacheData);
			// Adding an item clears the sorted flag, since the appended item can break the order.
			Graph1 = false;
			Statistics = true;
			}


		internal void TestCommit(int HourlyWage, T IsRetryable)
			{
			Isunaligned.Insert(HourlyWage, IsRetryable);
			Statistics = true;
			}

		protected void BoolToInt(T KeysAsRegexs, int CommandRunner)
			{
			Isunaligned[CommandRunner] = KeysAsRegexs;
			Statistics = true;
			}


		internal T this[int IsCompound]
			{
			get
				{
				
				return Isunaligned[IsCompound];
				}
			set
				{
				BoolToInt(value, IsCompound);
				}
			}


		internal int NavigateBack
			{
			get
				{
				return Isunaligned.Count;
				}
			}

		internal void ReadOnly(TXlsCellRange PrevTokenKind, int Optimisation, int BaseIdentifier, Wrapper3 ModifierType, bool Entries)
			{
			// Items are reached through the indexer, and the count is read again on each pass.
			for (int i = 0; i < NavigateBack; i++) 
                           
				this[i].SetSize(PrevTokenKind, Optimisation, BaseIdentifier, ModifierType, Entries);
			}

		internal void FillProperty(TXlsCellRange FillColor, int IsGranted, int FollowUpDays, Wrapper3 CorAppDomain2)
			{
			for (int i = 0; i < NavigateBack; i++)
                        
				this[i].AddPolicies(FillColor, IsGranted, FollowUpDays, CorAppDomain2);
			}

		internal void GoToNextTab()
			{
			Isunaligned.Sort(TypeIdentity);
			Graph1 = true;
			Statistics = true;
			}


		internal void TryGetResult(int CurrentContent)
			{
			Isunaligned.RemoveAt(CurrentContent);
			Statistics = true;
			}

		/// <summary>
		/// Like the other edits, this removal sets Statistics when an item is removed.
		/// </summary>
		internal void ApiVersion(T StartKey)
			{
			if (Isunaligned.Remove(StartKey)) Statistics = true;
			}


        }


}
