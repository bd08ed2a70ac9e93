/*
 * Pairs a string with a CodeValueDto value; the constructor sets both fields from its arguments.
 */
namespace FlexCel.XlsAdapter
{
	internal struct Source1
	{
		#region Variables
		public string LastFlushSize;
		public FlexCel.Core.CodeValueDto DataSlot;
		#endregion

		#region Constructors
		public Source1(string Level, FlexCel.Core.CodeValueDto Flag)
		{
			LastFlushSize = Level;
			DataSlot = Flag;
		}
		#endregion
	}
}
