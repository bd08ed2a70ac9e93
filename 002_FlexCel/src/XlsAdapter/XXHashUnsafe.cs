/*
 * Holds a double, a RedEyeRemove value, two optional doubles and an InputMessage. RegisterSender
 * copies them, passing SizeOfRawData through InputMessage.TestDecimal, and ClearOptions extends
 * SizeOfRawData by ref.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class XXHashUnsafe
	{
		internal double Callvirt;
        internal RedEyeRemove UriPriority;
		internal double? EventKind;
		internal double? CompilerType;


        public InputMessage SizeOfRawData;
        internal XXHashUnsafe RegisterSender()
		{
			return new XXHashUnsafe{
					   Callvirt = Callvirt, 
					   UriPriority = UriPriority, 
					   CompilerType = CompilerType,
					   EventKind = EventKind, 
					   SizeOfRawData = InputMessage.TestDecimal(SizeOfRawData)
			};
		} 

		internal void ClearOptions(WhereChildA LoggedInUser)
		{
			InputMessage.AddStatement(ref SizeOfRawData, LoggedInUser);
		}
	}
}
