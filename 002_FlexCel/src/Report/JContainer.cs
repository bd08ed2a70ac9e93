using FlexCel.Core;

namespace FlexCel.Report 
{
	/// <summary>
	/// Defines how a FlexCel style override the excel file style when doing a report
	/// </summary>
	internal class JContainer
	{
		internal int ValueBacking;
		/// <summary>
		/// Which parts of the format are applied over the file's own style.
		/// </summary>
		internal TFlxApplyFormat Resolve;

		internal bool NFileIndexLow ;
	
		#region Constructors

		internal JContainer(int IsSorted, TFlxApplyFormat IsElevated, bool CloseOutput)
		{
			ValueBacking = IsSorted;
			Resolve = IsElevated;

			NFileIndexLow = CloseOutput;
		}
		#endregion

	}
}
