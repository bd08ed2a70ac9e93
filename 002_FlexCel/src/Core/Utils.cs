/*
 * Fixed-size byte records: each struct wraps one byte array and exposes its fields as properties
 * that read and write at set offsets through TableHeap helpers. ushort fields use ResponseRead and
 * ClassNameTest, uint fields use UpdateTestPlan and WriteFatHeader, and long fields use
 * GetLoggerTest and StopRunner. Each static factory allocates the array at the size held in the
 * struct's constant. The offsets run back to back, so the last field ends exactly at that size.
 * Because the array is a reference, copies of a struct share the same bytes, and a default
 * instance has no array until the factory creates one.
 */
namespace FlexCel.Core 
{
#pragma warning disable 1591
	/// <summary>
	/// Six-byte record: a uint at offset 0 followed by a ushort at 4. The factory allocates 6
	/// bytes, the same value as OutKeywordRole.
	/// </summary>
	internal struct DummyTypes
	{
		public static DummyTypes AddOutPt()
		{
			DummyTypes RetVal = new DummyTypes();
            RetVal.UserName = new byte[6];
			return RetVal;
		}

        /// <summary>
        /// Only AddOutPt allocates this buffer; a plain new or default instance leaves it null.
        /// </summary>
        public byte[] UserName;
        public uint ViewDispatcher { get { return (uint)TableHeap.UpdateTestPlan(UserName, 0); } set { TableHeap.WriteFatHeader(UserName, 0, value); } }
        public ushort OnceProp { get { return (ushort)TableHeap.ResponseRead(UserName, 4); } set { TableHeap.ClassNameTest(UserName, 4, value); } }
        public const int OutKeywordRole = 6;
    }
	/// <summary>
	/// 26-byte record: five ushorts at offsets 0 to 8, three uints at 10, 14 and 18, and two
	/// ushorts at 22 and 24, ending at ConditionalOr.
	/// </summary>
	internal struct SettingMatcher
	{
		public static SettingMatcher IsUriAllowable()
		{
			SettingMatcher RetVal = new SettingMatcher();
            RetVal.VirtualSize = new byte[ConditionalOr];
			return RetVal;
		}

        public byte[] VirtualSize;
        public ushort MappingStore { get { return (ushort)TableHeap.ResponseRead(VirtualSize, 0); } set { TableHeap.ClassNameTest(VirtualSize, 0, value); } }
        public ushort ReturnType { get { return (ushort)TableHeap.ResponseRead(VirtualSize, 2); } set { TableHeap.ClassNameTest(VirtualSize, 2, value); } }
        public ushort Discard { get { return (ushort)TableHeap.ResponseRead(VirtualSize, 4); } set { TableHeap.ClassNameTest(VirtualSize, 4, value); } }
        public ushort ShortValue { get { return (ushort)TableHeap.ResponseRead(VirtualSize, 6); } set { TableHeap.ClassNameTest(VirtualSize, 6, value); } }
        public ushort AlsoInPath { get { return (ushort)TableHeap.ResponseRead(VirtualSize, 8); } set { TableHeap.ClassNameTest(VirtualSize, 8, value); } }
        public uint IsIterator { get { return (uint)TableHeap.UpdateTestPlan(VirtualSize, 10); } set { TableHeap.WriteFatHeader(VirtualSize, 10, value); } }
        public uint IsByRef { get { return (uint)TableHeap.UpdateTestPlan(VirtualSize, 14); } set { TableHeap.WriteFatHeader(VirtualSize, 14, value); } }
        public uint UsingStatement { get { return (uint)TableHeap.UpdateTestPlan(VirtualSize, 18); } set { TableHeap.WriteFatHeader(VirtualSize, 18, value); } }
        public ushort RequiredList { get { return (ushort)TableHeap.ResponseRead(VirtualSize, 22); } set { TableHeap.ClassNameTest(VirtualSize, 22, value); } }
        public ushort InterfaceName { get { return (ushort)TableHeap.ResponseRead(VirtualSize, 24); } set { TableHeap.ClassNameTest(VirtualSize, 24, value); } }
        public const int ConditionalOr = 26;
    }
	/// <summary>
	/// 56-byte record: a uint at 0, a long at 4 covering bytes 4 to 11, ushorts at 12 and 14, uints
	/// at 16 and 20, and four longs from 24 to 48, ending at TypeOf.
	/// </summary>
	internal struct CookieValue 
	{
		public static CookieValue BogusReturn() 
		{
			CookieValue RetVal = default(CookieValue);
            RetVal.ReadPoint = new byte[TypeOf];
            return RetVal;
		}

