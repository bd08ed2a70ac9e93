/*
 * Stable top-down merge sort for List<T> with IComparable<T> and for arrays with an IComparer<T>.
 * Each public entry allocates one scratch array the size of the whole input and reuses it for
 * every merge. Every merge fills the scratch from index 0 and copies the merged run back over the
 * half-open range [start, end).
 */
using System;
using System.Collections.Generic;

namespace FlexCel.Core
{
	internal static class CharacterClass
	{
		/// <summary>
		/// Sorts the list, preserving the order of equal items.
		/// </summary>
		public static void PutExpires<T>(List<T> OkCommand) where T : IComparable<T>
		{
			T[] temp = new T[OkCommand.Count];
			NotExists<T>(OkCommand, temp, 0, OkCommand.Count);
		}

		/// <summary>
		/// Recursive function to the merge sort.
		/// </summary>
		internal static void NotExists<T>(List<T> HasLayoutInfo, T[] IsConstant, int EventName, int ApprovedScope) where T : IComparable<T>
		{
			// A range of zero or one elements is already sorted.
			if (checked(ApprovedScope - EventName) <= 1) return;

			// Splits, for example, [0,5) at 2 into [0,2) and [2,5).
			int mid = (checked(EventName + ApprovedScope)) / 2;

			NotExists<T>(HasLayoutInfo, IsConstant, EventName, mid);
			NotExists<T>(HasLayoutInfo, IsConstant, mid, ApprovedScope);
			Escalate<T>(HasLayoutInfo, IsConstant, EventName, mid, ApprovedScope);
		}

		/// <summary>
		/// Copies the list values to another array, merging and sorting them in the process.
		/// </summary>
		/// <param name="ProjectItems">List with the sorted values</param>
		/// <param name="OptionType">Temporary array used for the merge</param>
		/// <param name="ErrorContext">Start of the lower half</param>
		/// <param name="ActionName">Start of the upper half</param>
		/// <param name="IsEndElement">end of upper half</param>
		private static void Escalate<T>(List<T> ProjectItems, T[] OptionType, int ErrorContext, int ActionName, int IsEndElement) where T : IComparable<T>
		{
			int lowi = 0;
			int highi = 0;
			int tempOut = 0;

			int lowEnd = checked(ActionName - ErrorContext);
			int highEnd = checked(IsEndElement - ActionName);

			while (lowi < lowEnd && highi < highEnd)
			{
				// Using <= takes the left item on ties, which keeps equal items in their original
				// order.
				if (ProjectItems[checked(ErrorContext + lowi)].CompareTo(ProjectItems[checked(ActionName + highi)]) <= 0)
				{
					OptionType[tempOut++] = ProjectItems[checked(ErrorContext + lowi++)];
				}
				else
				{
					OptionType[tempOut++] = ProjectItems[checked(ActionName + highi++)];
				}
			}

			// After the main loop one half is used up, so only one of the next two loops copies
			// anything.
			while (highi < highEnd)
			{
				OptionType[tempOut++] = ProjectItems[checked(ActionName + highi++)];
			}

			while (lowi < lowEnd)
			{
				OptionType[tempOut++] = ProjectItems[checked(ErrorContext + lowi++)];
			}

			//Copy temp back into theList
			for (int i = 0; i < checked(IsEndElement - ErrorContext); i++)
			{
				ProjectItems[checked(ErrorContext + i)] = OptionType[i];
			}
		}

		/// <summary>
		/// Uses CustomCodec, so null items sort before all others instead of throwing from
		/// CompareTo.
		/// </summary>
		public static void CtorNullMember<T>(T[] AbsolutePath) where T : IComparable<T>
		{
			T[] temp = new T[AbsolutePath.Length];
			ParseGateCall<T>(AbsolutePath, temp, 0, AbsolutePath.Length, new CustomCodec<T>());
		}

		public static void ClearTake<T>(T[] KeysAsRegexs, IComparer<T> RankCodeKey)
		{
			T[] temp = new T[KeysAsRegexs.Length];
			ParseGateCall<T>(KeysAsRegexs, temp, 0, KeysAsRegexs.Length, RankCodeKey);
		}


		internal static void ParseGateCall<T>(T[] MarkerColor, T[] IsInstance, int PauseSession, int Modulo, IComparer<T> Tracking)
		{
			if (checked(Modulo - PauseSession) <= 1) return;

			int mid = (checked(PauseSession + Modulo)) / 2;

			ParseGateCall<T>(MarkerColor, IsInstance, PauseSession, mid, Tracking);
			ParseGateCall<T>(MarkerColor, IsInstance, mid, Modulo, Tracking);
			SetResetPeriod<T>(MarkerColor, IsInstance, PauseSession, mid, Modulo, Tracking);
		}

		private static void SetResetPeriod<T>(T[] IsAggregate, T[] NLogDir, int HasExited, int OhlohProject, int IsPInvokeImpl, IComparer<T> Search)
		{
			int lowi = 0;
			int highi = 0;
			int tempOut = 0;

			int lowEnd = checked(OhlohProject - HasExited);
			int highEnd = checked(IsPInvokeImpl - OhlohProject);

			while (lowi < lowEnd && highi < highEnd)
			{
				// Ties go to the left half here as well, so the array sort is also stable.
				if (Search.Compare(IsAggregate[HasExited + lowi], IsAggregate[OhlohProject + highi]) <= 0)
				{
					NLogDir[tempOut++] = IsAggregate[checked(HasExited + lowi++)];
				}
				else
				{
					NLogDir[tempOut++] = IsAggregate[checked(OhlohProject + highi++)];
				}
			}

			while (highi < highEnd)
			{
				NLogDir[tempOut++] = IsAggregate[checked(OhlohProject + highi++)];
			}

			while (lowi < lowEnd)
			{
				NLogDir[tempOut++] = IsAggregate[checked(HasExited + lowi++)];
			}

			//Copy temp back into theList
			for (int i = 0; i < checked(IsPInvokeImpl - HasExited); i++)
			{
				IsAggregate[checked(HasExited + i)] = NLogDir[i];
			}
		}
	}
}
