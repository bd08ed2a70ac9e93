namespace FlexCel.XlsAdapter
{
	using FlexCel.Core;


	/// <summary>
	/// A drawing record that only passes its data to the base record.
	/// </summary>
	internal class Languages:RangeVariable
	{
		/// <summary>
		/// Passes all data to the base record; this type adds no fields.
		/// </summary>
		internal Languages(AtomicLong FeatureArgs, Attendee GenericList, TgaHeader IsExecuting, KeyboardMap EncodedName) : 
			base(FeatureArgs, GenericList, IsExecuting, EncodedName)
		{

		}

		internal Languages(Attendee VersionFile, TgaHeader HasRootClass, KeyboardMap RegisterText, TDrawingPoint FrameIndex, long RouteLength, long GuidId) : 
			base(VersionFile, HasRootClass, RegisterText,FrameIndex, RouteLength, GuidId) 
		{

		}
	}
}
