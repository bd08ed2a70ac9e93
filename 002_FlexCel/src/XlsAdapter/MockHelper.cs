/*
 * Holds a fixed-size header buffer and a parsed tree, Fullname, for records that may span
 * continuation records. PutBlock reads the tree once, following continuations. IndentLine writes
 * the tree back and IListIndexOf measures it, and both return early when there is no tree.
 * SetScriptState builds a default tree and fills missing children. ConvertImport discards the
 * tree, and GetUnitNormal does so only when CoreCharList1 on PasswordHash returns true.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class MockHelper
	{
		private ServiceRemoved Fullname;
		private NewDelegate OldLineCount;
		private readonly TXlsRecordId TheChain;
		private readonly byte[] TestModelXml;

		internal MockHelper(TXlsRecordId SourceFiles, int TestProperty1)
		{
			OldLineCount = new NewDelegate();
			TheChain = SourceFiles;
			// The header size is fixed per instance. Three bytes are preset only when it exceeds
			// 12, and IsNonVariant is false when it is 0.
			TestModelXml = new byte[TestProperty1];
			if (TestModelXml.Length > 12)
			{
				TestModelXml[0] = 0x66;
				TestModelXml[1] = 0x8;
				TestModelXml[12] = 2;
			}
		}

		internal NewDelegate ListTypeIds
		{
			get { return OldLineCount; }
		}

		internal void ConvertImport()
		{
			// A new NewDelegate replaces the old one, so references taken earlier through
			// ListTypeIds keep the old state.
			Fullname = null;
			OldLineCount = new NewDelegate();
		}

		internal void GetUnitNormal()
		{
			if (Fullname != null && OldLineCount.PasswordHash != null && OldLineCount.PasswordHash.CoreCharList1())
			{
				ConvertImport();
			}
		}

		internal bool IsNonVariant
		{
			get
			{
				return TestModelXml.Length != 0;
			}	
		}

		internal void PutBlock(ExcelFile ServicePoint, CV_Line_Flags IsFinal, XmlFormatter SpaRoom15, bool CacheFilename)
		{
			FileMetadata ConfigSectPath = new FileMetadata(0, null, null, null, null, null, null, null, null, null);

			// Reading into an instance that already holds a tree is rejected as invalid data.
			if (Fullname != null)
			{
				XlsMessages.ThrowException(XlsErr.ErrExcelInvalid);
			}

			int ConfigLoaders = 0;

			ToplevelBlock FileFormat = SpaRoom15;

			ToplevelBlock ReplacedSize = SpaRoom15;
			
			byte[] Port3 = new byte[TestModelXml.Length];
			// A header-sized scratch buffer and then the OAuthToken bytes are filled in turn by
			// IllegalAsync, which advances the block and the position by ref.
			TYPE_ENUM.IllegalAsync(ref FileFormat, ref ConfigLoaders, Port3);
			OAuthToken MissingStore = new OAuthToken();
			TYPE_ENUM.IllegalAsync(ref FileFormat, ref ConfigLoaders, MissingStore.Jobtype);

			Fullname = new ServiceRemoved(MissingStore, OldLineCount, ConfigSectPath, null);

			while (!Fullname.TestMax())
			{
				// When the current block is used up and has no IsInString, the next record from
				// IsFinal must have Window 0x866 if TheChain is NFileSizeHigh, or 0xEB otherwise;
				// any other id throws. Reading then resumes in the new record at an offset equal
				// to the header size.
				if (FileFormat.IsInString == null && ConfigLoaders == FileFormat.Lastname)
				{
					ReplacedSize = IsFinal.ToQueryString();
					if (TheChain == TXlsRecordId.NFileSizeHigh)
					{
						if (ReplacedSize.Window != 0x866)
						{
							ReplacedSize = null;
						}
					}
					else if (ReplacedSize.Window != 0xEB) 
					{
						ReplacedSize = null;
					}

					// ReplacedSize is tested here, so a failed continuation is
					// caught before it is read.
					if (ReplacedSize == null)
					{
						XlsMessages.ThrowException(XlsErr.ErrExcelInvalid);
					}

					FileFormat = ReplacedSize;
					ConfigLoaders = TestModelXml.Length;
				}

				MockLambda.ErrorFormat(ServicePoint, Fullname, ref FileFormat, ref ConfigLoaders, IsNonVariant, CacheFilename, IsFinal, OldLineCount, ConfigSectPath);
			}
		}

		internal PartialInput OAuthChannel
		{
            get { return ListTypeIds != null ? ListTypeIds.DerivedClass : null; }
		}

		internal void IndentLine(RenderStatus RunningVersion, BsonInfo Counter8)
		{
            if (Fullname == null)
            {
                return;
            }

            OffOnConverter TheReader = new OffOnConverter(RunningVersion.UsingToken, TestModelXml);

			int RecordPos = 0;
			int DsInLen = TestModelXml.Length;


			var FlxRecord4 = (int) TheChain;

			int ConvertData = TheChain == TXlsRecordId.NFileSizeHigh ? 0x866 : 0x3C;


			// Position, remaining length and record id go by ref so RemoveLine can carry them
			// across split records. ConvertData is 0x866 for NFileSizeHigh and 0x3C otherwise.
			Fullname.RemoveLine(Counter8.PersonName.LogOnMode, ref RecordPos, ref DsInLen, ref FlxRecord4, 
				TheReader, ConvertData, TestModelXml.Length);

			// The position reached by RemoveLine is given to the reader before ConvertNodes writes
			// the tree.
			TheReader.TryGetMethod(0, RecordPos);

			Fullname.ConvertNodes(RunningVersion, Counter8, TheReader);
		}

		internal long IListIndexOf(ExcelFile AFloat)
		{
            if (Fullname == null)
            {
                return 0;
            }

		    int RecordPos = 0;
			int DsInLen = TestModelXml.Length;
			var FlxRecord4 = (int)TheChain;
			// Runs RemoveLine with no reader just to obtain the length, which comes back through
			// DsInLen.
			Fullname.RemoveLine(AFloat, ref RecordPos, ref DsInLen, ref FlxRecord4, null, 0x3C, TestModelXml.Length);

			return DsInLen;
		}

		internal void ParseThousands()
		{
			//Nothing needed.
		}

		internal void SetScriptState()
		{
            FileMetadata ConfigSectPath = new FileMetadata(0, null, null, null, null, null, null, null, null, null);

            // A missing tree is built first so the children below have a parent.
            if (Fullname == null)
            {
                OAuthToken PrevState = new OAuthToken { FullText = 0xF, ReleaseDate = 0xF000, OffsetLayer = 0 };
                Fullname = new ServiceRemoved(PrevState, OldLineCount, ConfigSectPath, null) 
                { DefaultAccept = checked((int)PrevState.OffsetLayer) };
            }

            // Each child is added only when none of its type exists, into fixed slots 0, 1 and 2,
            // so repeated calls leave existing children in place. UpdatesSample is added through
            // TrySetMember rather than a numbered slot.
            if (Fullname.PerformEnd<StopHost>() == null)
            {
                StopHost RaiseErrors = new StopHost(OldLineCount, ConfigSectPath, Fullname);
                Fullname.DumbName.ShowWebPage(0, RaiseErrors);
            }

		    if (OAuthChannel == null)
		    {
                OAuthToken KeepOrder = new OAuthToken { FullText = 0x2F, ReleaseDate = 0xF001, OffsetLayer = 0 };
                PartialInput OrgSize = new PartialInput(KeepOrder, OldLineCount, ConfigSectPath, Fullname) { DefaultAccept = checked((int)KeepOrder.OffsetLayer) };
                Fullname.DumbName.ShowWebPage(1, OrgSize);
            }

            if (Fullname.PerformEnd<MockSocket>() == null)
            {
                MockSocket DisplayName = MockSocket.TestFromUrl(OldLineCount, ConfigSectPath, Fullname);
                Fullname.DumbName.ShowWebPage(2, DisplayName);
            }

            if (Fullname.PerformEnd<UpdatesSample>() == null)
            {
                UpdatesSample Pragmas = new UpdatesSample(OldLineCount, ConfigSectPath, Fullname);
                Fullname.DumbName.TrySetMember(Pragmas); 
            }
		}

		internal void IfDelete()
		{
            PartialInput ActiveHelper = OAuthChannel;
            if (ActiveHelper != null)
            {
                ActiveHelper.SetFixture();
            }
		}
	}
}
