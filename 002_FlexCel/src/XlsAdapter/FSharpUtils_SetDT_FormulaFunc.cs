/*
 * MoveInfo.TestMerge builds a new MoveInfo. ConfigItems and DivisionRole are assigned directly,
 * Streaming is copied through MvxThreadSleep.TestMapGuid when it is set, and CopyAborted is passed
 * through TypeDefProps.ApplyCondition. HistCount passes CopyAborted by ref to
 * TypeDefProps.GetViewFolder, so that call may replace the field. MvxThreadSleep.TestMapGuid
 * copies each of its fields through that field type's own copy method.
 */
namespace FlexCel.XlsAdapter
{
	#region Used Types
	







	#endregion
	internal class MoveInfo
	{
		internal LeafTypeServer ConfigItems = null;
		internal double DivisionRole = default(double);
		internal MvxThreadSleep Streaming = null;
		public TypeDefProps CopyAborted = null;
		internal MoveInfo TestMerge()
		{
			MoveInfo Clone = new MoveInfo();
			// This is a reference assignment, so the original and the copy share one
			// LeafTypeServer object.
			Clone.ConfigItems = this.ConfigItems;
			Clone.DivisionRole = this.DivisionRole;
			if(this.Streaming != null)
			{
				// A null Streaming stays null in the copy, so TestMapGuid is only called on an
				// existing object.
				Clone.Streaming = this.Streaming.TestMapGuid();
			}
			Clone.CopyAborted = TypeDefProps.ApplyCondition(this.CopyAborted);
			return Clone;
		}
		internal void HistCount(SparkleFetcher ShouldBeMapped)
		{
			TypeDefProps.GetViewFolder(ref this.CopyAborted, ShouldBeMapped);
		}
	}

	internal class MvxThreadSleep
	{
		internal NoOpLogger FIsAggregate = null;
		internal JsonFormatter OriginalAsset = null;
		internal FlexCel.Core.TObjectProperties DataSorted = null;
		internal FlexCel.Core.ProcSymMips DevOpsScope;
		internal MvxThreadSleep TestMapGuid()
		{
			MvxThreadSleep Clone = new MvxThreadSleep();
			if(this.FIsAggregate != null)
			{
				Clone.FIsAggregate = this.FIsAggregate.Grouping2();
			}
			if(this.OriginalAsset != null)
			{
				Clone.OriginalAsset = this.OriginalAsset.EnableTracing();
			}
			if(this.DataSorted != null)
			{
				Clone.DataSorted = (FlexCel.Core.TObjectProperties)this.DataSorted.Clone();
			}
			// DevOpsScope is copied through ReleaseChunk without a null test, unlike the three
			// fields above it.
			Clone.DevOpsScope = this.DevOpsScope.ReleaseChunk();
			return Clone;
		}
	}
}
