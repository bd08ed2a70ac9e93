/*
 * Wraps raw binary records in small typed views that read and write fixed byte offsets of the
 * record data held by the EntryThisSym base, through EscapeFunction, ThenOutputIs and GetCreator
 * for reads and ShowQuery for writes. Most classes only map offsets to properties. A few also
 * convert what they read into FlexCel.Core chart objects, such as fonts, layout rectangles and
 * label positions. SelectorButton is the exception: it assembles a value that may run past its own
 * record into the records that follow it.
 */
using System;

namespace FlexCel.XlsAdapter
{
	#pragma warning disable 1591 // Xml Comments

	internal class ModuleLoader :EntryThisSym
	{
		internal ModuleLoader(int realmUrl, byte[] isSized, PendingEvent listBox) :base(realmUrl, isSized, listBox){}
		
		internal int Amounts  => EscapeFunction(0);


		internal FlexCel.Core.TFlxChartFont ScanGetter(FlexCel.Core.ExcelFile apaDeepTissue, double favoriteNumber)
		{
			// The value at offset 0 is used as a font index. Any index below 0 or above FontCount
			// falls back to font 0, so 7 with 5 fonts gives font 0, while 5 itself is kept.
			int fontNumber = Amounts;
			if (fontNumber < 0 || fontNumber > apaDeepTissue.FontCount) fontNumber = 0;
			return new FlexCel.Core.TFlxChartFont() { Font = apaDeepTissue.GetFont(fontNumber), Scale = favoriteNumber };
		}

		internal override AnyEnumerable GetUsingList(UpdateDocument writeCallCount, OperatorCast toolbarOrder)
		{
			// The base result is cast back to ModuleLoader, so the base must return an instance of
			// the same class. The data of both instances is then passed to CheckBadFlags along
			// with the two bookmarks from toolbarOrder.
			ModuleLoader res = (ModuleLoader)base.GetUsingList(writeCallCount, toolbarOrder);
		

			VBLexerMemento oldBookmark = toolbarOrder.SizeLimit;
			VBLexerMemento newBookmark = toolbarOrder.Person;


			VimUtil.CheckBadFlags(0, oldBookmark, newBookmark, this.GroupName, res.GroupName);
			return res;
		}
	}

	internal class Fallback :EntryThisSym
	{
		internal Fallback(int incomingMessage, byte[] outboundMessage, PendingEvent requestWithParam) :base(incomingMessage, outboundMessage, requestWithParam){}
	

		internal static Fallback Test3438(string naughtyStuff)
		{
			// The string is turned into a ThreadSafeList first so its size is known before the
			// record buffer is allocated.
			ThreadSafeList ts = new(HolderClass.NoTasksInList, naughtyStuff, (FlexCel.Core.TRTFRun[])null, true);

			// The buffer is two bytes larger than the string, because DeSerialize writes from
			// offset 2 and leaves the first two bytes zero.
			Fallback ret = new(4109, new byte[ts.RotateLeft() + 2], null);
			ts.DeSerialize(ret.GroupName, 2);
			return ret;

		}

		internal string StagedEvents
		{
			get
			{
				UnaryPixelOp record = this;
				int position = 2;
				// Reads the string back from offset 2, the same place Test3438 writes it.
				return new ThreadSafeList(HolderClass.NoTasksInList, ref record, ref position).LastWritten;
			}
		}
		
	}

	internal class FilterAdded :EntryThisSym
	{
		internal FilterAdded(int localFileName, byte[] subscriptionId, PendingEvent isThreadSafe) :base(localFileName, subscriptionId, isThreadSafe){}

		internal FlexCel.Core.TChartLabelPositionMode ExceptionText { get => (FlexCel.Core.TChartLabelPositionMode)EscapeFunction(0); set => ShowQuery(0, (int)value);
		}
		
		internal FlexCel.Core.TChartLabelPositionMode DocType { get => (FlexCel.Core.TChartLabelPositionMode)EscapeFunction(2); set => ShowQuery(2, (int)value);
		}

