using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    #region weird glue
#if (WPF || MONOMAC)

	internal

		
#else
	 internal
#endif
	class AndMatcher : SourceFoo
	{
		internal AndMatcher(int OpenTime, byte[] SeatInfo, BindingInit TcpSecEndPoint): base(OpenTime, SeatInfo, TcpSecEndPoint)
		{
		}

		internal long Cusine
		{
			get
			{
				return TestMapByte(0);
			}
			set
			{
				InsertAsRight(0, value);
			}
		}

		internal long IsThreadSafe
		{
			get
			{
				return TestMapByte(4);
			}
			set
			{
				InsertAsRight(4, value);
			}
		}

		internal long IsInProgress
		{
			get
			{
				return TestMapByte(8);
			}
			set
			{
				InsertAsRight(8, value);
			}
		}

		internal long PurgingStore
		{
			get
			{
				return TestMapByte(12);
			}
			set
			{
				InsertAsRight(12, value);
			}
		}

		internal int NumberOfYields
		{
			get
			{
				return CreateMatch(10);
			}
		}

		internal int BindingCreator
		{
			get
			{
				return CreateMatch(14);
			}
		}
	}
	#endregion
}
