/*
 * Keeps an ordered list of TChartLinkRecord objects and broadcasts events to them. Each event
 * method walks the list from index 0 up to Count and makes one matching call on each record,
 * passing its arguments through unchanged. Records are added with SetTables, removed with
 * TestToArray and replaced through the indexer. EventEntry is the one event that returns a value,
 * and it stops at the first record that answers true.
 */
using System.Collections.Generic;

/// @cond internal
namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// Stores temporarily all writer events for a reading. 
	/// </summary>
    internal class FoodTypeInfo
	{
      /// <summary>
      /// Registration order is kept and broadcasts follow it, so a record added twice gets each
      /// event twice.
      /// </summary>
      protected readonly List<TChartLinkRecord> MaxFlushDelay;

      internal FoodTypeInfo()
		{
         MaxFlushDelay = new List<TChartLinkRecord>();
		}

      internal void SetTables(TChartLinkRecord subHandler)
		{
         MaxFlushDelay.Add(subHandler);
		}

      internal void TestToArray(TChartLinkRecord subHandler)
		{
         // List.Remove drops only the first matching entry and does nothing if the record is
         // absent.
         MaxFlushDelay.Remove(subHandler);
		}

      protected void OnAnnouncement(TChartLinkRecord subHandler, int index)
		{
         // Assigning by index cannot append: an index outside 0..Count-1 throws
         // ArgumentOutOfRangeException.
         MaxFlushDelay[index] = subHandler;
		}
		
      internal TChartLinkRecord this[int index]
		{
			get
			{
            return MaxFlushDelay[index];
			}
			set
			{
				OnAnnouncement(value, index);
			}
		}

      internal int Count { get { return MaxFlushDelay.Count; } }

      #region Events
      internal void SetTargetUri()
		{
         // Count is read on every step, so a record added during a broadcast is also visited.
         for (int i = 0; i < Count; i++)
			{
            MaxFlushDelay[i].WriteMaxKey();
			}
		}

      internal void SetByStream(int count, int estimatedRecordsPerRow, TCopyContext oAuthWorkflow)
		{
         for (int i = 0; i < Count; i++)
			{
            MaxFlushDelay[i].PerformUp(count, estimatedRecordsPerRow, oAuthWorkflow);
			}
		}

      internal void CreateBuffer(FlexCel.Core.TXlsCellRange r, int firstCell, int lastCell, TCopyContext oAuthWorkflow)
		{
         for (int i = 0; i < Count; i++)
			{
            MaxFlushDelay[i].AssertHasFile(r, firstCell, lastCell, oAuthWorkflow);
			}
		}
		 
      internal void GetUsers(FlexCel.Core.TXlsCellRange r, int firstCell, int lastCell, TCopyContext oAuthWorkflow)
		{
         for (int i = 0; i < Count; i++)
			{
            MaxFlushDelay[i].AsNumber(r, firstCell, lastCell, oAuthWorkflow);
			}
		}

      internal void CreateHasher(string sheetName, string atomName)
      {
         for (int i = 0; i < Count; i++)
         {
            MaxFlushDelay[i].RemoveTriggers(sheetName, atomName);
         }
      }

      internal void ZipItem1(TCopyContext oAuthWorkflow)
		{
         for (int i = 0; i < Count; i++)
			{
            MaxFlushDelay[i].AddOptions(oAuthWorkflow);
			}
		}

      /// <summary>
      /// Returns false for an empty list; with three records where the second answers true, the
      /// third is never asked.
      /// </summary>
      internal bool EventEntry()
		{
         for (int i = 0; i < Count; i++)
			{
            if (MaxFlushDelay[i].APITest())
               return true;
			}

			return false;
		}

      internal void AddSeparators(TNameUsageMap historyPad)
		{
         for (int i = 0; i < Count; i++)
			{
            MaxFlushDelay[i].ResumeJobs(historyPad);
			}
		}
		#endregion
	}
}
/// @endcond
