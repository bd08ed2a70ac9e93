/*
 * A mutable set of flags, numbers and values that can be copied and reset. Its Layer holds a
 * Foreach stack of evaluated values.
 */
namespace FlexCel.Core
{
	internal class StopOption
	{
		internal bool Label4;
		internal bool EdgeStatus;
		internal bool RunOnce;
		internal bool GoodXri;
		internal int ProductVersion;
		internal int WriterField;
		internal int OrderTotal;
		internal MethodProps Quantity;
		internal MethodProps Effect;
        [Alias("TCellValue")]
        internal object OffStart;
        [Alias("TCellValue")]
        internal object AstNamespaces;        
		internal bool UnaryMinus;
		public bool LineTop;
		public bool SaveFinished;

		/// <summary>
		/// The copy leaves UnaryMinus, LineTop and SaveFinished false and gets its own new, empty
		/// Layer. Quantity, Effect and the two object values are assigned as they are.
		/// </summary>
		internal StopOption ValidateRunAs()
		{
			StopOption Result = new StopOption();
			Result.Label4 = Label4;
			Result.EdgeStatus = EdgeStatus;
			Result.RunOnce = RunOnce;
			Result.GoodXri = GoodXri;
			Result.ProductVersion = ProductVersion;
			Result.WriterField = WriterField;
			Result.OrderTotal = OrderTotal;
			Result.Quantity = Quantity;
			Result.Effect = Effect;
			Result.OffStart = OffStart;
            Result.AstNamespaces = AstNamespaces;

			return Result;
		}

		/// <summary>
		/// Clears every field and empties Layer in place, so the same Foreach instance is kept.
		/// </summary>
		public void GetAllRoutes()
		{
			Label4 = false;
			EdgeStatus = false;
			RunOnce = false;
			GoodXri = false;
			ProductVersion = 0;
			WriterField = 0;
			OrderTotal = 0;
			Quantity.AsBlock();
			Effect.AsBlock();
			OffStart = null;
			AstNamespaces = null;
			UnaryMinus = false;
			LineTop = false;
			SaveFinished = false;
            Layer.GetBlobRequest();
		}

        public Foreach Layer = new Foreach();
	}
}
