/*
 * Lets one Example at a time hold the shared MaxStage.Indentation slot: the constructor claims it
 * only when the slot is empty, and AddResult releases it only when this instance holds it.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class Example: LineManager
	{
		internal Example(SybevoEncoder FavoriteSiteId, TableHeap DeleteRole, DocumentQuery VarianceToken, LineManager Reverse):
			base(FavoriteSiteId, DeleteRole, VarianceToken, Reverse)
        {
			ReadXsd();
		}

		private void ReadXsd()
		{
			if (MaxStage.Indentation == null) MaxStage.Indentation = this;
		}

		internal override void AddResult()
		{
			base.AddResult();
			if (MaxStage.Indentation == this) MaxStage.Indentation = null;
		}

		protected override SparkleFolder ResumeJob(int UserState, int BirthDate, DocumentQuery Serializers, TableHeap ParentProperty, Scanbeam LongValue)
		{
			Example Result = (Example)base.ResumeJob(UserState, BirthDate, Serializers, ParentProperty, LongValue);
			// ReadXsd is called on the copy only while this instance holds the slot, and even then
			// it claims the slot only if it is empty at that moment.
			if (MaxStage.Indentation == this) Result.ReadXsd();

			return Result;
		}
	}
}
