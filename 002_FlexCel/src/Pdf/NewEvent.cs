/*
 * Emits a composite Type0 font with two-byte codes. In the direct path, each character value is
 * mapped through ASCENDING.SessionEnded and written big-endian. When PublicKey data is present,
 * the values first pass through a RegistryImport, and the result is cut into chunks wherever
 * positioning changes. LogInfo also records every code it writes in TableCount and Escaped. From
 * those records SimpleIntTest later emits the Type0 dictionary, the descendant CIDFont with its
 * widths, and the ToUnicode stream. ReadInt64 must run first to reserve the object numbers these
 * objects use.
 */
using System;
using FlexCel.Core;

using System.Globalization;

namespace FlexCel.Pdf
{
	internal class NewEvent: ATransientMap
	{
		/// <summary>
		/// Collects every code written, together with its source value; CreateWithName dumps it
		/// into the ToUnicode stream unless ASCENDING.NextId is set.
		/// </summary>
		private readonly EventB TableCount;
		/// <summary>
		/// Holds a width per code, later written as the DW and W entries.
		/// </summary>
		private readonly Action2 Escaped;

		/// <summary>
		/// True when the font is a subset. It decides whether two extra object numbers are reserved
		/// and which base name ConfirmtName builds.
		/// </summary>
		private readonly bool TheEncoding;

		public NewEvent(TUIFont CommitCalled, int RouteData, TFontSubset SmallThumbnail, bool SomeSource, bool IsEmptyChanged, CacheHit IntoIdentifier, TUIFontStyle ServerCount, Substitute PropertyName)
			: base(CommitCalled, RouteData, SomeSource, IsEmptyChanged, IntoIdentifier, ServerCount, PropertyName)
		{
			Escaped = new Action2();
			TableCount = new EventB();
			TheEncoding = SmallThumbnail == TFontSubset.Subset;
		}

		private static string RemoveInstance()
		{
			return TPdfTokens.GetString(TPdfToken.IdentityHName);
		}

		internal static void BuildEvent(byte[] Caption, int CurrentTokens, int ItemConverter)
		{
			// Big-endian: 0x1234 stores 0x12 at CurrentTokens and 0x34 at CurrentTokens + 1. Bits
			// above 16 are dropped.
			Caption[CurrentTokens + 1] = (byte) ItemConverter;
			Caption[CurrentTokens] = (byte) (ItemConverter >> 8);
		}

		internal override TFChunkReader GuidToString(SparkleKeys VisualLength, int UseSsl, int TextProvider, bool OriginalXri)
		{
			// Falls back to the plain per-character path when there is no PublicKey data or when
			// InstanceId.MiLightBlue() is false.
			if (VisualLength.PublicKey == null || VisualLength.PublicKey.Length == 0 || !InstanceId.MiLightBlue())
			{
				return UpdateAll(VisualLength, UseSsl, TextProvider, OriginalXri);
			}

			UpsertCommand[] charArr = CheckStreamEnd(VisualLength.HandlePackage, UseSsl, TextProvider);

			return AddImage(charArr, VisualLength.PublicKey, VisualLength.IdProperties);
		}

