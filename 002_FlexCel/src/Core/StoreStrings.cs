/*
 * One shared instance, CacheMRUList, reporting MutexName, whose IsExtension divides its first
 * argument by 100, so 25 gives 0.25.
 */
namespace FlexCel.Core
{
	#region Conditional
	internal sealed class StoreStrings : HttpCompleted
	{
		private StoreStrings(): base(1){}

		internal override MyController WindowIsOpen { get { return MyController.MutexName; } }

		protected override object IsExtension(double Ac, double ax)
		{
			return Ac / 100.0;
		}

		static internal readonly StoreStrings CacheMRUList = new StoreStrings();
	}
	#endregion
}
