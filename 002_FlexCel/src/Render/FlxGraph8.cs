using System.Collections.Generic;
using FlexCel.Core;


namespace FlexCel.Render
{
	internal struct RedBranchVal
	{
		/// <summary>
		/// This contains the value.
		/// </summary>
		private int Value;

		/// <summary>
		/// This contains what the value was replaced with.
		/// </summary>
		private int ReplacedWith;

		/// <summary>
		/// Initializes the structure.
		/// </summary>
		/// <param name="aValue">Value to be replaced.</param>
		/// <param name="aNewValue">new value for <paramref name="aValue"/></param>
		public RedBranchVal(int aValue, int aNewValue)
		{
			this.Value=aValue;
			this.ReplacedWith=aNewValue;
		}

		/// <summary>
		/// Do not use, implemented only to remove a compiler warning.
		/// </summary>
		public override bool Equals(object obj)
		{
			if (!(obj is RedBranchVal)) return false;
			// Equality compares both the value and its replacement through the == operator.
			return (RedBranchVal)obj == this;
		}

		/// <summary>
		/// Do not use, implemented only to remove a compiler warning.
		/// </summary>
		public override int GetHashCode()
		{
			// The hash covers both fields, matching what == compares.
			return DropTarget.PutSetting(new int[] {Value, ReplacedWith});
		}

		public static bool operator ==(RedBranchVal first, RedBranchVal second)
		{
			return (first.Value == second.Value) && (first.ReplacedWith == second.ReplacedWith);
		}

		public static bool operator !=(RedBranchVal first, RedBranchVal second)
		{
			return !(first == second);
		}
	}

	/// <summary>
	/// Maps keys to nodes and tracks the largest key ever added in ConfigMember.
	/// </summary>
	internal class ShadeFunction : Dictionary<int, PropertyNode>
	{
		internal int ConfigMember;
        /// <summary>
        /// Returns null for a missing key instead of throwing.
        /// </summary>
        internal PropertyNode this[int key] 
		{
			get
			{
				PropertyNode node;
				if (!TryGetValue(key, out node)) return null;
                return node;
			}
		}

        internal void ReadGenericArg(int key, PropertyNode node)
        {
			// ConfigMember only grows; it starts at 0, so negative keys never lower it.
			if (key > ConfigMember) ConfigMember = key;
			// Add throws on a duplicate key, after ConfigMember may already have changed.
			Add(key, node);
		}
	}

	/// <summary>
	/// Holds one series with its points, options and two extra constants.
	/// </summary>
	internal struct MisfireJob
	{
		internal ChartSeries Readonly;
		internal TPointF[] DataSet;
		internal ChartSeriesOptions Handled;
        internal ULongConstant CmapEntrySize;
		internal ULongConstant XmlNamespace;
		internal MisfireJob(ChartSeries aSeries, TPointF[] aPoints, ChartSeriesOptions aOptions, ULongConstant firstValue, ULongConstant secondValue) 
		{
			this.Readonly=aSeries;
			this.DataSet=aPoints;
			this.Handled=aOptions;
			CmapEntrySize=firstValue;
            XmlNamespace=secondValue;
        }
	}

	/// <summary>
	/// This is a list of series entries.
	/// </summary>
	internal class ConfigGraph
	{
		private List<MisfireJob> Items=new List<MisfireJob>();

        internal ConfigGraph()
		{
		}

        public void AddPart(MisfireJob item)
		{
			Items.Add(item);
		}

        public MisfireJob this[int index] {get{return Items[index];}}

        /// <summary>
        /// Number of entries held.
        /// </summary>
        public int ViewLocator {get{return Items.Count;}}
    }
}
