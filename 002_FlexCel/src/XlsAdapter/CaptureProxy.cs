/*
 * Read-only view over a record buffer: seven integer properties, each returning Calculate at an
 * even offset from 0 to 12, with no checks or conversion. The constructor only forwards its
 * arguments to FeedElement.
 */
namespace FlexCel.XlsAdapter
{
	internal class CaptureProxy: FeedElement
	{
		internal CaptureProxy(int worksheetBehaviorId, byte[] definedSlots, TFormulaChain priorityGroup): base(worksheetBehaviorId, definedSlots, priorityGroup)
		{

		}

		internal int ElementNames
		{
			get
			{
				return Calculate(0);
			}
		}

		internal int TextLines
		{
			get
			{
				return Calculate(2);
			}
		}

		internal int IsMandatory
		{
			get
			{
				return Calculate(4);
			}
		}

		internal int DeclaredKeys
		{
			get
			{
				return Calculate(6);
			}
		}

		internal int VisitorPlugins
		{
			get
			{
				return Calculate(8);
			}
		}

		internal int GroupHeight
		{
			get
			{
				return Calculate(10);
			}
		}

		internal int ChildrenTokens
		{
			get
			{
				return Calculate(12);
			}
		}

	}
}
