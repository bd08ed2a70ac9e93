/*
 * Chart-series subtype of DerivedDto that adds a PackageLength field. Unnormalize fills a target
 * BigModel after the base fields, and CalendarExists pairs a fresh instance with Unnormalize.
 */
namespace FlexCel.XlsAdapter
{
	internal class BigModel: DerivedDto
	{
		internal HomeViewModel PackageLength;

		public override void Unnormalize(FieldFill SerializedComponent)
		{
			base.Unnormalize(SerializedComponent);

			// The target must be a BigModel; any other FieldFill makes this cast throw
			// InvalidCastException.
			BigModel l = (BigModel)SerializedComponent;

			if (PackageLength != null)
			{
				l.PackageLength = PackageLength.DateHeader();
			}
		}

		public BigModel CalendarExists()
		{
			BigModel r = new BigModel();
			Unnormalize(r);
			return r;
		}


		public override FieldFill CanPromoteTo()
		{
			return new BigModel();
		}


		protected override FlexCel.Core.ChartSeriesOptions RunUndo()
		{
			return FlexCel.Core.ChartSeriesOptions.IsClass(-1, SeqReturnsASeq(ExecuteFunc, false), NotACmd(ExecuteFunc), null, null, null, true);
		}

		protected override bool BogusOneInput()
		{
			return true;
		}

		protected override void SetJMCStatus(bool Stylizer)
		{
		}


	}
}