		private TFChunkReader AddImage(UpsertCommand[] NumberScanned, XmlNamespace[] TcpPort, XmlNamespace[] IsoDateLocal)
		{
			RegistryImport theMaster = TestDistinctD(NumberScanned, TcpPort, IsoDateLocal);

			// These three steps run in this order before any entry is read from theMaster.
			theMaster.ReadAsInt32();
			CanBeField(theMaster);
			theMaster.Absolute();

			// Two bytes per entry, matching the big-endian codes LogInfo writes.
			byte[] commands = new byte[2 * theMaster.Exclude];

			int start = 0;
			double m = 0;
			double l = 0;
			double x = 0;
			double t = 0;
			double ti = 0;

			TFChunkReader ret = new TFChunkReader();
			for (int i = 0; i < theMaster.Exclude; i++)
			{
				ushort ch = theMaster.RunQasm(i);
				LogInfo(commands, i * 2, theMaster.Errmsg(i), ch);
				// A new chunk starts when this entry's offsets differ from the previous one's,
				// when the first entry has Personal set, or when the previous entry has
				// OriginalItems set. The pending codes are flushed first, with their accumulated
				// offsets and widths.
				if (QuitClicked(theMaster, i) || i > 0 && theMaster.InitKeyAsync(i - 1).OriginalItems)
				{
					if (start < i)
					{
						ret.ExpectedOutput.Add(new MONITORINFO(MvxDebugTrace.CallNextHookEx(commands, false, start * 2, (i - start) * 2), m, l, x, t, 0, ti));
					}

					// Offsets are scaled to thousandths of InstanceId.HttpResponse; for example,
					// 1024 against a value of 2048 gives 500.
					m = theMaster.InitKeyAsync(i).Child1 * 1000d / InstanceId.HttpResponse;
					l = theMaster.InitKeyAsync(i).Propery * 1000d / InstanceId.HttpResponse;
					x = 0;
					t = 0;
					ti = 0;

					start = i;
				}

				x += InstanceId.AsJson(ch);
				t += theMaster.InitKeyAsync(i).VariableA * 1000d / InstanceId.HttpResponse;
				ti += theMaster.InitKeyAsync(i).Bubbles * 1000d / InstanceId.HttpResponse;
			}

			// Flushes the codes after the last break; an empty result adds nothing.
			if (start < theMaster.Exclude)
			{
				int i = theMaster.Exclude;
				ret.ExpectedOutput.Add(new MONITORINFO(MvxDebugTrace.CallNextHookEx(commands, false, start * 2, (i - start) * 2), m, l, x, t, 0, ti));
			}

			return ret;
		}

		public static bool QuitClicked(RegistryImport SortBy, int DotLocation)
		{
			TableBehaviors current = SortBy.InitKeyAsync(DotLocation);

			if (DotLocation == 0)
			{
				return current.Personal;
			}

			TableBehaviors previos = SortBy.InitKeyAsync(DotLocation - 1);
			// Compares both offsets of the current entry with those of the previous one.
			return current.Child1 != previos.Child1 || !(current.Propery == previos.Propery);
		}

		private RegistryImport TestDistinctD(UpsertCommand[] GotoToken, XmlNamespace[] ShowEmails, XmlNamespace[] HasMethods)
		{
			InstanceId.AddAssemblies();
			RegistryImport theMaster = new RegistryImport(GotoToken, ShowEmails, HasMethods);
			InstanceId.InitCompleted(theMaster);
			return theMaster;
		}

		protected override byte[] EmitReadField(string DefaultPoint, int SaveAll, int SomeBoolean)
		{
			// Sized for two bytes per character and shrunk at the end when characters were
			// combined. For example, three characters with one combined pair yield 4 bytes instead
			// of 6.
			byte[] ret = new byte[2 * SomeBoolean];

			int j = SaveAll;
			int pos = 0;
			while (j < SaveAll + SomeBoolean)
			{
				int origCh = DefaultPoint[j];
				// When SetUiManager is true, FinilizeStatus combines the characters at j and j + 1
				// into one value, and both characters are consumed.
				if (InsertedNode.SetUiManager(DefaultPoint, j))
				{
					int composite = InsertedNode.FinilizeStatus(DefaultPoint, j);
					int ch = InstanceId.FlattenImage(composite, true, ColumnStrProp3, NullableOf);

					LogInfo(ret, pos, new ImportFixture(composite), ch);
					pos += 2;
					j += 2;
				}
				else
				{
					int ch = InstanceId.FlattenImage(origCh, true, ColumnStrProp3, NullableOf);

					LogInfo(ret, pos, new ImportFixture(origCh), ch);
					pos += 2;
					j += 1;
				}
			}

			if (pos < ret.Length)
			{
				Array.Resize(ref ret, pos);
			}

			return ret;
		}

