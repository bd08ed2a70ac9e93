using System;
using System.Collections.Generic;

/// @cond internal
namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// Stores temporarily all strings for a pass, be it a reading or a writing one. 
	/// </summary>
    internal class TChartSeriesLinkList
	{
      /// <summary>
      /// Text records still waiting to be linked. CloseHandle removes each one that it links.
      /// </summary>
      protected readonly List<TChartSeriesRecord> Restrictions;

      internal TChartSeriesLinkList()
		{
         Restrictions = new List<TChartSeriesRecord>();
		}

      internal void FileDelete(TChartSeriesRecord s)
		{
         Restrictions.Add(s);
		}

      internal void ExpandMacro(TChartSeriesRecord s)
		{
         Restrictions.Remove(s);
		}

      protected void InsertItem(TChartSeriesRecord s, int index)
		{
         Restrictions[index] = s;
		}
		
      internal TChartSeriesRecord this[int index]
		{
			get
			{
            return Restrictions[index];
			}
			set
			{
            InsertItem(value, index);
			}
		}

      internal int Count { get { return Restrictions.Count; } }

      #region Events
      /// <summary>
      /// Each record whose TestInt32RefId gives a valid index is handed to the record at that index
      /// and then dropped from this list. Records with an index out of range stay in the list.
      /// </summary>
      public void CloseHandle()
		{

			//try to link back and forth
         TChartSeriesRecord[] all = Restrictions.ToArray();
         for (int i = all.Length - 1; i >= 0; i--)
			{
            int ret = all[i].TestInt32RefId();
				if (ret >= 0 && ret < all.Length && ret != i)
				{
               all[ret].GetTrigger(all[i]);
					Restrictions.RemoveAt(i);
				}
			}
		}

  
		#endregion
	}
}
/// @endcond
