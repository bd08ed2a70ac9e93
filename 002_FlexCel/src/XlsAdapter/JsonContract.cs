/*
 * Record view over offsets 0, 2 and 4; only the value at 2 is writable, through TestFloat.
 */
namespace FlexCel.XlsAdapter
{
	internal class JsonContract: FeedElement
	{
		internal JsonContract(int list, byte[] systemItem, TFormulaChain modComponent): base(list, systemItem, modComponent)
		{

		}

		internal int Truncated
		{
			get
			{
				int val = Calculate(0);
				// 0xFFFF is reported as -1.
				if (val == 0xFFFF) return -1;
				return val;
			}
		}

		internal int Millisecond
		{
			get
			{
				return Calculate(2);
			}
			set
			{
				TestFloat(2, value);
			}
		}

		internal int Object1
		{
			get
			{
				return Calculate(4);
			}
		}
	}
}
