/*
 * Declares an abstract set of byte-level operations. Each takes a value or byte array along with a
 * long and ints and returns a result of the same kind, and there is also a string test and an int
 * query. Subclasses supply all behavior, and the protected constructor allows only derived
 * construction.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	#region TProtectedDllAction
	internal abstract class SpinOrbital 
    {
	#region Public Methods
		internal abstract byte[] TransformName(byte[] Relations, long TraceEventType, int Finallyblock, int HasStrongName, int Addresses);

		internal abstract byte[] IsShiftPressed(byte[] ModulesFolder, long NeedLocation, int UtcIssued, int ReceiveCalls, int TestDataFile);

		internal abstract byte WriteHeader(byte Forename, long StepExpression, int NextCommandId);
	
		internal abstract ushort SingleModule(ushort WrappedMap, long DBUserName, int VarianceToken);

		internal abstract uint Define(uint ReadState, long TypeToValidate, int CanEvaluate);

		internal abstract byte[] ConvertMethod();

		internal abstract bool TestExplain(string Confirmed);
		internal abstract int CreateIfNeeded();
		#endregion
	#region Constructor
		protected SpinOrbital() {}
	#endregion
	}
#endregion
}