		private void LogInfo(byte[] FlipHorizontal, int Ordered, ImportFixture StartDate, int WideSpaceWidth)
		{
			// Writes the code into the output, records it for ToUnicode and stores its width. The
			// checked cast throws for codes above 65535.
			int arrX = ASCENDING.SessionEnded(WideSpaceWidth, StartDate);
			BuildEvent(FlipHorizontal, Ordered, arrX);
			TableCount.BuildDialog(arrX, StartDate);
			Escaped.UploadTextFile(checked((ushort) arrX), InstanceId.AsJson(WideSpaceWidth));
		}

		private UpsertCommand[] CheckStreamEnd(string Envelope, int EnumProperty, int IsInitOnly)
		{
			// Allocated at twice the character count and trimmed to the number of entries actually
			// produced.
			UpsertCommand[] ret = new UpsertCommand[2 * IsInitOnly];

			int j = EnumProperty;
			int pos = 0;
			while (j < EnumProperty + IsInitOnly)
			{
				int origCh = Envelope[j];
				if (InsertedNode.SetUiManager(Envelope, j))
				{
					int composite = InsertedNode.FinilizeStatus(Envelope, j);
					int ch = InstanceId.FlattenImage(composite, true, ColumnStrProp3, NullableOf);

					ret[pos] = new UpsertCommand(checked((ushort) ch), composite);
					pos++;
					j += 2;
				}
				else
				{
					int ch = InstanceId.FlattenImage(origCh, true, ColumnStrProp3, NullableOf);
					ret[pos] = new UpsertCommand(checked((ushort) ch), origCh);
					pos++;
					j += 1;
				}
			}

			if (pos < ret.Length)
			{
				Array.Resize(ref ret, pos);
			}

			return ret;
		}

		private void CanBeField(RegistryImport FooDependency)
		{
			InstanceId.EqualKey(FooDependency);
		}

		public override double ColumnText(SparkleKeys EmittedEvents, bool RatingsCount, int DateRangeType, int FetchResponse)
		{
			bool[] round = new bool[FetchResponse];
			int[] v;
			double y = 0;
			// With PublicKey data, the result is the sum of the scaled advances of the processed
			// entries plus what OnCodeChanged returns for their codes. Without it, each character
			// is measured directly.
			if (EmittedEvents.PublicKey != null && EmittedEvents.PublicKey.Length > 0)
			{
				int pos = 0;
				UpsertCommand[] values = new UpsertCommand[FetchResponse];
				for (int i = 0; i < FetchResponse; i++)
				{
					// Only positions for which GetRealName returns false are collected.
					if (!InsertedNode.GetRealName(EmittedEvents.HandlePackage, i, DateRangeType))
					{
						int composite = InsertedNode.FinilizeStatus(EmittedEvents.HandlePackage, DateRangeType + i);
						int ch = InstanceId.FlattenImage(composite, true, ColumnStrProp3, NullableOf);

						values[pos] = new UpsertCommand(checked((ushort) ch), composite);
						pos++;
					}
				}
				if (pos < values.Length)
				{
					Array.Resize(ref values, pos);
				}

				RegistryImport theMaster = TestDistinctD(values, EmittedEvents.PublicKey, EmittedEvents.IdProperties);

				theMaster.ReadAsInt32();
				CanBeField(theMaster);
				theMaster.Absolute();

				for (int i = 0; i < theMaster.Exclude; i++)
				{
					// Advances are scaled to thousandths of InstanceId.HttpResponse, like the
					// offsets in AddImage.
					y += theMaster.InitKeyAsync(i).VariableA * 1000d / InstanceId.HttpResponse;
				}

				v = new int[theMaster.Exclude];
				round = new bool[theMaster.Exclude];

				for (int i = 0; i < v.Length; i++)
				{
					v[i] = theMaster.RunQasm(i);
				}
			}
			else
			{
				v = new int[FetchResponse];
				round = new bool[FetchResponse];
				for (int i = 0; i < FetchResponse; i++)
				{
					// Positions flagged by GetRealName get the value 0 with their round flag set.
					if (InsertedNode.GetRealName(EmittedEvents.HandlePackage, DateRangeType + i, 0))
					{
						round[i] = true;
						v[i] = 0;
					}
					else
					{
						int composite = InsertedNode.FinilizeStatus(EmittedEvents.HandlePackage, DateRangeType + i);
						v[i] = InstanceId.FlattenImage(composite, true, ColumnStrProp3, NullableOf);
					}
				}
			}
			return y + InstanceId.OnCodeChanged(v, RatingsCount, round);
		}

