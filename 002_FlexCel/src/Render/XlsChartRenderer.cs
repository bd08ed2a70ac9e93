using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Render
{
    /// <summary>
    /// Maps a (series, chart) key to labels by data point. Keys with chart -1 hold one series'
    /// labels, and keys with series -1 hold a chart's default labels.
    /// </summary>
    class OptsHelper : Dictionary<MyControl, FieldState>
    {
        internal OptsHelper(TDataLabel[] labels, TChartOptions[] chartOptions)
        {
            for (int i = 0; i < chartOptions.Length; i++)
            {
                if (chartOptions[i].DefaultLabel != null)
                {
                    // Default labels are stored at data point -1 and series -1, so they stay apart
                    // from per-point entries.
                    chartOptions[i].DefaultLabel.DataPointIndex = -1;
                    chartOptions[i].DefaultLabel.SeriesIndex = -1;
                    AddLabel(-1, new General(TUIRectangle.Empty, chartOptions[i].DefaultLabel, 0), i);
                }
            }

            foreach(TDataLabel dl in labels)
            {
                // Only labels linked to a data label are indexed here; the others are skipped.
                if (dl.LinkedTo == TLinkOption.DataLabel)
                    AddLabel(dl.SeriesIndex, new General(TUIRectangle.Empty, dl, 0), -1);
            }
        }

        private void AddLabel(int seriesIndex, General label, int chartIndex)
        {
            // BindSelect may return a bag already copied from the chart defaults; if so, the label
            // joins that bag instead of a new one being created.
            FieldState bag = BindSelect(seriesIndex, chartIndex);
            if (bag == null)
            {
                bag = new FieldState();
                Add(new MyControl(seriesIndex, chartIndex), bag);
            }

            bag.EndOfLine4(label.InitArray.DataPointIndex, label);
        }

        /// <summary>
        /// A bag for the series wins. Otherwise the chart's default bag is copied entry by entry
        /// through CreateArray, given this series index, and stored under (seriesIndex, -1), so
        /// later calls return that same copy. Returns null when neither bag exists.
        /// </summary>
        internal FieldState BindSelect(int seriesIndex, int chartIndex)
        {
            FieldState result;
            if (TryGetValue(new MyControl(seriesIndex, -1), out result)) return result;
            if (TryGetValue(new MyControl(-1, chartIndex), out result) && result != null)
            {
                FieldState dclone = new FieldState();
                foreach(int x in result.Keys)
                {
                    General  dp = result[x].CreateArray();
                    if (dp.InitArray != null) dp.InitArray.SeriesIndex = seriesIndex;
                    dclone.EndOfLine4(x, dp);
                }
                result = dclone;
                Add(new MyControl(seriesIndex, -1), result);
                return result;
            }

            return null; //not found
        }
    }

    class FieldState : Dictionary<int, General>
    {
        internal General this[int index]
        {
            get
            {
                General value;
                // A missing index yields null instead of KeyNotFoundException.
                return TryGetValue(index, out value) ? value : null;
            }
        }

        /// <summary>
        /// Largest index added so far. It starts at 0, so -1 default entries leave it unchanged;
        /// adding 2, 5 and then -1 leaves it at 5.
        /// </summary>
        internal int InnerBehavior;
        
        internal void EndOfLine4(int index, General label)
        {
            if (index > InnerBehavior) InnerBehavior = index;
            // Dictionary.Add throws ArgumentException on a duplicate index.
            Add(index, label);
        }
    }

    class ArrayContainer
    {
        internal double WasDragged;
        internal double OperatorRole;
        internal double Bytes;
        internal double Cnested;

        internal double InitOnly;
        internal TUIRectangle Authorization;

        internal ListHelper AlphaLower;
        internal IssueMarker Diminfo;
        internal double Buckets;
        internal double WriteDouble;
        public ArrayContainer(double operatorRole, double bytes, double wasDragged, double cnested, double initOnly)
        {
            OperatorRole = operatorRole;
            Bytes = bytes;
            WasDragged = wasDragged;
            Cnested = cnested;
            InitOnly = initOnly;
        }

        /// <summary>
        /// MemberwiseClone copies fields shallowly, so any reference-typed fields are shared with
        /// the original.
        /// </summary>
        public ArrayContainer ClosePopup() { return (ArrayContainer)MemberwiseClone(); }
    }

    class ReadPreference
	{
        List<InputModel> Items;

        internal ReadPreference()
		{
			Items = new List<InputModel>();
        }

	    /// <summary>
	    /// Appends at the end, and duplicates are kept.
	    /// </summary>
	    public void DropAllIndexes(InputModel item)
	    {
			Items.Add(item);
	    }

	    public InputModel this[int index]
	    {
	        get
	        {
				// An index outside 0..Count-1 throws ArgumentOutOfRangeException from List.
				return Items[index];
			}
        }

	    public int ExcludedDates
	    {
	        get
	        {
				return Items.Count;
			}
		}
	}
}
