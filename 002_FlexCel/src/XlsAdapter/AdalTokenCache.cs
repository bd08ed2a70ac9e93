/*
 * Holds six calculation-related settings with defaults and passes each, in a fixed order, to its
 * own static helper along with one shared object; a static method totals six helper results.
 */
using FlexCel.Core;
using FlexCel.Render;
using FlexCel.Pdf;
using FlexCel.Text;

namespace FlexCel.XlsAdapter
{
	internal class AdalTokenCache
	{
		public TSheetCalcMode Applies;
		public int ProperName;
		public bool ExampleType;
		/// <summary>
		/// The constructor leaves this at its default of false, unlike the other two flags it sets
		/// to true.
		/// </summary>
		public bool SimpleTypeName;
		public double RangeHeader;
		public bool CryptoPassword;
	
		internal AdalTokenCache()
		{
			Applies = TSheetCalcMode.Automatic;
			ProperName = 100;
			ExampleType = true;
			// Evaluates to 0.001.
			RangeHeader = 1.0/1000.0;
			CryptoPassword = true;
		}

		internal void ReadCache(JReMatcher WriterList)
		{
			// The six calls run in field order, all on the same object.
			ViewRenderer.MakeCamelCase(WriterList, Applies);
			LeafMethodList.CreatePerson(WriterList, ProperName);
			LinkElement.ParseRuleSet(WriterList, ExampleType);
			XObjectWrapper.WithVariables(WriterList, SimpleTypeName);
			DeviceHelpers.CleanUpName(WriterList, RangeHeader);
			NodeRemoved.DeleteDefault(WriterList, CryptoPassword);
		}

		internal static int OnNewLine()
		{
			// Checked arithmetic throws OverflowException if the sum exceeds int range.
			return checked(AbstractMargin.SetEnd() + AbstractMargin.SetEnd() +
				VBDemo.ShouldRetry() + VBDemo.ShouldRetry() +
				DeviceHelpers.FixWhitespace() + VBDemo.ShouldRetry());
		}
	}
}