		/// <summary>
		/// Object numbers reserved by ReadInt64. Prepare2 is the FontDescriptor, IsReference the
		/// descendant CIDFont, CompareWith the ToUnicode stream and RecordsCount that stream's
		/// length.
		/// </summary>
		private int Prepare2;
		private int IsReference;
		private int CompareWith;
		private int RecordsCount;

		/// <summary>
		/// Reserved only for subsets and passed on to AddOrdered.
		/// </summary>
		private int CodeView;
		private int ValueOf;

		public override void ReadInt64(ModuleWriter InToken, ActivityDay NotIncluded)
		{
			base.ReadInt64(InToken, NotIncluded);
			// Numbers are reserved once, so they stay the same across calls.
			if (Prepare2 <= 0)
			{
				Prepare2 = NotIncluded.Redefine();
				IsReference = NotIncluded.Redefine();
				CompareWith = NotIncluded.Redefine();
				RecordsCount = NotIncluded.Redefine();

				if (TheEncoding)
				{
					CodeView = NotIncluded.Redefine();
					ValueOf = NotIncluded.Redefine();
				}
			}
		}

		private void GetAtIndex(ModuleWriter Street1)
		{
			DefaultSource.CloneAndSet(Street1, TPdfToken.DWName, Escaped.Method1());
			DefaultSource.InitResolver(Street1, TPdfToken.WName, Escaped.GenAssign());
		}

		public override void SimpleIntTest(ModuleWriter Images, ActivityDay IsNumeric)
		{
			LogRecordType.InSearch1(IsNumeric, Images, LastRead);
			DefaultSource.Invert(Images);
			DefaultSource.TestOneMinute(Images, TPdfToken.TypeName, TPdfToken.FontName);       
			DefaultSource.TestOneMinute(Images, TPdfToken.SubtypeName, TPdfToken.Type0Name);
			DefaultSource.InitResolver(Images, TPdfToken.BaseFontName, ConfirmtName(true, TheEncoding));
			DefaultSource.InitResolver(Images, TPdfToken.EncodingName, RemoveInstance());

            // The Type0 dictionary points to one descendant font and to the ToUnicode stream,
            // which MatchIndexer writes later under CompareWith.
            DefaultSource.InitResolver(Images, TPdfToken.DescendantFontsName, TPdfTokens.GetString(TPdfToken.OpenArray) + LogRecordType.RemoveBuffer2(IsReference) + TPdfTokens.GetString(TPdfToken.CloseArray));
			DefaultSource.InitResolver(Images, TPdfToken.ToUnicodeName, LogRecordType.RemoveBuffer2(CompareWith));
			DefaultSource.ProcessSend(Images);
			LogRecordType.TestInt64RefId(Images);
			// Opens the descendant CIDFont object, numbered IsReference.
			LogRecordType.InSearch1(IsNumeric, Images, IsReference);

			DefaultSource.Invert(Images);
			DefaultSource.TestOneMinute(Images, TPdfToken.TypeName, TPdfToken.FontName);
			
			// ThirdItem selects CIDFontType2; otherwise the subtype is CIDFontType0.
			TPdfToken stype = ThirdItem ? TPdfToken.CIDFontType2Name : TPdfToken.CIDFontType0Name;
			DefaultSource.TestOneMinute(Images, TPdfToken.SubtypeName, stype);
			DefaultSource.InitResolver(Images, TPdfToken.BaseFontName, ConfirmtName(true, TheEncoding));

			ListComparer.UpdateRelease(Images, TPdfTokens.GetString(TPdfToken.CIDSystemInfo)); 
			ListComparer.UpdateRelease(Images, TPdfTokens.GetString(TPdfToken.CIDToGIDMap));
			GetAtIndex(Images);

			DefaultSource.InitResolver(Images, TPdfToken.FontDescriptorName, LogRecordType.RemoveBuffer2(Prepare2));

			DefaultSource.ProcessSend(Images);
			LogRecordType.TestInt64RefId(Images);

			Images.TryHandleCopy(IsNumeric);
			MatchIndexer(Images, IsNumeric);
			AddOrdered(Images, Prepare2, CodeView, ValueOf, IsNumeric, true, TheEncoding);
		}

