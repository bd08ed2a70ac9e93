/*
 * Holds a list of SepiaEffect entries and an optional TheResource array. Exception2 copies both
 * into another SearchResult, converting each entry through RenderOneToOne. The two range methods
 * walk the list backwards so entries can be removed during the walk.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class SearchResult
	{
		internal readonly List<SepiaEffect> Batch = new List<SepiaEffect>();
		internal TheResource[] HueDelta;

		 internal void Exception2(SearchResult ThreeSection, MessageSender FirstInWins)
		{
			if (HueDelta is not null)
			{
				ThreeSection.HueDelta = new TheResource[HueDelta.Length];
				Array.Copy(HueDelta, 0, ThreeSection.HueDelta, 0, HueDelta.Length);
			}
			// Matching the capacity avoids regrowth while the copies are added.
			ThreeSection.Batch.Capacity = Batch.Capacity;
			foreach (var item in Batch)
			{
				ThreeSection.Batch.Add(item.RenderOneToOne(FirstInWins));
			}
		}

		internal void FindFunction(TXlsCellRange InitString, int MinimumItems, int NewImageWidth, MessageSender Property3)
		{

			// Runs from the end because RemoveAt shifts later items down. A negative count removes
			// entries inside the range, and any entry whose Border row or column drops to 0 or
			// below is removed.
			for (int i = ContextColumn - 1; i >= 0; i--)
			{
				// Items inside the deleted range are removed.
				if ((MinimumItems < 0 || NewImageWidth < 0) && InitString.Contains(Batch[i].Border.Row - 1, Batch[i].Border.Col - 1)) 
				{
					Batch.RemoveAt(i);
                    continue;
				}

				Batch[i].LogErrorEvent(InitString, MinimumItems, NewImageWidth, Property3);
                if (Batch[i].Border.Row <= 0 || Batch[i].Border.Col <= 0) Batch.RemoveAt(i);
			}
		}

        internal void AddSingle(TXlsCellRange IntRange, int IsSparse, int FailureReason, MessageSender AutoReload)
        {
            for (int i = ContextColumn - 1; i >= 0; i--)
            {
                Batch[i].PartialReset(IntRange, IsSparse, FailureReason, AutoReload);
                if (Batch[i].Border.Row <= 0 || Batch[i].Border.Col <= 0) Batch.RemoveAt(i);
            }
        }

        internal int ContextColumn
        {
            get
            {
                return Batch.Count;
            }
        }

        /// <summary>
        /// The new entry is returned so the caller can fill it in after it is already in the list.
        /// </summary>
        public SepiaEffect AnimateHide()
		{
			var Border = new SepiaEffect();
			Batch.Add(Border);

			return Border;
		}

	}
}
