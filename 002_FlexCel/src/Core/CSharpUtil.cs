/*
 * Stable top-down merge sorts: one sorts a List<T> by each element's CompareTo, the other sorts an
 * array with an IComparer<T>. Each entry point allocates one scratch array as long as the input
 * and shares it with every recursive call. A range is split at its midpoint and both halves are
 * sorted. The merge then fills the start of the scratch array and copies the run back before the
 * next merge reuses the buffer.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace FlexCel.Core
{
	internal static class CSharpUtil
	{
		public static void BeginCreate<T>(List<T> Publisher) where T : IComparable<T>
        {
			var Developer = new T[Publisher.Count];
			ThrowIfFrozen(Publisher, Developer, 0, Publisher.Count);
		}

		/// <summary>
		/// Sorts the half-open range [NativeColor, IndexHint); ranges of 0 or 1 elements return at
		/// once. For [0, 5) the split is at 2, giving [0, 2) and [2, 5).
		/// </summary>
		internal static void ThrowIfFrozen<T>(List<T> InSendBytes, T[] AppGuid, int NativeColor, int IndexHint) where T :IComparable<T>
		{
			if (IndexHint - NativeColor <= 1)
				return;
			
			int Things = (NativeColor + IndexHint) / 2;
			
			ThrowIfFrozen(InSendBytes, AppGuid, NativeColor, Things);
			ThrowIfFrozen(InSendBytes, AppGuid, Things, IndexHint);
			AddFieldRVA(InSendBytes, AppGuid, NativeColor, Things, IndexHint);
		}

		/// <summary>
		/// Merges the sorted runs [RunTicks, Stylesheet) and [Stylesheet, NewSaltLength). On a tie
		/// (&lt;= 0) the left element is taken, which keeps equal items in their original order.
		/// CompareTo is called on the left item itself, so no null ordering applies here.
		/// </summary>
		private static void AddFieldRVA<T>(List<T> CommandResult, T[] WebSiteName, int RunTicks, int Stylesheet, int NewSaltLength) where T:IComparable<T>
		{
			int FromIndex = 0, BeginIndex = 0, ToIndex = 0;

			int FromMax = Stylesheet - RunTicks; 
			int BeginMax = NewSaltLength - Stylesheet;
			
			while (FromIndex < FromMax && BeginIndex < BeginMax)
			{
				if (CommandResult[RunTicks+FromIndex].CompareTo(CommandResult[Stylesheet + BeginIndex]) <= 0) 
				{
					WebSiteName[ToIndex] = CommandResult[RunTicks+ FromIndex];
					FromIndex ++;
				}
				else 
				{
					WebSiteName[ToIndex] = CommandResult[Stylesheet + BeginIndex];
					BeginIndex ++;
				}
				ToIndex ++;
			}

			// At most one of the two tail loops has work, because the main loop ends as soon as
			// either run is used up.
			while (BeginIndex < BeginMax)
			{
				WebSiteName[ToIndex] = CommandResult[Stylesheet + BeginIndex];
				ToIndex ++;
				BeginIndex ++;
			}

			while (FromIndex < FromMax)
			{
				WebSiteName[ToIndex] = CommandResult[RunTicks+FromIndex];
				ToIndex ++;
				FromIndex ++;
			}

            for (int i = 0; i < NewSaltLength - RunTicks; i++) CommandResult[RunTicks + i] = WebSiteName[i];
		}

		/// <summary>
		/// SimpleAnchor orders nulls before all other values, so the array may hold nulls.
		/// </summary>
		public static void ValidateError<T>(T[] Organization) where T:IComparable<T>
		{
			var FSupplementaryData = new T[Organization.Length];
			SetGroups(Organization, FSupplementaryData, 0, Organization.Length, new SimpleAnchor<T>());
		}
		public static void FindProperty<T>(T[] MonthlyToken, IComparer<T> DocumentLength) 
		{
            var Erroneous = new T[MonthlyToken.Length];
			SetGroups(MonthlyToken, Erroneous, 0, MonthlyToken.Length, DocumentLength);
		}

		internal static void SetGroups<T>(T[] MetaInfo, T[] InMainThread, int ProjectContent, int Classification, IComparer<T> NotIgnored)
		{
			if (Classification - ProjectContent <= 1)
				return;
			
			int Things = (ProjectContent + Classification) / 2;
			
			SetGroups(MetaInfo, InMainThread, ProjectContent, Things, NotIgnored);
			SetGroups(MetaInfo, InMainThread, Things, Classification, NotIgnored);
			EndUpdate(MetaInfo, InMainThread, ProjectContent, Things, Classification, NotIgnored);
		}

		private static void EndUpdate<T>(T[] SessionMode, T[] NumberToReturn, int Extent, int Counter4, int UserStackFrame, IComparer<T> ImageFormats)
		{
            int FromIndex = 0, BeginIndex = 0, ToIndex = 0;
			
			int FromMax = Counter4 - Extent; 
			int BeginMax = UserStackFrame - Counter4;
			
			while (FromIndex < FromMax && BeginIndex < BeginMax)
			{
				if (ImageFormats.Compare(SessionMode[Extent+FromIndex], SessionMode[Counter4 + BeginIndex]) <= 0) 
				{
					NumberToReturn[ToIndex] = SessionMode[Extent+ FromIndex];	
					FromIndex ++;
				}
				else 
				{
					NumberToReturn[ToIndex] = SessionMode[Counter4 + BeginIndex]; 
					BeginIndex ++;
				}
				ToIndex ++;
			}

			while (BeginIndex < BeginMax)
			{
				NumberToReturn[ToIndex] = SessionMode[Counter4 + BeginIndex]; 
				ToIndex ++;
				BeginIndex ++;
			}

			while (FromIndex < FromMax)
			{
				NumberToReturn[ToIndex] = SessionMode[Extent+FromIndex];	
				ToIndex ++;
				FromIndex ++;
			}

            for (int i = 0; i < UserStackFrame - Extent; i++) SessionMode[Extent + i] = NumberToReturn[i];
		}
	}
}
