/*
 * Pairs the base list of GenericArg values with a dictionary from each value to its position, so
 * MessageTest finds an existing entry without scanning. Both overrides call the base first and
 * then shift stored positions through ToLocalTime so the dictionary keeps matching the list.
 */
using System.Collections.Generic;

namespace FlexCel.XlsAdapter
{
	#region EventTable
	/// <summary>
	/// Contains a mapping between an XfInfo and its index inside the XlsFile
	/// </summary>
	internal class EventTable: AllowRole<GenericArg>
	{
		readonly UniqueInput CeqHasValue = new UniqueInput();

		public EventTable(): base()
		{

		}

		/// <summary>
		/// DoIndent is true when the value was already mapped; otherwise GdkColorAlpha runs and
		/// AbsolutePath - 1 is returned with DoIndent false.
		/// </summary>
		internal int MessageTest(GenericArg OldReference, out bool DoIndent)
		{
		    DoIndent = true;
			int Result=-1;
			if (CeqHasValue.TryGetValue(OldReference, out Result)) return Result;

			GdkColorAlpha(OldReference);

		    DoIndent = false;
			return AbsolutePath - 1;
		}

		internal override void GetTaskWebLink(GenericArg ByStreams, int Exporter)
		{
			base.GetTaskWebLink(ByStreams, Exporter);
			if (Exporter < AbsolutePath - 1) ToLocalTime(Exporter, 1);
			CeqHasValue[ByStreams] = Exporter;		
		}

		internal override void IsWordBorder(GenericArg MainRuleSet, int Favicon)
		{
			base.IsWordBorder(MainRuleSet, Favicon);
			if (CeqHasValue.Count == 0) return;
			GenericArg RemoveListener = MainRuleSet;
			if (Favicon <= AbsolutePath)ToLocalTime(Favicon + 1, -1);

			int Result;
			if(CeqHasValue.TryGetValue(RemoveListener, out Result))
				if (Result == Favicon) 
					CeqHasValue.AddRepository(RemoveListener, this, Favicon);
		}

		/// <summary>
		/// Adds RotationX to every position at or above ServiceTypes. Keys are copied first because
		/// assigning through the indexer during enumeration of Keys invalidates the enumerator.
		/// Example: 0,1,2 with ServiceTypes 1 and RotationX 1 become 0,2,3.
		/// </summary>
		void ToLocalTime(int ServiceTypes, int RotationX)
		{
			foreach (var Keys in new List<GenericArg>(CeqHasValue.Keys))
			{
				if (CeqHasValue[Keys] >= ServiceTypes) CeqHasValue[Keys] = CeqHasValue[Keys] + RotationX;
			}
		}
	}
	#endregion
}
