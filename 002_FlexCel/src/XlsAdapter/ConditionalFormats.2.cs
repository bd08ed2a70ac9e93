/*
 * Keeps lists of items for spreadsheet records and writes them. Shortie<T> holds a sortable list
 * of fixed-size Tracer entries with a maximum count NonPublic. It writes them as one record: id
 * ExecutionDelay, an entry count, then the raw entries, and it computes that record's size. A flag
 * marks when the list is sorted, so lookups can sort lazily. MyRequestModel and NamingRule forward
 * cell-range, rename and clone operations to each non-null item of their lists. NamingRule also
 * keeps filtered XML attributes and writes them together with its child items.
 */
using System;
using FlexCel.Core;
using System.Collections.Generic;

namespace FlexCel.XlsAdapter
{
	#region Shortie
	internal abstract class Shortie<T> : NameSnippet where T: Tracer
	{
		protected int NonPublic;
		protected int ExecutionDelay;
		protected bool EnumKeyword;
		protected T XmlFileName;

		protected List<T> TargetResult;

		internal Shortie(int IsElevated)
		{
			NonPublic = IsElevated;
			EnumKeyword = false;
			TargetResult = new List<T>();
		}

		/// <summary>
		/// Any assignment may break the sort order, so the sorted flag is cleared and the next
		/// lookup sorts again.
		/// </summary>
		protected void TestAsInt32(T MetaObject, int Firstname)
		{
			TargetResult[Firstname] = MetaObject;
			EnumKeyword = false;
		}

		internal T this[int OpeningBracket]
		{
			get {return TargetResult[OpeningBracket];}
			set {TestAsInt32(value, OpeningBracket);}
		}

		public Tracer UpdateValue(int LocalFileName)
		{
			return (Tracer)TargetResult[LocalFileName];
		}


		public int EnsureIndex()
		{
			return TargetResult.Count; 
		}

		public int StoreCalendar() //This function should normally return the same value as count, but maxcalcRecords<=255
		{
			// Caps the count that gets written at NonPublic; for example, 300 entries with a limit
			// of 255 give 255.
			if (TargetResult.Count >= NonPublic) return NonPublic;
			return TargetResult.Count;
		}

		public bool PostProcess()
		{
			return TargetResult.Count > NonPublic;
		}

		public abstract void MakeGeneric(int Jobgroup, int FirstInWins, int Website, bool InterestedIn);

		internal void SetRole()
		{
			TargetResult.Clear();
		}

		internal void BuildList()
		{
			TargetResult.Sort();

			EnumKeyword = true;
		}

		/// <summary>
		/// Sorts first if needed, then uses XmlFileName as the search key, so XmlFileName must
		/// already be set. Returns whether the key exists, and sets IndentXml to its index or its
		/// insertion point. A BinarySearch result of -3 gives index 2 and false.
		/// </summary>
		internal bool BuildResults(int BaseAdress, ref int IndentXml)
		{
			if (!EnumKeyword) BuildList();
			XmlFileName.IsEmptyTag = BaseAdress;
			IndentXml = TargetResult.BinarySearch(0, TargetResult.Count, XmlFileName, null);
			bool Result = IndentXml >= 0;
			if (IndentXml < 0) IndentXml = ~IndentXml;
			return Result;
		}

		/// <summary>
		/// Writes nothing for a zero count. The record size 2 + n*ResponseStatus covers the count
		/// word plus n entries starting at index DoubleN.
		/// </summary>
		private void TestInsert(Consts FollowUpDays, RunStrategy OpCounters, int DoubleN, int LanguageParser)
		{
			if (LanguageParser > 0) //Writting a null array is an error in biff8
			{
				BuildList();
				Int32 NaxRec = LanguageParser;
				FollowUpDays.GetOperator((UInt16)ExecutionDelay, (UInt16)(2 + LanguageParser * Tracer.ResponseStatus)); 

				FollowUpDays.IListAdd((UInt16)NaxRec);

				for (int TRef = DoubleN; TRef < DoubleN + LanguageParser; TRef++)
				{
					FollowUpDays.MinimumMaximum(TargetResult[TRef].CheckSwitch(), Tracer.ResponseStatus);
				}
			}
		}

		/// <summary>
		/// The base version only sorts and sets the start to -1. It leaves the end unchanged, so
		/// with the callers' initial 0 nothing gets written; overrides supply the real range.
		/// </summary>
		protected virtual void MakeBlack(TXlsCellRange SourceContext, ref int IsPointer, ref int SlidingTimeout)
		{
			BuildList();
			IsPointer = -1;
		}

		/// <summary>
		/// 6 is the 4-byte record header plus the 2-byte count that TestInsert writes. A count of 0
		/// gives 0, because TestInsert writes no record at all.
		/// </summary>
		internal static long RegisterPing(int Artist)
		{
			if (Artist == 0) return 0;
			return 6 + Artist * Tracer.ResponseStatus;
		}

		internal void IListCount(Consts Version1, RunStrategy ModulesFolder, TXlsCellRange IsEndElement)
		{
			if (IsEndElement == null)
				CreateCheckBox(Version1, ModulesFolder);
			else
				GetArgArray(Version1, ModulesFolder, IsEndElement);
		}

