/*
 * Record with four long fields at offsets 0, 4, 8 and 12, read through ParseLong and written
 * through GetKeyInput at the same offset, so each getter and setter stay paired. It also has two
 * read-only int values at offsets 10 and 14.
 */
namespace FlexCel.XlsAdapter
{
	internal class MethodEntry:FeedElement
	{
		/// <summary>
		/// Serializes this record on top of a byte array.
		/// </summary>
		internal MethodEntry(int ID, byte[] buff, TFormulaChain data) : base(ID, buff, data)
		{
		}

		internal long TotalTime
		{
			get
			{
				return ParseLong(0);
			}

			set
			{
				GetKeyInput(0, value);
			}
		}

		internal long JoinVariable
		{
			get
			{
				return ParseLong(4);
			}

			set
			{
				GetKeyInput(4, value);
			}
		}


		internal long Dockerfile
		{
			get
			{
				return ParseLong(8);
			}

			set
			{
				GetKeyInput(8, value);
			}
		}

		
		internal long FlowDirection
		{
			get
			{
				return ParseLong(12);
			}

			set
			{
				GetKeyInput(12, value);
			}
		}

		internal int IsUnreachable
		{
			get
			{
				return Calculate(10);
			}
		}


		internal int ReadWriteProp
		{
			get
			{
				return Calculate(14);
			}
		}
	}
}