		/// <summary>
		/// The four 32-bit values at offsets 4, 8, 12 and 16 hold the position and size that
		/// PushNewItem and VerifyArgument use.
		/// </summary>
		internal int FirstRecord => ThenOutputIs(4);
		
		internal int Details => ThenOutputIs(8);
		
		internal int GuidProperty => ThenOutputIs(12);
		
		internal int IsInCallback => ThenOutputIs(16);

		public FlexCel.Core.TChartRelativeRectangle PushNewItem()
		{
			// The x and y values use Edge mode and the width and height use Factor mode. Each raw
			// value is divided by 4000, so 2000 becomes 0.5.
			return new(FlexCel.Core.TChartLayoutMode.Edge, FlexCel.Core.TChartLayoutMode.Edge, FlexCel.Core.TChartLayoutMode.Factor, FlexCel.Core.TChartLayoutMode.Factor,
						FirstRecord/4000.0, Details/4000.0, GuidProperty/4000.0, IsInCallback/4000.0);
		}

		public FlexCel.Core.TXlsChartLabelPosition VerifyArgument()
		{
			// Only the first two values are used here, taken as a point; the width and height are
			// ignored.
			return new(false, new FlexCel.Core.TPoint(FirstRecord, Details));
		}
	}

	internal class RgbFixture :EntryThisSym
	{
		internal RgbFixture(int iterators, byte[] requestOptions, PendingEvent sourceProjects) :base(iterators, requestOptions, sourceProjects){}

		internal int IsCacheValid { get => EscapeFunction(0); set => ShowQuery(0, value); }
	}

	internal class CloudTable :EntryThisSym
	{
		internal CloudTable(int mapReduce, byte[] exporter, PendingEvent mainRuleSet) :base(mapReduce, exporter, mainRuleSet){}
		
		internal int ToolItem 
		{
			get 
			{
				int ret = EscapeFunction(0);
				// 0xffff is reported as -1, so a stored 0xffff reads as -1 and 12 stays 12.
				if (ret == 0xffff) return -1;
				return ret;
			}
		}

		internal int Relevant { get => EscapeFunction(2); set => ShowQuery(2, value); }
		
		internal int SpecialVersion => EscapeFunction(4);
	}

	internal class TypeMapFactory :EntryThisSym
	{
		internal TypeMapFactory(int ofavicon, byte[] serviceTypes, PendingEvent isSkip) :base(ofavicon, serviceTypes, isSkip){}

		internal int LastDocument => (int) GetCreator(0);

		internal int QueueId  => (int) GetCreator(4);

		internal int SmtpPassword => EscapeFunction(8);

		internal int RouteUrl => EscapeFunction(10);

		internal int CursorPosition => EscapeFunction(12);

		internal int WideSpaceWidth => EscapeFunction(14);

		/// <summary>
		/// Tests bit 0x2 of byte 10, the same byte where RouteUrl's field begins.
		/// </summary>
		internal bool Nullreal => ((GroupName[10] & 0x2) != 0);
	}

	internal class InMemoryCache :EntryThisSym
	{
		internal InMemoryCache(int clusteredStream, byte[] myBytes, PendingEvent connectFailure) :base(clusteredStream, myBytes, connectFailure){}

		internal byte Information  => GroupName[0];

		internal byte Charset  => GroupName[1];

		internal byte LParToken  => GroupName[2];

		internal byte ElementNames  => GroupName[3];

		/// <summary>
		/// Read as a long from offset 4. The next value this class reads is at offset 28.
		/// </summary>
		internal long OperationType  => GetCreator(4);

		internal int OAuthVersion  => EscapeFunction(28);
	}

	internal class XmlProcessor :EntryThisSym
	{
		internal XmlProcessor(int languageVendor, byte[] previewLink, PendingEvent passwordFormat) :base(languageVendor, previewLink, passwordFormat){}

		internal int Updated => EscapeFunction(0);
	}


	internal class SelectorButton :EntryThisSym
	{
		internal SelectorButton(int secretLength, byte[] datetimeV2, PendingEvent rotationY) :base(secretLength, datetimeV2, rotationY){}