		/// <summary>
		/// Too many entries are reported as an error only when ResizeWithGrip is set, and traced
		/// when tracing is on. The write itself is always capped through StoreCalendar.
		/// </summary>
		internal void CreateCheckBox(Consts BindByName, RunStrategy TagCacheData)
		
		
		{
			if (EnsureIndex() > NonPublic)
			{
				if (TagCacheData.ResizeWithGrip) GenericWriter.AddRepository(XlsErr.ErrTooManyPageBreaks);
				if (FlexCelTrace.Enabled) FlexCelTrace.ReadInt8(new TXlsTooManyPageBreaksError(GenericWriter.CloseEnum(XlsErr.ErrTooManyPageBreaks), BindByName.CorObjectValue));
			}
			TestInsert(BindByName, TagCacheData,  0, StoreCalendar());
		}

		internal void GetArgArray(Consts PaddingBottom, RunStrategy Mapped1, TXlsCellRange TypeFormat)
		{
			int MinRec = 0;
			int MaxRec = 0;
			MakeBlack(TypeFormat, ref MinRec, ref MaxRec);
			// When ResizeWithGrip is set the overflow becomes an error. Otherwise the end is
			// clamped to NonPublic and writing goes on.
			if (MaxRec > NonPublic)
			{
				if (Mapped1.ResizeWithGrip) GenericWriter.AddRepository(XlsErr.ErrTooManyPageBreaks);
				else MaxRec = NonPublic;
				if (FlexCelTrace.Enabled) FlexCelTrace.ReadInt8(new TXlsTooManyPageBreaksError(GenericWriter.CloseEnum(XlsErr.ErrTooManyPageBreaks), PaddingBottom.CorObjectValue));
			}

			TestInsert(PaddingBottom, Mapped1, MinRec, MaxRec);
		}


		/// <summary>
		/// A null range means the whole list, sized as CreateCheckBox writes it. Otherwise the size
		/// follows the range chosen by MakeBlack, with the same cap.
		/// </summary>
		internal long Simplify(TXlsCellRange ActualSize)
		{
			if (ActualSize == null) return TryGetFilePath();
			return UseTestHost(ActualSize);
		}

		internal long TryGetFilePath() //biff
		{
			return Shortie<T>.RegisterPing(StoreCalendar());
		}

		internal long UseTestHost(TXlsCellRange TestStreamName)
		{
			int MinRec = 0;
			int MaxRec = 0;

			MakeBlack(TestStreamName, ref MinRec, ref MaxRec);

			if (MaxRec > NonPublic) MaxRec = NonPublic;

			return Shortie<T>.RegisterPing(MaxRec);
		}
	#endregion
	}


	#region MyRequestModel
	internal class MyRequestModel<K, T> where T: NamingRule<K> where K: DynamicDrop
	{
		private List<T> SyncLock;

		internal MyRequestModel()
		{
			SyncLock = new List<T>();
		}

		internal List<T> DefaultTag
		{
			get {return SyncLock;}
		}

		internal void GetMachineHash(TXlsCellRange ArrowVisible, int OptionIndex, int IsPublic, SetContentType PathExample)
		{
			for (int i = 0; i < DefaultTag.Count; i++)
			{
				T t = DefaultTag[i];
				if (t != null) t.JobResumed(ArrowVisible, OptionIndex, IsPublic, PathExample);
			}

		}

		internal void CreateOne(TXlsCellRange Counter8, int CounterName, int ReceivedEvents, SetContentType IsTypeBuilder)
		{
			for (int i = 0; i < DefaultTag.Count; i++)
			{
				T t = DefaultTag[i];
				if (t != null) t.GetBlogDate(Counter8, CounterName, ReceivedEvents, IsTypeBuilder);
			}
		}

		internal void RegisterCache(string ByStreams, string LogOutput)
		{
			for (int i = 0; i < DefaultTag.Count; i++)
			{
				T t = DefaultTag[i];
				if (t != null) t.GoForward(ByStreams, LogOutput);
			}
		}


		/// <summary>
		/// Appends clones of this list's items to HandlerDef. Null items stay as null slots, so
		/// positions in both lists line up.
		/// </summary>
		internal virtual void ToInt32(MyRequestModel<K, T> HandlerDef, SetContentType Claims)
		{
			for (int i = 0; i < SyncLock.Count; i++)
			{
				HandlerDef.SyncLock.Add(SyncLock[i] == null ? default(T) : (T) SyncLock[i].DecompileEvent(Claims));
			}
		}

		internal void BindToHeaders(int DoubleProperty, int UseDBLocks, ManyTypRef ErrorImagePath)
		{
			for (int i = 0; i < DefaultTag.Count; i++)
			{
				T t = DefaultTag[i];
				if (t != null) t.GoToNextTab(DoubleProperty, UseDBLocks, ErrorImagePath);
			}
		}
	}
	#endregion

