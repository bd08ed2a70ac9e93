using System;
using System.Collections;
using System.Collections.Generic;

using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// Base for a list of records that can be sorted with the comparer in ExitLabel. The flags
	/// track whether the list is currently in sorted order and whether it has changed.
	/// </summary>
	internal class Int32Enum<T> where T: Scanline
	{
		/// <summary>
		/// THIS MEMBER IS FOR INTERNAL USE OF FLEXCEL NEVER SET IT OR CHANGE IT!
		/// </summary>
		protected List<T> TheValue;

		/// <summary>
		/// THIS MEMBER IS FOR INTERNAL USE OF FLEXCEL NEVER SET IT OR CHANGE IT!
		/// </summary>
		protected IComparer<T> ExitLabel;

		/// <summary>
		/// True only right after a sort. Appending clears it, so the next keyed search sorts again
		/// first.
		/// </summary>
		protected bool Win32IconFile;

		/// <summary>
		/// Set by every change made through this class.
		/// </summary>
		protected bool SecondPage;

		internal Int32Enum()
		{
			// A new list counts as unsorted even when it is empty.
			Win32IconFile = false;
			TheValue = new List<T>();
		}

		/// <summary>
		/// Adds an object.
		/// </summary>
		/// <param name="MethodBaseNames">The object to add. It is at the end of the list.</param>
		internal void AddPaintBrush(T MethodBaseNames)
		{
			TheValue.Add(MethodBaseNames);
			// An appended item may be out of order, so sorted order can no longer be assumed.
			Win32IconFile = false;
			SecondPage = true;
		}

		/// <summary>
		/// Inserts an item in an exact position in the list.
		/// </summary>
		/// <param name="AllowsMultipleSelect">The 0 based position.</param>
		/// <param name="TargetFramework">The element to insert.</param>
		internal void RunElevated(int AllowsMultipleSelect, T TargetFramework)
		{
			// Does not clear the sorted flag, so the caller must pick a position that keeps the
			// order.
			TheValue.Insert(AllowsMultipleSelect, TargetFramework);
			SecondPage = true;
		}

		/// <summary>
		/// Replaces an element in the list.
		/// THIS MEMBER IS FOR INTERNAL USE OF FLEXCEL NEVER SET IT OR CHANGE IT!
		/// </summary>
		/// <param name="NumberFormatter">The new element.</param>
		/// <param name="BowDividendImpl">The 0 based position.</param>
		protected void TestUnique(T NumberFormatter, int BowDividendImpl)
		{
			// Replacing an item keeps the sorted flag, so the new key must fit the same position.
			TheValue[BowDividendImpl] = NumberFormatter;
			SecondPage = true;
		}

		/// <summary>
		/// Gets or replaces the element at the specified position.
		/// </summary>
		internal T this[int CheckCycles]
		{
			get
			{
				return TheValue[CheckCycles];
			}
			set
			{
				TestUnique(value, CheckCycles);
			}
		}

		/// <summary>
		/// The amount of elements in the list.
		/// </summary>
		internal int WindowTitle
		{
			get
			{
				return TheValue.Count;
			}
		}

		internal void ClearSetting(FlexCel.Core.TXlsCellRange ElemSizes, int UntilSize, int BottomContext, TConditionalFormatList LibUseLocks, bool NestThreshold)
		{
			// Passes the same arguments to every record in turn, in list order.
			for (int i = 0; i < WindowTitle;  i++) this[i].HasNewEndpoint(ElemSizes, UntilSize, BottomContext, LibUseLocks, NestThreshold);
		}

		internal void TestReturn(FlexCel.Core.TXlsCellRange NewCorporateContribution, int DeriveTags, int PostInvokeScript, TConditionalFormatList ParmOffsets)
		{
			for (int i = 0; i < WindowTitle; i++) this[i].ToSpinOrbitals(NewCorporateContribution, DeriveTags, PostInvokeScript, ParmOffsets);
		}

		internal void TraceData(string ConnectionStates, string VariableName)
		{
			for (int i = 0; i < WindowTitle; i++) this[i].PixelAlign(ConnectionStates, VariableName);
		}

		/// <summary>
		/// Sorts all entries. This operation can be expensive if there are many elements, so do it only once.
		/// </summary>
		internal void OnModulesAdded()
		{
			// A null comparer makes List.Sort fall back to the default comparer for T.
			TheValue.Sort(ExitLabel);
			Win32IconFile = true;
			SecondPage = true;
		}

		/// <summary>
		/// Deletes an element in the list.
		/// </summary>
		/// <param name="BaseUiControls">The 0 based position of the element to delete.</param>
		internal void CtorNullSigner(int BaseUiControls)
		{
			TheValue.RemoveAt(BaseUiControls);
			SecondPage = true;
		}

		/// <summary>
		/// Deletes an item by value.
		/// </summary>
		/// <param name="DestroyerBuilder">The object to remove.</param>
		internal void PushNewItem(T DestroyerBuilder)
		{
			// Removes only the first equal item and, like the other changes, sets the changed flag.
			if (TheValue.Remove(DestroyerBuilder)) SecondPage = true;
		}

	}
}