		internal VenuePage FindWord3(FileAsset asObjectId, ref int uploadDate, MyBinaryWriter cairoColor)
		{
			UnaryPixelOp exp = this;
			// Parsing starts at offset 8 in this record, after the eight bytes copied into
			// newData.
			int dataPos = 8;

			byte[] newData = new byte[8];
			// Only the first eight bytes seed the value; the rest is parsed from offset 8 onward.
			Array.Copy(GroupName, 0, newData, 0, 8);

			return LongDateTest(asObjectId, ref uploadDate, cairoColor, newData, ref exp, ref dataPos);
		}

		private static VenuePage LongDateTest(FileAsset unixEpoch, ref int usingStatement, MyBinaryWriter fullNameCache, byte[] isSprite, ref UnaryPixelOp parentId, ref int mergePolicy)
		{
			VenuePage rn = new(new FlexCel.Core.TypedValue(isSprite), null, null, null);
			// Keeps feeding data until the value reports that it is complete. A single call to
			// ConvertEvent may stop at the end of the current record.
			while (!rn.AutoScrollTest())
			{
				DebuggerTarget.ConvertEvent(rn, rn.GetMongoQuery(), ref parentId, ref mergePolicy, false, true, fullNameCache);

				if (!rn.AutoScrollTest())
				{
					// When this record runs out, the next record in the collection is used. The
					// index is passed by ref, so the caller learns which record was read last.
					usingStatement++;
					// Running past the last record, or meeting a record that is not a
					// UnaryPixelOp, throws ErrLoadingEscher rather than returning a partial value.
					if (usingStatement >= unixEpoch.AbsolutePath) XlsMessages.ThrowException(XlsErr.ErrLoadingEscher);

					parentId = unixEpoch[usingStatement] as UnaryPixelOp;

					if (parentId == null) XlsMessages.ThrowException(XlsErr.ErrLoadingEscher);
					// The next record is read from its start.
					mergePolicy = 0;
				}
			}

			rn.TestGuid(null);
			return rn;
		}
	}

	internal class ActionSource :EntryThisSym
	{
		internal ActionSource(int bindingCreator, byte[] streamsToSend, PendingEvent aFloat) :base(bindingCreator, streamsToSend, aFloat){}
	
		/// <summary>
		/// These three flags compare the same value at offset 0 against 0, 1 and 2. At most one can
		/// be true, and all are false for any other value.
		/// </summary>
		internal bool ReleaseDate => (EscapeFunction(0) == 0);

		internal bool RegexType => (EscapeFunction(0) == 1);

		internal bool CommitID => (EscapeFunction(0) == 2);
	}


	internal class BasePaintBrush :EntryThisSym
	{
		internal BasePaintBrush(int recordId, byte[] data, PendingEvent frame) :base(recordId, data, frame){}
	}

	internal class UacHelper :BasePaintBrush
	{
		internal UacHelper(int overloadedData, byte[] overloadedMoreData, PendingEvent systemFlags) :base(overloadedData, overloadedMoreData, systemFlags){}

		/// <summary>
		/// Three read/write values at offsets 0, 2 and 4. SetRemove and StringConstant, the other
		/// BasePaintBrush subclasses, add nothing to the base.
		/// </summary>
		internal int IncludeNdc { get => EscapeFunction(0); set => ShowQuery(0, value); }

		internal int SenderFactory { get => EscapeFunction(2); set => ShowQuery(2, value); }

		internal int SingleEntry { get => EscapeFunction(4); set => ShowQuery(4, value); }

	}

	internal class SetRemove :BasePaintBrush
	{
		internal SetRemove(int itemId, byte[] itemType, PendingEvent weather) :base(itemId, itemType, weather){}
	}

	internal class StringConstant :BasePaintBrush
	{
		internal StringConstant(int recordId, byte[] value, PendingEvent valueWrapper) :base(recordId, value, valueWrapper){}
	}

	#pragma warning restore 1591
}
