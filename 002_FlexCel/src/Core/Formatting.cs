/*
 * Holds a pair of values set together by the constructor; as a struct, each copy carries its own
 * pair.
 */
namespace FlexCel.Core
{
	#region GlobalAssemblyNames
	internal struct Formatting
	{ 
		internal  BaseClass LayerNameEntry;
		internal LogEnabler Minimize;
		internal Formatting(LogEnabler Creates, BaseClass UpVotes)
		{
			Minimize = Creates;
			LayerNameEntry = UpVotes;
		}
	}

	#endregion GlobalAssemblyNames
}
