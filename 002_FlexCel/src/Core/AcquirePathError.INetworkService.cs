/*
 * Holds pending settings for an object and writes them onto a TObjectProperties in SafeGetValue.
 * Fields that start at -1 mean "not set": they are written only when zero or greater. Channel only
 * ever turns IsHorizontal on. The remaining fields are copied every time, whatever their value,
 * including SeqRange3, StatusCode, DebuggeeState, Medium, CommitCountEnv, PostIncrement and
 * BoolObjN.
 */
namespace FlexCel.Core
{
	internal class PortsHelper 
	{
		internal TObjectType EventAddition = TObjectType.Undefined;
		internal int AADGroups = -1;
		internal int Pause = -1;
		internal bool Channel;
		internal int MinWorkingSet = -1;
		internal int SeqRange3 = 1;
		internal bool Medium;
		internal int Postion = -1;
		internal int StatusCode;
		internal int DebuggeeState;
		internal int CNOTCount = -1;
		internal bool[] PostIncrement;
		internal bool CommitCountEnv;
		internal string ShouldEmbedUrl;
		internal string SystemVersion;
		internal TListBoxSelectionType BoolObjN;
		internal int MdReuseSlot = -1;

		public void SafeGetValue(TObjectProperties OutlineWidth)
		{
			// The object type is filled in only while the target's type is still Undefined, so a
			// type already set wins over EventAddition.
			if (OutlineWidth.CbOldLines.ObjectType  == TObjectType.Undefined)
			{
				OutlineWidth.CbOldLines.ObjectType = EventAddition;
			}

			// SlowOperations and FTextProperties are created before anything else, because the
			// later steps write into them without checking for null.
			if (OutlineWidth.SlowOperations == null)
			{
				OutlineWidth.SlowOperations = new TSpinProperties();
			}

			if (OutlineWidth.FTextProperties == null)
			{
				OutlineWidth.FTextProperties = new TObjectTextProperties();
			}
			OutlineWidth.SetTabLabel();

			// A value of 0 counts as set. Only negative values leave the target untouched.
			if (this.AADGroups >= 0) OutlineWidth.Observations.FinallyToken = this.AADGroups;
			if (this.Pause >= 0) OutlineWidth.FCheckboxState = (TCheckboxState)Pause;
			if (this.ShouldEmbedUrl != null) OutlineWidth.FLinkedFmla = ShouldEmbedUrl;
			if (OutlineWidth.Observations != null && this.SystemVersion != null) OutlineWidth.Observations.ModelResult = this.SystemVersion;
			if (MinWorkingSet >= 0) OutlineWidth.SlowOperations.Dx = MinWorkingSet;
			if (this.Channel) OutlineWidth.SlowOperations.IsHorizontal = true;
			// SeqRange3 starts at 1, so Incr becomes 1 unless it was changed.
			OutlineWidth.SlowOperations.Incr = this.SeqRange3;
			OutlineWidth.FTextProperties.LockText = Medium;
			// DebuggeeState and StatusCode default to 0, so Min and Max become 0 when they were
			// never assigned.
			OutlineWidth.SlowOperations.Min = this.DebuggeeState;
			OutlineWidth.SlowOperations.Max = StatusCode;

			OutlineWidth.Observations.Reporting = this.PostIncrement;
			OutlineWidth.FIs3D = this.CommitCountEnv;
			if (this.Postion >= 0) OutlineWidth.SlowOperations.Page = this.Postion;
			if (this.CNOTCount >= 0) OutlineWidth.Observations.EndKey = this.CNOTCount;
			OutlineWidth.Observations.UseRegexText = BoolObjN;
			if (this.MdReuseSlot >= 0) OutlineWidth.SlowOperations.Credential = this.MdReuseSlot;

		}
	}
}
