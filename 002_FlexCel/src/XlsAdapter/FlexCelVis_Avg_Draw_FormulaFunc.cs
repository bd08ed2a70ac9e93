/*
 * IntRect holds twelve TPrimaryThemeColor fields and a TypeDefProps, and LessEngine holds five
 * flags. Each class copies itself with MemberwiseClone, which gives a field-by-field shallow copy.
 */
namespace FlexCel.XlsAdapter
{
	#region Used Types
	









	#endregion
	internal class IntRect
	{
		public FlexCel.Core.TPrimaryThemeColor SzArray;
		public FlexCel.Core.TPrimaryThemeColor TagList;
		public FlexCel.Core.TPrimaryThemeColor Families;
		public FlexCel.Core.TPrimaryThemeColor TOffset;
		public FlexCel.Core.TPrimaryThemeColor NoCheckpoints;
		public FlexCel.Core.TPrimaryThemeColor Successors;
		public FlexCel.Core.TPrimaryThemeColor Offline;
		public FlexCel.Core.TPrimaryThemeColor RPCBatchByte;
		public FlexCel.Core.TPrimaryThemeColor SourceSpec;
		public FlexCel.Core.TPrimaryThemeColor CbSyms;
		public FlexCel.Core.TPrimaryThemeColor Transformers;
		public FlexCel.Core.TPrimaryThemeColor AADGroups;
		public TypeDefProps YieldBlock;
		/// <summary>
		/// MemberwiseClone copies every field as it stands, so YieldBlock refers to the same
		/// TypeDefProps object in both instances rather than passing through ApplyCondition.
		/// </summary>
		internal IntRect LastOrDefault() => (IntRect)this.MemberwiseClone();
	}

	internal class LessEngine
	{
		internal bool ThirdEvent = false;
		internal bool SyncingUp = false;
		internal bool MoreData = false;
		internal bool NumFails = false;
		internal bool FinishButton = false;
		/// <summary>
		/// All five fields are bools copied by value, so changing a flag on the copy does not
		/// change the original.
		/// </summary>
		internal LessEngine ExecuteActions() => (LessEngine)this.MemberwiseClone();
	}
}
