/*
 * CStringId subclass with one value at offset 0, read through Calculate and written through
 * TestFloat.
 */
namespace FlexCel.XlsAdapter
{
	internal class SetContentType: CStringId
	{
		internal SetContentType(int keywordKind, byte[] keywordKinds, TFormulaChain isHorizontal): base (keywordKind, keywordKinds, isHorizontal)
		{

		}

		internal int MyMessages
		{
			get
			{
				return Calculate(0);
			}
			set
			{
				TestFloat(0, value);
			}
		}

	}
}