	#region NamingRule
	internal abstract class NamingRule<T> where T: DynamicDrop
	{
		private MockSmtpClient[] ForceOneLine;
		protected List<T> DebugMode;

		internal abstract long EncryptedKey {get;}
		internal abstract NamingRule<T> EndInit();

		protected NamingRule()
		{
			DebugMode = new List<T>();
		}
	#endregion

		/// <summary>
		/// Keeps every attribute from LockHandler except id, invalid, refreshOnLoad and
		/// upgradeOnRefresh. When Phones is true, an invalid="true" attribute is placed first.
		/// SetIsRequired writes only what is kept here, so it writes nothing until this has run.
		/// </summary>
		protected void EnumFieldsTest(SystemInit LockHandler, bool Phones)
		{
			List<MockSmtpClient> QueryEmptyLogs = new List<MockSmtpClient>();

			if (Phones)
				QueryEmptyLogs.Add(new MockSmtpClient("", "invalid", "true",""));


			foreach (MockSmtpClient MockObjMetadata in LockHandler.SetExpandedSql())
			{
				if (MockObjMetadata.Backward != "id" && MockObjMetadata.Backward != "invalid" && MockObjMetadata.Backward != "refreshOnLoad" && MockObjMetadata.Backward != "upgradeOnRefresh")
				{
					QueryEmptyLogs.Add(MockObjMetadata);
				}
			}

			ForceOneLine = QueryEmptyLogs.ToArray();
		}

		#region IXmlItem Members

		internal void SetIsRequired(MockObj IsGeneral, string Symbols, bool TheCookie)
		{
			if (ForceOneLine == null) return;

			//Table name is taken care later.
			IsGeneral.ReadSByte(Symbols, true);

			foreach (MockSmtpClient TestGait in ForceOneLine)
			{
				// Attributes in the XML namespace-declaration namespace are skipped. cacheId is
				// always written from EncryptedKey instead of the stored text.
				if (TestGait.Gen1ItemsCount != "http://www.w3.org/2000/xmlns/")
				{
					if (TestGait.Backward == "cacheId")
					{
						IsGeneral.InflateMembers("cacheId", EncryptedKey);
					}
					else
					{
						IsGeneral.EnterCallback(TestGait.Counts, TestGait.Gen1ItemsCount, TestGait.Backward, TestGait.TypeHash);
					}
				}
			}

			// These two attributes were filtered out when reading, and are added back as true only
			// on request.
			if (TheCookie)
			{
				IsGeneral.GetTokenName("refreshOnLoad", true);
				IsGeneral.GetTokenName("upgradeOnRefresh", true);
			}
			
			// Child items are written after all attributes, and HasKeys is called last.
			foreach (T t in DebugMode)
			{
				t.ReadOperator(IsGeneral);
			}

			IsGeneral.HasKeys();
		}

		#endregion



		#region IXlsRecord

		internal void JobResumed(TXlsCellRange NextCommandId, int Underscores, int DataTokens, SetContentType NamespaceToken)
		{
			for (int i = 0; i < DebugMode.Count; i++)
			{
				T t = DebugMode[i];
				if (t != null) t.OnResponse(NextCommandId, Underscores, DataTokens, NamespaceToken);
			}
		}

		internal void GetBlogDate(TXlsCellRange ServerVariable, int IndexFilePath, int FormKey, SetContentType MergeLayerDown)
		{
			for (int i = 0; i < DebugMode.Count; i++)
			{
				T t = DebugMode[i];
				if (t != null) t.TestIPv4(ServerVariable, IndexFilePath, FormKey, MergeLayerDown);
			}
		}


		internal void GoForward(string IsSuccess, string IsLarge)
		{
			for (int i = 0; i < DebugMode.Count; i++)
			{
				T t = DebugMode[i];
				if (t != null) t.CreateDb(IsSuccess, IsLarge);
			}
		}

		internal void GoToNextTab(int TypeHandle, int AllSchedulers, ManyTypRef Dispatched)
		{
			for (int i = 0; i < DebugMode.Count; i++)
			{
				T t = DebugMode[i];
				if (t != null) t.CreateJson(TypeHandle, AllSchedulers, Dispatched);
			}
		}


		#endregion




		/// <summary>
		/// Clones through EndInit, then clones each child with ValidateString. Unlike
		/// MyRequestModel.ToInt32, null children are dropped here instead of kept.
		/// </summary>
		internal virtual NamingRule<T> DecompileEvent(SetContentType EndTag)
		//this is a clone
		{
			NamingRule<T> Result = EndInit();
			for (int i = 0; i < DebugMode.Count; i++)
			{
				T t = DebugMode[i];
				if (t != null) Result.DebugMode.Add((T) FakeModel.ValidateString(t, EndTag));
			}
		
			// The attribute array is new, but it holds the same entries as the source array.
			if (ForceOneLine != null)
			{
				Result.ForceOneLine = new MockSmtpClient[ForceOneLine.Length];
				for (int i = 0; i < ForceOneLine.Length; i++)
					Result.ForceOneLine[i] = ForceOneLine[i];
			}

			return Result;
		}
	}
}
