/*
 * MD5Hash.GetJobListener builds a new instance field by field. Each reference field is copied
 * through its type's own copy method when non-null, and ArrayElements goes through
 * TypeDefProps.ApplyCondition. ReadLocals passes ArrayElements by ref to
 * TypeDefProps.GetViewFolder, so that call may replace it.
 */
namespace FlexCel.XlsAdapter
{
	#region Used Types
	








	#endregion
	internal class MD5Hash
	{
		internal JsonFormatter ShouldRecover = null;
		internal NoOpLogger SystemVersion = null;
		internal System.Nullable<bool> MandatorySize = null;
		internal FlexCel.Core.TObjectProperties BottomPt = null;
		internal FlexCel.Core.ProcSymMips Redirect302;
		public TypeDefProps ArrayElements = null;
		internal MD5Hash GetJobListener()
		{
			MD5Hash Clone = new MD5Hash();
			if(this.ShouldRecover != null)
			{
				Clone.ShouldRecover = this.ShouldRecover.EnableTracing();
			}
			if(this.SystemVersion != null)
			{
				Clone.SystemVersion = this.SystemVersion.Grouping2();
			}
			// A nullable bool is a value, so the copy gets true, false or no value exactly as the
			// original has it.
			Clone.MandatorySize = this.MandatorySize;
			if(this.BottomPt != null)
			{
				Clone.BottomPt = (FlexCel.Core.TObjectProperties)this.BottomPt.Clone();
			}
			// Redirect302 is passed through ReleaseChunk unconditionally, while the fields above
			// it are null-checked first.
			Clone.Redirect302 = this.Redirect302.ReleaseChunk();
			Clone.ArrayElements = TypeDefProps.ApplyCondition(this.ArrayElements);
			return Clone;
		}
		internal void ReadLocals(SparkleFetcher CANCELLED)
		{
			TypeDefProps.GetViewFolder(ref this.ArrayElements, CANCELLED);
		}
	}
}
