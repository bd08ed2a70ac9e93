/*
 * Packs two small integers into one uint and pairs them with a Type1Point3 object; the lower 16
 * bits hold one value and bits 16-29 hold a second value limited to 14 bits. The with-style
 * methods return new pairs that change one packed value, or that clone the held object through
 * ItemsSample.CreateMatch. BindGroupBy and ServicesFor write the pair to a MessageOpcode or
 * DailyCalendar, and both let the held object add its own data. Most of the other members forward
 * straight to the held object, many of them after casting it to OPWrapper1.
 */
using FlexCel.Core;
using FlexCel.Report;
namespace FlexCel.XlsAdapter
{
	internal struct LongPair
	{
		/// <summary>
		/// Reads bits 16-29; constructing with (3, 5) stores 0x00030005, so this gives 3 and
		/// AnotherThing gives 5.
		/// </summary>
		public int ObjectCount => checked((int) (IsSynthetic >> 16 & 16383u));

		public int AnotherThing => checked((int) (IsSynthetic & 65535u));

		public ModuleReader ChangeSets => CtorCache as ModuleReader;

		/// <summary>
		/// A hard cast, unlike ChangeSets: it throws InvalidCastException when the object has
		/// another type, where ChangeSets returns null.
		/// </summary>
		public JsonResponse ChunksCount => (JsonResponse) CtorCache;

		/// <summary>
		/// Every OPWrapper1 forwarder below goes through this cast, so they throw when InitCount is
		/// false and the held object is not null.
		/// </summary>
		private OPWrapper1 ModulePath => (OPWrapper1) CtorCache;

	    public EndpointModel ContainerPath => CtorCache as EndpointModel;

	    /// <summary>
	    /// These type tests are false when CtorCache is null.
	    /// </summary>
	    public bool InitCount => CtorCache is OPWrapper1;

	    public bool MaxTimeToLive => CtorCache is OtherSource;

	    public bool TextForeground => CtorCache is InputKind;

	    public LongPair(int IsManaged, int DbType, Type1Point3 UrlPrefix)
		{
			// Each value is cut to 16 bits before masking, so the upper value wraps to 14 bits:
			// 20000 (0x4E20) is stored as 3616 (0x0E20).
			IsSynthetic = ((ushort) IsManaged & 16383u) << 16 | ((ushort) DbType & 65535u);
			CtorCache = UrlPrefix;
		}

		internal LongPair IsDerivedFrom(CreateBug SourceContext)
		{
			// Copies the packed bits unchanged but clones the object, so the new pair does not
			// share it.
			return new LongPair
			{
				IsSynthetic = IsSynthetic,
				CtorCache = (Type1Point3) ItemsSample.CreateMatch(CtorCache, SourceContext)
			};
		}

		internal LongPair RangeChanged(CreateBug Gearboxratios, int BundleState)
		{
			return new LongPair(BundleState, AnotherThing, (Type1Point3) ItemsSample.CreateMatch(CtorCache, Gearboxratios));
		}

		internal LongPair UpdateTestPlan(CreateBug SignReturnTo, int Occupied, int IsInt64)
		{
			return new LongPair(Occupied, IsInt64, (Type1Point3) ItemsSample.CreateMatch(CtorCache, SignReturnTo));
		}

		internal static LongPair RemoveItemAt(int LanguageVendor, int DisposeCalled)
		{
			// Pairs the two values with the static OtherSource.UrlSegment object instead of a
			// clone.
			return new LongPair(LanguageVendor, DisposeCalled, OtherSource.UrlSegment);
		}

		internal LongPair AddAssembly(int IsOver9000)
		{
			// Unlike IsDerivedFrom, these keep the same object reference, so both pairs share it.
			return new LongPair(ObjectCount, IsOver9000, CtorCache);
		}

		internal LongPair AddBaseTypes(int Departures)
		{
			return new LongPair(Departures, AnotherThing, CtorCache);
		}

		internal LongPair BeginRead(int FixedLength)
		{
			// The sum is masked again by the constructor, so 16383 + 1 wraps to 0.
			return new LongPair(checked(ObjectCount + FixedLength), AnotherThing, CtorCache);
		}

		internal void BindGroupBy(MessageOpcode SubJoinQuery, AMapEntry IsDebugging, int MethodFlags, int SmallThumbnail)
		{
			OcticonImage.EnsureCapacity(MethodFlags);
			OcticonImage.GetFloatValue(ObjectCount);
			// Objects flagged NestedStruct get a fixed header from CreateIndex, and GetProfile is
			// skipped for them.
			if (CtorCache.NestedStruct)
			{
				CreateIndex(SubJoinQuery, IsDebugging, MethodFlags, SmallThumbnail);
				return;
			}

			SubJoinQuery.CharTest1((ushort) CtorCache.InterfaceName, (ushort) CtorCache.GetTsiToken());
			// Packs MethodFlags into the low half and ObjectCount into the high half; 2 and 3 give
			// 0x00030002.
			SubJoinQuery.BeginInvoke((ushort) MethodFlags + (uint) ((ushort) ObjectCount << 16));
			// 1 writes the value that IsDebugging maps for AnotherThing, -1 writes 0, and any
			// other value writes nothing.
			if (SmallThumbnail == 1)
			{
				SubJoinQuery.OnValueChanged(IsDebugging.OrOperator(AnotherThing));
			}
			else if (SmallThumbnail == -1)
			{
				SubJoinQuery.OnValueChanged(0);
			}

			CtorCache.GetProfile(SubJoinQuery, IsDebugging, MethodFlags);
		}

