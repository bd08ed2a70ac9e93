/*
 * Holds an ordered list of GenDelegate values and compares lists by content. NavigateTo builds a
 * separate copy through ClosePopup, and TestEmpty replaces the contents with another list's
 * entries. Unprocessed and GetViewEngine convert between the stored values and a
 * TConditionalFormatValueList.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

#pragma warning disable 1591

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// List on conditional format values (>100, Between 50 and 90, >=Average, etc.)
	/// </summary>
	internal class OptionChanged
	{
		private readonly List<GenDelegate> ActionEntries = new List<GenDelegate>();
	
		#region Properties
  
		public int PackageId
		{
			get{return ActionEntries.Count;}
		}

		public OptionChanged NavigateTo(CoreTick Fullscreen)
		{
			OptionChanged
				newCfv = new OptionChanged();

			for (int i = 0; i < ActionEntries.Count; i++)
			{
				newCfv.HasWildcards(ActionEntries[i].ClosePopup());
				if (newCfv[i].FailedCount != null) NoRetry.CountedWrap(newCfv[i].FailedCount, Fullscreen);
			}

			return newCfv;
		}

		public override bool Equals(object PaidDate)
		{
			OptionChanged ae = PaidDate as OptionChanged;
			if (ae == null) return false;
			if (ae.PackageId != this.PackageId) return false;

			for (int i = 0; i < ae.PackageId; i++)
			{
				if (!object.Equals(this.ActionEntries[i], ae.ActionEntries[i])) return false;
			}
			return true;
		}
	
		/// <summary>
		/// The hash is based on the contents, the same as Equals.
		/// </summary>
		public override int GetHashCode()
		{
			// Starts from the count and folds in each entry with factor 31, with a null entry
			// adding 0. For hashes h1 and h2 the result is (2 * 31 + h1) * 31 + h2, and it wraps
			// on overflow.
			int Result = PackageId;
			for (int i = 0; i < ActionEntries.Count; i++)
			{
				GenDelegate v = ActionEntries[i];
				unchecked { Result = Result * 31 + (v == null ? 0 : v.GetHashCode()); }
			}
			return Result;
		}
	
		public void HasWildcards(GenDelegate SecretKey)
		{
			// Null values are dropped, so the count can be lower than the number of calls.
			if (SecretKey != null) ActionEntries.Add(SecretKey);
		}

		public GenDelegate this[int IsNegative]
		{
			get
			{
				return ActionEntries[IsNegative];
			}
		}
		#endregion		
	
		public void TestEmpty(OptionChanged ErrorMessages)
		{
            if (ErrorMessages == null || ErrorMessages.ActionEntries == null) return;
		    ActionEntries.Clear();
			for (int i = 0; i < ErrorMessages.PackageId; i++)
			{
				// The same entry objects are added to this list, not copies of them.
				ActionEntries.Add(ErrorMessages.ActionEntries[i]);
			}
		}

		internal void Unprocessed(MockSocket ResizePalette, TConditionalFormatValueList StatusBarText, int DeviceType)
		{
			StatusBarText.Clear();
			// Converts entries from index DeviceType onward. When DeviceType is at least the
			// count, StatusBarText is left empty after the Clear.
			for (int i = DeviceType; i < PackageId; i++)
			{
				StatusBarText.Add(ActionEntries[i].Comeback(ResizePalette));
			}
		}

		internal void GetViewEngine(ExcelFile CurrentResult, TConditionalFormatValueList IsGranted, bool SpecialsBag)
		{
			if (IsGranted == null) return ;
			if (SpecialsBag) ActionEntries.Clear();
			for (int i = 0; i < IsGranted.Count; i++)
			{
				ActionEntries.Add(GenDelegate.ResourceTypeIs(CurrentResult, IsGranted[i]));
			}
		} 
	}

}
