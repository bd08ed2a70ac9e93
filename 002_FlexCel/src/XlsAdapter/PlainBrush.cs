/*
 * PlainBrush.MakeConstant copies four flags by value, clones DefaultGen when it is set, and passes
 * CbSavedRegs through ReleaseChunk and RemovedText through TypeDefProps.ApplyCondition. ReadTask
 * hands RemovedText by ref to TypeDefProps.GetViewFolder.
 */
namespace FlexCel.XlsAdapter
{
	#region Used Types
	








	#endregion
	internal class PlainBrush
	{
		internal bool DontCare = default(bool);
		internal bool LineNumberSize = default(bool);
		internal bool FirstChance = default(bool);
		internal bool OptionalMap = default(bool);
		internal FlexCel.Core.TObjectProperties DefaultGen = null;
		internal FlexCel.Core.ProcSymMips CbSavedRegs;
		public TypeDefProps RemovedText = null;
		internal PlainBrush MakeConstant()
		{
			PlainBrush Clone = new PlainBrush();
			Clone.DontCare = this.DontCare;
			Clone.LineNumberSize = this.LineNumberSize;
			Clone.FirstChance = this.FirstChance;
			Clone.OptionalMap = this.OptionalMap;
			// The cast is needed because Clone returns object, and a null DefaultGen stays null.
			if(this.DefaultGen != null)
			{
				Clone.DefaultGen = (FlexCel.Core.TObjectProperties)this.DefaultGen.Clone();
			}
			Clone.CbSavedRegs = this.CbSavedRegs.ReleaseChunk();
			Clone.RemovedText = TypeDefProps.ApplyCondition(this.RemovedText);
			return Clone;
		}
		/// <summary>
		/// Because the field is passed by ref, GetViewFolder may assign a new object to
		/// RemovedText.
		/// </summary>
		internal void ReadTask(SparkleFetcher AThing)
		{
			TypeDefProps.GetViewFolder(ref this.RemovedText, AThing);
		}
	}
}
