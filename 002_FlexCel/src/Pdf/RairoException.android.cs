/*
 * Holds a byte run with six doubles, and the two properties add them in pairs.
 */
namespace FlexCel.Pdf
{
	internal struct CodeException
	{
		public readonly byte[] Scheduler;
		public readonly double FakePublisher;
		public readonly double LeftThumb;
		public readonly double ResourceRole;
		public readonly double ConstKey;
		public readonly double MethodHasThis;
		public readonly double FlashKey;
		
		/// <summary>
		/// Sets only ResourceRole; the other doubles are zero.
		/// </summary>
		public CodeException(byte[] InputCount, double WriteCount3)
		{
			Scheduler = InputCount;
			FakePublisher = 0;
			LeftThumb = 0;
			ResourceRole = WriteCount3;
			ConstKey = 0;
			MethodHasThis = 0;
			FlashKey = 0;
		}

		public CodeException(byte[] KeyMaker, double IsUnicodeClass, double RuntimeValue, double CopyFrom,
			double MyName, double TypeHandle, double UsingStatement)
		{
			Scheduler = KeyMaker;
			FakePublisher = IsUnicodeClass;
			LeftThumb = RuntimeValue;
			ResourceRole = CopyFrom;
			ConstKey = MyName;
			MethodHasThis = TypeHandle;
			FlashKey = UsingStatement;
		}

		/// <summary>
		/// RopeTextSource stores a piece's width in ResourceRole and its pair value in ConstKey, so
		/// this sum is the width with that value added.
		/// </summary>
		public double OAuthTokens => ResourceRole + ConstKey;
        public double HttpWebRequest => MethodHasThis + FlashKey;
	}
}
