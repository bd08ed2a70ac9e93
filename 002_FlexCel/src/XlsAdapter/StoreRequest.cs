/*
 * SubName sums OnResumed over items 0 to StateUrl minus one, giving 0 when empty.
 */
namespace FlexCel.XlsAdapter
{
	internal class StoreRequest: ActionSource<SlowStream> 
	{
		#region Properties

		internal override long SubName
		{
			get
			{
				long Result = 0;
				for (int i = 0; i < StateUrl; i++)
				{
					Result += this[i].OnResumed();
				}
				return Result;
			}
		}

		#endregion


	}
}
