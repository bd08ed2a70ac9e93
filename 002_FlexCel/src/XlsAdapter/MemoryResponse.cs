/*
 * Holds six settings that start from constructor defaults, and writes them into a PlainStylizer,
 * one static helper per field; XorOperator returns a checked sum of six static helper results.
 */
namespace FlexCel.XlsAdapter
{
	internal class MemoryResponse
	{
		public Core.TSheetCalcMode LogimelnoTrale;
		public int ThreadRand;
		public bool JtSquare;
		/// <summary>
		/// Not set in the constructor, so it starts as false.
		/// </summary>
		public bool CSharp4;
		public double FooWaiter;
		public bool Loader;

		/// <summary>
		///  Creates an instance with default values.
		/// </summary>
		internal MemoryResponse()
		{
            LogimelnoTrale = Core.TSheetCalcMode.Automatic;
            ThreadRand = 100;
            JtSquare = true;
			FooWaiter = 0.001;
			Loader = true;
		}

		internal void IsDefault(PlainStylizer exp)
		{
			// The call order here fixes the order in which the six values reach exp.
			Common.EvaluateParams(exp, LogimelnoTrale);
			SslSettings.NotJson1(exp, ThreadRand);
			LeafMethodList.StartAt(exp, JtSquare);
			InstallHost.TestPlugins(exp, CSharp4);
			PropertyMethod.WriteDateTime(exp, FooWaiter);
			MyWrapper.AddGotoOrigin(exp, Loader);
		}

		internal static int XorOperator() 
		{

			// The checked context makes an overflowing sum throw OverflowException rather than
			// wrap around.
			return checked(ExistingArrays.SessionCulture() 
				+ ExistingArrays.SessionCulture() 
				+ IntHashTable.ResetContents() 
				+ IntHashTable.ResetContents() 
				+ PropertyMethod.CreateTarget()
				+ IntHashTable.ResetContents());
		}
	}
}
