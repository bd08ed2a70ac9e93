/*
 * Lazily holds a StorageMessage of T: the first GetResource creates it, and later calls replace it
 * with whatever FormatLines returns. Until then AddAll returns null with a null out value and
 * HandleKey does nothing, and OnAnyFailure drops everything so the next add starts over.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;


namespace FlexCel.XlsAdapter
{
using ExcelInternal;
using ExcelInternal.Constants;

	internal class RecType <T> where T : AnnotationList
	{
		private StorageMessage <T> AwaitingReady;

		public void GetResource(T TrackingCommit)
		{
			if (AwaitingReady == null)
			{
				AwaitingReady = new StorageMessage<T>(TrackingCommit);
			}
			else AwaitingReady = AwaitingReady.FormatLines(TrackingCommit);
		}

		public List<T> AddAll(int PaddingFactor, int Strict, out AnnotationList LongCaption)
		{
			if (AwaitingReady == null)
			{
				LongCaption = null;
				return null;
			}
			return AwaitingReady.GetUsedFields(PaddingFactor, Strict, out LongCaption);
		}

		internal void OnAnyFailure()
		{
			AwaitingReady = null;
		}

		internal void HandleKey(int InstanceType, int IsGeneral, int RelatedSymbols, int TypeRequested, bool NextTableName, Action<T> MaximumValue)
		{
            if (AwaitingReady == null)
                return;

            AwaitingReady.GetReason(InstanceType, IsGeneral, RelatedSymbols, TypeRequested, NextTableName, MaximumValue);
        }
	}
}
