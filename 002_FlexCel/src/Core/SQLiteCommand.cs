/*
 * Carries mutable flags, counters, two BatchRequest objects, two cell values and a FieldSpec
 * argument stack. TableAlter copies some of this state into a new instance, and TopologyChanged
 * resets all of it in place.
 */
using FlexCel.Core;

namespace FlexCel.Core
{
	internal class SQLiteCommand
	{
		internal bool Difference;
		internal bool Platform;
		internal bool MessageType;
		internal bool poiasUsed;
		internal int mu;
		internal int Eb;
		internal int Am;
		internal BatchRequest CTable;
		internal BatchRequest LateCalls;
		[Alias("TCellValue")]
		internal object h;
		[Alias("TCellValue")]
		internal object h2;
		internal bool linkTarget;
		public bool TGeoLocItem;
		public bool TGeoLocItem2;

		/// <summary>
		/// The copy shares CTable, LateCalls, h and h2 with this instance. linkTarget and the two
		/// TGeoLocItem flags start false, and DataKind is a new, empty FieldSpec.
		/// </summary>
		internal SQLiteCommand TableAlter()
		{
			return new SQLiteCommand()
			{
				Difference = this.Difference,
				Platform = this.Platform,
				MessageType = this.MessageType,
				poiasUsed = this.poiasUsed,
				mu = this.mu,
				Eb = this.Eb,
				Am = this.Am,
				CTable = this.CTable,
				LateCalls = this.LateCalls,
				h = this.h,
				h2 = this.h2,
			};
		}

		/// <summary>
		/// Calls MinimumMaximum on CTable and LateCalls, so both must be non-null here. Serve also
		/// empties the argument stack.
		/// </summary>
		public void TopologyChanged()
		{
			this.Difference = false;
			this.Platform = false;
			this.MessageType = false;
			this.poiasUsed = false;
			this.mu = 0;
			this.Eb = 0;
			this.Am = 0;
			this.CTable.MinimumMaximum();
			this.LateCalls.MinimumMaximum();
			this.h = null;
			this.h2 = null;
			this.linkTarget = false;
			this.TGeoLocItem = false;
			this.TGeoLocItem2 = false;
			this.DataKind.Serve();
		}

		public FieldSpec DataKind = new FieldSpec();
	}
}