		private void CreateIndex(MessageOpcode HttpResponse, AMapEntry MergePolicy, int MaxBatchSize, int CurrentPolicy)
		{
			// Uses the constants 517 and 8 in place of the object's InterfaceName and GetTsiToken,
			// and it ends with 292.
			HttpResponse.CharTest1(517, 8);
			HttpResponse.BeginInvoke((ushort) MaxBatchSize + (uint) ((ushort) ObjectCount << 16));
			if (CurrentPolicy == 1)
			{
				HttpResponse.OnValueChanged(MergePolicy.OrOperator(AnotherThing));
			}
			else if (CurrentPolicy == -1)
			{
				HttpResponse.OnValueChanged(0);
			}
			HttpResponse.OnValueChanged(292);
		}

		internal bool Input3(int MasterName)
		{
			// ObjectCount must fit in a byte because ServicesFor writes it with a byte cast.
			return MasterName <= 16383 && ObjectCount <= 255;
		}

		internal void ServicesFor(DailyCalendar ResultType, int Ellipsis, AttributeBlock NamingStyle, bool DefaultAnswer, int IgnoredIfNull)
		{
			// When the values are out of range, nothing is written.
			if (!Input3(Ellipsis))
			{
				return;
			}
			var flag = CtorCache.AddTab();
			// Tag 6 hands the whole write to ModuleReader.TestWhere; the cast throws if the object
			// is not a ModuleReader.
			if (flag == 6)
			{
				((ModuleReader) CtorCache).TestWhere(ResultType, Ellipsis, ObjectCount, AnotherThing, NamingStyle);
				return;
			}
			ResultType.ElementSizeOf(CtorCache.AddTab());
			ResultType.AddMoreTask(checked((ushort) Ellipsis));
			if (DefaultAnswer)
			{
				ResultType.ElementSizeOf((byte) ObjectCount);
			}
			if (IgnoredIfNull == 1)
			{
				ResultType.AddMoreTask(NamingStyle.AddFunction(AnotherThing));
			}
			CtorCache.FindAssemblies(ResultType, Ellipsis, NamingStyle);
		}

		internal bool Unnamed(LongPair ReservationId, int KeepRule)
		{
			// Both checks must pass: with ObjectCount 4 and KeepRule 5, only a pair whose
			// ObjectCount is 5 can succeed, and then only when both objects are InputKind or both
			// are OtherSource.
			if (ReservationId.ObjectCount != checked(ObjectCount + 1))
			{
				return false;
			}
			if (ReservationId.ObjectCount > KeepRule)
			{
				return false;
			}
			return TextForeground && ReservationId.TextForeground || MaxTimeToLive && ReservationId.MaxTimeToLive;
		}

		internal void FindTreeNode(MessageOpcode InvalidXri, AMapEntry DisabledMode, int IsEmptyTag, int ShowToDoList)
		{
			ModulePath.TestHue(InvalidXri, DisabledMode, IsEmptyTag, ObjectCount, AnotherThing, ShowToDoList);
		}

		internal void MultiplyTest(MessageOpcode ResizeWithGrip, AMapEntry RequiredInput)
		{
			ModulePath.TestEnumFlags(ResizeWithGrip, AnotherThing, RequiredInput);
		}

		internal void AtomHat3(MessageOpcode HasNamed, AMapEntry WasDisposed)
		{
			ModulePath.SendHelpPage(HasNamed, ObjectCount, AnotherThing, WasDisposed);
		}

		/// <summary>
		/// True only for a pair like AddressTaken, with zero bits and no object.
		/// </summary>
		public bool ObjectIdValue => IsSynthetic == 0 && CtorCache == null;

	    internal void AsCombination(TXlsCellRange Version1, int LogsDir, int LayoutNames, int CacheDiscovery, CreateBug SystemState)
		{
			CtorCache.AcquireLease(Version1, LogsDir, LayoutNames, CacheDiscovery, SystemState);
		}

		internal void Describe()
		{
			CtorCache.ComposeEmail();
		}

		internal int AddCalendar()
		{
			return CtorCache.InitToolbar();
		}

		internal int DisabledMode1()
		{
			return CtorCache.GetTsiToken();
		}

		internal bool ImportAction => CtorCache.IsDebugging;

	    public bool CommandNames => CtorCache != null;

	    public bool NamespaceURI => CtorCache == null;

	    [return: Alias("TCellValue")]

		internal object AsDecimal(ShellService Passwd, ref BotServices PageEnumerator)
		{
			return ModulePath.VisitRuleSet(Passwd, ref PageEnumerator);
		}

		internal double EnsureStopped(out TCellType TextLines, out TFlxFormulaErrorValue Histogram)
		{
			return ModulePath.CheckExists(out TextLines, out Histogram);
		}

		internal void HasAssignment(ViewRenderer ReduceFunction, int Sensitive, XrdsPublisher IncrementValue, BlobHeapBuffer CartSuppliers)
		{
			ModulePath.FireIn(ReduceFunction, Sensitive, IncrementValue, CartSuppliers);
		}

		internal int TestMinusZero()
		{
			return ModulePath.ToStreamAsync();
		}

		internal int GetProcessName()
		{
			return ModulePath.ApproxEquals();
		}

		internal int SetVersion()
		{
			return ModulePath.JsonOnly();
		}

		public bool ArrayString()
		{
			return CtorCache.InterfaceName == 516;
		}

		/// <summary>
		/// An empty pair for which ObjectIdValue and NamespaceURI are true.
		/// </summary>
		public static LongPair AddressTaken = new(0, 0, null);

		private uint IsSynthetic;

		private Type1Point3 CtorCache;
	}
}