        public byte[] ReadPoint;
        public uint ShowEventIndex { get { return (uint)TableHeap.UpdateTestPlan(ReadPoint, 0); } set { TableHeap.WriteFatHeader(ReadPoint, 0, value); } }
        /// <summary>
        /// There is no padding: this long starts at 4, not at a multiple of 8, and the next field
        /// follows at 12.
        /// </summary>
        public long Layouts { get { return TableHeap.GetLoggerTest(ReadPoint, 4); } set { TableHeap.StopRunner(ReadPoint, 4, value); } }
        public ushort SkillIds { get { return (ushort)TableHeap.ResponseRead(ReadPoint, 12); } set { TableHeap.ClassNameTest(ReadPoint, 12, value); } }
        public ushort Substitution { get { return (ushort)TableHeap.ResponseRead(ReadPoint, 14); } set { TableHeap.ClassNameTest(ReadPoint, 14, value); } }
        public uint ConnectTimeout { get { return (uint)TableHeap.UpdateTestPlan(ReadPoint, 16); } set { TableHeap.WriteFatHeader(ReadPoint, 16, value); } }
        public uint GuidValue { get { return (uint)TableHeap.UpdateTestPlan(ReadPoint, 20); } set { TableHeap.WriteFatHeader(ReadPoint, 20, value); } }
        public long Arbiters { get { return TableHeap.GetLoggerTest(ReadPoint, 24); } set { TableHeap.StopRunner(ReadPoint, 24, value); } }
        public long PocoProperty { get { return TableHeap.GetLoggerTest(ReadPoint, 32); } set { TableHeap.StopRunner(ReadPoint, 32, value); } }
        public long CompileUnits { get { return TableHeap.GetLoggerTest(ReadPoint, 40); } set { TableHeap.StopRunner(ReadPoint, 40, value); } }
        public long Exporter { get { return TableHeap.GetLoggerTest(ReadPoint, 48); } set { TableHeap.StopRunner(ReadPoint, 48, value); } }
        public const int TypeOf = 56;
    }
	/// <summary>
	/// 20-byte record: uints at 0 and 4, a long at 8 covering bytes 8 to 15, and a uint at 16,
	/// ending at ModelChildren.
	/// </summary>
	internal struct MainModule
	{
		public static MainModule GetTestPlans()
		{
			MainModule RetVal = new MainModule();
            RetVal.NameField = new byte[ModelChildren];
			return RetVal;
		}

        public byte[] NameField;
        public uint Subtotal { get { return (uint)TableHeap.UpdateTestPlan(NameField, 0); } set { TableHeap.WriteFatHeader(NameField, 0, value); } }
        public uint CacheKey { get { return (uint)TableHeap.UpdateTestPlan(NameField, 4); } set { TableHeap.WriteFatHeader(NameField, 4, value); } }
        public long NormalMode { get { return TableHeap.GetLoggerTest(NameField, 8); } set { TableHeap.StopRunner(NameField, 8, value); } }
        public uint LabelToken { get { return (uint)TableHeap.UpdateTestPlan(NameField, 16); } set { TableHeap.WriteFatHeader(NameField, 16, value); } }
        public const int ModelChildren = 20;
    }
#pragma warning restore 1591
}
