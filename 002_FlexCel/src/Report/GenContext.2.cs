#if (MONOTOUCH || ANDROID || WINDOWS_UWP)
using FlexCel.Render;
#else
#endif


using FlexCel.Core;

namespace FlexCel.Report
{
	//delay. Let this dataTable have dataInFuture rows.
	internal class GenContext: VirtualDataTableState
	{
		public GenContext(VirtualDataTable dataTable, int dataInFuture): 
			base(dataTable)
		{
			DataInFuture = dataInFuture;
		}

		#region VirtualDataTableState Members

		public override int RowCount
		{
			get 
			{
				return DataInFuture; 
			}
		}

		public override object GetValue(int column)
		{
			return null;
		}

		public override object GetValue(int row, int column)
		{
			return null;
		}

		public override void MoveFirst()
		{
		}

		public override void MoveNext()
		{
		}

		#endregion

		private int DataInFuture;
	}
}
