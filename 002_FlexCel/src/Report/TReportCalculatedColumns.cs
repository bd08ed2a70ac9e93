/*
 * SessionState pairs an object list with a counter that is passed to it. HttpService holds a set
 * of default settings, and MenuButton holds one HttpService and two indexes that start at -1.
 */
using FlexCel.Core;
#pragma warning disable 1591 // These are internal classes, so no need to document them.

namespace FlexCel.Report
{
	#region TCalculatedColumn
	internal struct SessionState
	{
		internal TExcelObjectList LuisResultKey;
		internal int Committed1;

		#region Create & Destroy
		/// <summary>
		/// Starts with Committed1 at 0 and a new list created with true.
		/// </summary>
		internal SessionState(int ModifierToken) 
		{
            Committed1 = 0;
			LuisResultKey = new TExcelObjectList(true);
		}

		#endregion

		/// <summary>
		/// Passes the current Committed1 to the list and returns the array it gives back.
		/// </summary>
		internal long[] SerializeNull() 
		{
			return LuisResultKey.SetTimeToLive(Committed1);
		}

	}

	#endregion

	#region TCalculatedColumnValue
	internal class HttpService
	{
		internal UpdateSettings TagSets;
        internal double SimpleTypeName;
        internal int Accepted;
		internal bool PrimitiveList;
        internal TAutofitMerged Locator;

        /// <summary>
        /// Sets defaults of AfterStart, a factor of 1, true and OnLastCell. Accepted keeps its zero
        /// default.
        /// </summary>
        internal HttpService()
        {
			TagSets = UpdateSettings.AfterStart;
			SimpleTypeName = 1;
			PrimitiveList = true;
			Locator = TAutofitMerged.OnLastCell;
		}
	}
	#endregion

	#region TMenuButton
	internal class MenuButton
	{
        internal int Localizer; 
		internal int IsExtension;
		internal HttpService CallvirtSetter;


        /// <summary>
        /// -1 marks both indexes as not yet set.
        /// </summary>
        internal MenuButton()
		{
            Localizer = -1;
            IsExtension = -1;
            CallvirtSetter = new HttpService();
		}
	}
	#endregion
}