		private void MatchIndexer(ModuleWriter MethodFlags, ActivityDay CityType)
		{
			LogRecordType.InSearch1(CityType, MethodFlags, CompareWith);
			CheckIdWindow.GetChain(MethodFlags, RecordsCount, DefaultExpr);

			// The stream length is taken from the output positions before and after the content.
			// It is written afterwards as its own object, RecordsCount.
			long start = MethodFlags.Mscorlib;
			bool inCm = MethodFlags.ParameterTypes;
			// ParameterTypes is set to DefaultExpr only while the content is written, and restored
			// in finally even if writing throws.
			try
			{
				MethodFlags.ParameterTypes = DefaultExpr;
				CreateWithName(MethodFlags);
			}
			finally
			{
				MethodFlags.ParameterTypes = inCm;
			}

			long end = MethodFlags.Mscorlib;
			CheckIdWindow.CreateView(MethodFlags);
			LogRecordType.TestInt64RefId(MethodFlags);
			LogRecordType.InSearch1(CityType, MethodFlags, RecordsCount);
			ListComparer.UpdateRelease(MethodFlags, (end - start).ToString(CultureInfo.InvariantCulture));
			LogRecordType.TestInt64RefId(MethodFlags);
		}

		private void CreateWithName(ModuleWriter IsValueType)
		{
			// Carriage returns are removed from the fixed text before it is written.
			string s = TPdfTokens.GetString(TPdfToken.ToUnicodeData).Replace("\r", "");         
			ListComparer.UpdateRelease(IsValueType, s);

			// Mappings come from TableCount unless ASCENDING.NextId supplies its own DwSize table.
			if (ASCENDING.NextId == null)
			{
				ListComparer.UpdateRelease(IsValueType, TableCount.IntConst());
			}
			else
			{
				ListComparer.UpdateRelease(IsValueType, ASCENDING.NextId.DwSize.IntConst());
			}

			s = TPdfTokens.GetString(TPdfToken.ToUnicodeData2).Replace("\r", "");
			ListComparer.UpdateRelease(IsValueType, s);
		}

		public override byte[] GenTypedArg()
		{
			// Builds a bit set whose first BooleanValue bits are on, most significant first.
			// Example: 10 gives 9 / 8 + 1 = 2 bytes, 0xFF followed by 0xff << 6 truncated to 0xC0;
			// 8 gives a single 0xFF byte.
			byte[] maxLength = new byte[(ASCENDING.NextId.BooleanValue - 1) / 8 + 1];
			for (int i = 0; i < maxLength.Length - 1; i++)
			{
				maxLength[i] = 0xff;
			}

			int mod = (ASCENDING.NextId.BooleanValue - 1) % 8 + 1;
			maxLength[maxLength.Length - 1] = unchecked((byte) (0xff << (8 - mod)));
			return maxLength;
		}
	}
}
