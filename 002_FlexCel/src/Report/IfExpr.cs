using FlexCel.Core;

namespace FlexCel.Report
{
	/// <summary>
	/// Serves the rows of an InnerSource array: column 0 is the row index, column 1 the item's
	/// ActiveEvals, and any other column gives null.
	/// </summary>
	internal class IfExpr : VirtualDataTableState
	{
		private InnerSource[] Base64LineSize;

		public IfExpr(VirtualDataTable NamespaceToken, InnerSource[] Decimal1): base(NamespaceToken)
		{
			Base64LineSize = Decimal1;
		}

		public override object GetValue(int DefaultOffset)
		{
			switch (DefaultOffset)
			{
				case 0:
					return Position;

				case 1:
					return Base64LineSize[Position].ActiveEvals;
			}

			return null;
		}

		/// <summary>
		/// Same mapping as above, but it reads an explicit row instead of the current Position.
		/// </summary>
		public override object GetValue(int CustomerName, int Accept)
		{
			switch (Accept)
			{
				case 0:
					return CustomerName;

				case 1:
					return Base64LineSize[CustomerName].ActiveEvals;
			}

			return null;
		}

		public override int RowCount
		{
			get {return Base64LineSize.Length;}
		}

		/// <summary>
		/// Left empty because the values are read through the inherited Position, which these
		/// overrides do not change.
		/// </summary>
		public override void MoveFirst()
		{
		}

		public override void MoveNext()
		{
		}
	}
}
