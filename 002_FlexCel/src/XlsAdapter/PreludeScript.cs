/*
 * A container that claims its drawing context's Payment slot when the slot is empty, so the first
 * such container created holds it. Close2 clears the slot only if it still points to this
 * instance, so closing a later container never unlinks the first. A copy tries to claim the slot
 * only when the source held it.
 */
#pragma warning disable CAC001 //Just because a method does not return a value

namespace FlexCel.XlsAdapter
{
	internal class PreludeScript : TContainerRecord
	{
		internal PreludeScript(TDrawingRecordHeader pipeline, TDrawingGroupCache info, TDrawingContext textBox, TContainerRecord parent) :
			base(pipeline, info, textBox, parent)
		{
			AddedOverload();
		}

		private void AddedOverload()
		{
			if (this.InlineField.Payment == null)
				this.InlineField.Payment = this;
		}

		internal override void Close2()
		{
			base.Close2();
			if (this.InlineField.Payment == this)
				this.InlineField.Payment = null;
		}

		/// <summary>
		/// The container that holds this group, in which the connector rules container is added
		/// beside it (TDrawing.TraceMessage).
		/// </summary>
		internal TContainerRecord PageLengthValue => Parent;

		protected override TDrawingRecord GetTestBitmap(int firstIndex, int secondIndex, TDrawingContext textBox, TDrawingGroupCache info, TCopyContext workflow)
		{
			PreludeScript cs = (PreludeScript)base.GetTestBitmap(firstIndex, secondIndex, textBox, info, workflow);
			// The copy claims Payment in its own context, and only if that slot is empty.
			if (this.InlineField.Payment == this) cs.AddedOverload();
			return cs;
		}
	}
}
