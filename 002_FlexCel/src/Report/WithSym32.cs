/*
 * Holds two sizes and a wrap flag as plain settable values.
 */
namespace FlexCel.Report
{
	internal class WithSym32
	{
		#region Private Members
		private double FSize;
		private double FSizeRow;
		private bool FWrappedSheet;
		#endregion

		#region Constructors

		internal WithSym32(double size, double sizeRow, bool wrappedSheet)
		{
			// Goes through the setters, so a negative size passed here is stored as 0.
			Updateable = size;
			RewriteHtml = sizeRow;
			SubSub = wrappedSheet;
		}

		#endregion

		#region Public Properties

		public double Updateable
		{
			get{return FSize;}
			// Negative values are clamped, e.g. -3 is stored as 0; RewriteHtml has no such check.
			set {if (value < 0) FSize = 0; else FSize= value;}
		}

		public double RewriteHtml
		{
			get{return FSizeRow;}
			set {FSizeRow= value;}
		}


		public bool SubSub
		{
			get{return FWrappedSheet;}
			set {FWrappedSheet = value;}
		}


		#endregion

	}
}
