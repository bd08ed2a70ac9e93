/*
 * Three record types built on ParentSource. OverridesFor keeps a byte buffer of MHWND bytes: it
 * reads the buffer from the stream in pieces, copies it when cloned, adds its length to the size,
 * and compares it byte by byte. WindowSettings is a container whose children sit in a
 * SybevoEncoder. It passes most calls to every child after its own base work, and it uses the last
 * child for table operations. MyEndpoint adds an optional PTable to OverridesFor. It registers
 * itself with ActionQueue when it is built, cloned or ended, and it forwards the same calls to the
 * table when one is present.
 */
using System;
using FlexCel.Core;
using System.Security.Permissions;

#pragma warning disable 1591

namespace FlexCel.XlsAdapter
{
	#region OverridesFor
	internal class OverridesFor: ParentSource
	{
		#region Variables

        /// <summary>
        /// Sized to MHWND in the constructor. Every method that uses it checks it for null first.
        /// </summary>
        protected byte[] AllowedSchemes;

		#endregion

		#region Constructors

		internal OverridesFor(FlexCel.Core.TypedValue Argument, MvxStorePage BestFriend, SimpleAssign SourceCodeLine, WindowSettings ItemId):
            base(Argument, BestFriend, SourceCodeLine, ItemId)
		{
            // The array is created after the base constructor has run, so MHWND already holds the
            // value the base set. A zero gives an empty array, not null.
            AllowedSchemes = new byte[MHWND];
		}

		#endregion

		#region Protected Methods

        protected override ParentSource TestUnsetArray(int IsPrimitive, int MyProperty, SimpleAssign EffectiveName, MvxStorePage FixedLength, OperatorCast SecondOne)
		{
            // The cast requires the base to return an OverridesFor. The buffer is copied so that
            // the clone and the original do not share the same bytes.
            OverridesFor FirstPerson = (OverridesFor)base.TestUnsetArray(IsPrimitive, MyProperty, EffectiveName, FixedLength, SecondOne);
            if (AllowedSchemes != null) FirstPerson.AllowedSchemes = (byte[])AllowedSchemes.Clone();
            return FirstPerson;
		}
		#endregion

		#region Internal Methods

        /// <summary>
        /// Returns the stored array itself, so writing to the result changes this record.
        /// </summary>
        internal override byte[] GetMongoQuery()
		{
            return AllowedSchemes;
		}

        internal override void FindTypeMap(byte[] MissingElement)
		{
		}

		internal override void TestGUID(PragmaCmd AreaUrl, OutlineData AddressLine, PersonError BottomFrames)
		{
			base.TestGUID (AreaUrl, AddressLine, BottomFrames);

			// The bytes are read in pieces. The gap between UnboundType() and NormalizedUri is
			// measured before PreProcessName runs, and each piece lands at offset MHWND - ToRead.
			// With MHWND 10 and a gap of 4, the first piece fills 0..3 and ToRead becomes 6. If
			// the next gap is 8, the loop ends and the final read fills 4..9.
			if (MHWND > 0)
			{
				int ToRead = MHWND;
				while (ToRead > BottomFrames.UnboundType() - AreaUrl.NormalizedUri) 
				{
					int rd = (int)(BottomFrames.UnboundType() - AreaUrl.NormalizedUri);
					PreProcessName(AreaUrl, AddressLine, BottomFrames);
                    AreaUrl.GetBufferSize(AllowedSchemes, MHWND - ToRead, rd);
					ToRead -= rd;
				}
				PreProcessName(AreaUrl, AddressLine, BottomFrames);
                AreaUrl.GetBufferSize(AllowedSchemes, MHWND - ToRead, ToRead);
			}
		}

		/// <summary>
		/// Adds the buffer length to the base size.
		/// </summary>
		internal override long RemoveTask()
		{
            return base.RemoveTask() + MHWND;
		}
		internal override void UrlRegex(FlexCel.Core.ExcelFile SampleSize, ref int OrderReference, ref int BufferSize, ref int UpdateMD5, PersonError ImplicitAuth, int LastDocument, int BlobContext)
		{
			base.UrlRegex(SampleSize, ref OrderReference, ref BufferSize, ref UpdateMD5, ImplicitAuth, LastDocument, BlobContext);
			// Runs after the base pass has updated the ref counters, and uses the total size from
			// RemoveTask minus 8.
			HashAttribute(ref OrderReference, (int)(RemoveTask() - 8), ref BufferSize, ImplicitAuth, LastDocument, BlobContext);
		}

        /// <summary>
        /// The base order decides first. The bytes are compared only on a tie, and only when this
        /// buffer is non-null. The first differing byte sets the sign: {1,5} against {1,7} gives a
        /// negative result at index 1. EmailLink must be an OverridesFor with at least MHWND bytes.
        /// </summary>
        internal override int GetDictionary(ParentSource EmailLink)
		{
			int result = base.GetDictionary (EmailLink);
			if (result == 0 && AllowedSchemes != null) 
			{
                for (int i = 0; i < MHWND; i++)
				{
                    result = AllowedSchemes[i].CompareTo(((OverridesFor)EmailLink).AllowedSchemes[i]);
					if (result != 0) return result;
				}
			}
			return result;
		}


        /// <summary>
        /// Sets every byte to zero but keeps the array and its length. Does nothing when there is
        /// no buffer.
        /// </summary>
        internal void IfUrlContains()
        {
            if (AllowedSchemes == null) return;
            Array.Clear(AllowedSchemes, 0, AllowedSchemes.Length);
        }

		#endregion

	}
	#endregion

	#region WindowSettings

	/// <summary>
	/// A container record whose size, reading, clone and update calls also cover every child held
	/// in FaultBlock.
	/// </summary>
	internal class WindowSettings: ParentSource
	{
		#region Variables
		/// <summary>
		/// Replaced with a fresh instance in the constructor and again on each clone, so no two
		/// records share one child collection.
		/// </summary>
		internal SybevoEncoder FaultBlock;

		#endregion
		#region Constructors

		internal WindowSettings(FlexCel.Core.TypedValue DateType, MvxStorePage IndentLengths, SimpleAssign IsReusable, WindowSettings CaretBrush):
			base (DateType, IndentLengths, IsReusable, CaretBrush)
		{
            BlockAndBail();
		}

        private void BlockAndBail()
        {
            FaultBlock = new SybevoEncoder();
        }

		#endregion

		#region Public Methods
		internal override void EndDocument()
		{
			base.EndDocument ();
			FaultBlock.AtomHat5();
		}

		#endregion
		#region Protected Methods

		protected override ParentSource TestUnsetArray(int MinRange, int ZipFileName, SimpleAssign SupportsMeta, MvxStorePage PageRanges, OperatorCast StatusUrl)
		{
			WindowSettings clone = (WindowSettings)base.TestUnsetArray(MinRange, ZipFileName, SupportsMeta, PageRanges, StatusUrl);
            // The clone first gets an empty encoder of its own. SeqReturnsASeq then receives this
            // record's FaultBlock as its source and fills the clone's collection.
            clone.BlockAndBail();
			clone.FaultBlock.SeqReturnsASeq( MinRange,  ZipFileName,  FaultBlock,  SupportsMeta, PageRanges, StatusUrl);
			return clone;
		}
		#endregion
		#region Internal Methods
		internal SybevoEncoder ScfEnergy
		{
			get { return FaultBlock; }
		}

		internal override void TestGUID(PragmaCmd LeftMost, OutlineData PreProperty, PersonError SQLite)
		{
			base.TestGUID (LeftMost, PreProperty, SQLite);
			// The order matters: the children are read from the stream right after this record's
			// own data.
			FaultBlock.ExtractHeaders(LeftMost, PreProperty, SQLite);
		}

		internal override long RemoveTask()
		{
			// The size includes the children's size.
			return base.RemoveTask() + FaultBlock.RouteInputFor();
		}

		internal override bool ConvertArray(ref JArray ReaderStrategy)
		{
			// With no children it returns false before OpenTime is touched, because OpenTime would
			// throw.
			if (FaultBlock.Statements == 0) return false;

			return OpenTime.ConvertArray(ref ReaderStrategy);
		}

		internal override void Split2(PTable Milliseconds, bool MisfireTime)
		{
			// Goes to the last child. With no children, OpenTime throws.
			OpenTime.Split2(Milliseconds, MisfireTime);
		}

		internal override bool TestDecimal()
		{
			// True as soon as any child reports true. With no children the result is false.
			for (int i = 0; i < FaultBlock.Statements; i++)
				if (FaultBlock[i].TestDecimal()) return true;

			return false;
		}

		internal override void FindTypeMap(byte[] IsUnsafe)
		{
		}

		internal ParentSource OpenTime
		{
			get
			{
				// With no children it throws ErrLoadingEscher. Otherwise it returns the last
				// child: with 3 children, index 2.
				if (FaultBlock.Statements == 0) 
					XlsMessages.ThrowException(XlsErr.ErrLoadingEscher);

				return FaultBlock[FaultBlock.Statements - 1];
			}
		}

		internal override void UrlRegex(FlexCel.Core.ExcelFile IsElevated, ref int HasWarnings, ref int ErrorReporting, ref int PauseRequested, PersonError DependencyType, int Creates, int FirstInWins)
		{
			// Each child receives the same ref counters after the base pass, so the children's
			// changes add to the record's own.
			base.UrlRegex(IsElevated, ref HasWarnings, ref ErrorReporting, ref PauseRequested, DependencyType, Creates, FirstInWins);

			for (int i = 0; i < FaultBlock.Statements; i++) 
				FaultBlock[i].UrlRegex(IsElevated, ref HasWarnings, ref ErrorReporting, ref PauseRequested, DependencyType, Creates, FirstInWins);
		}

		internal override void InitLineNode(FlexCel.Core.TXlsCellRange BookMeeting, int ToStringHelper, int TiltFactor, OperatorCast FirstChild, bool Int32Value)
		{
			base.InitLineNode (BookMeeting, ToStringHelper, TiltFactor, FirstChild, Int32Value);
			for (int i = 0; i < FaultBlock.Statements; i++) 
				FaultBlock[i].InitLineNode(BookMeeting, ToStringHelper, TiltFactor, FirstChild, Int32Value);
		}

		internal override void Command4(FlexCel.Core.TXlsCellRange AddDupTask, int EventTypes, int Address2, OperatorCast Rulers)
		{
			base.Command4 (AddDupTask, EventTypes, Address2, Rulers);

			for (int i = 0; i < FaultBlock.Statements; i++) 
				FaultBlock[i].Command4(AddDupTask, EventTypes, Address2, Rulers);
		}

		internal override void ReceiveMessage(string PrimaryMail, string HttpBadGateway)
		{
			base.ReceiveMessage (PrimaryMail, HttpBadGateway);

			for (int i = 0; i < FaultBlock.Statements; i++)
				FaultBlock[i].ReceiveMessage(PrimaryMail, HttpBadGateway);
		}

		/// <summary>
		/// Returns the first child, in index order, that can be cast to T. The base is not
		/// consulted, and the result is null when no child matches.
		/// </summary>
		internal override T AddToUri<T>()
		{
			for (int i = 0; i < FaultBlock.Statements; i++)
			{
				T ph = FaultBlock[i] as T;
				if (ph != null) return ph;
			}

			return null;
		}

		internal override bool StopEditing()
		{
			return true;
		}

		#endregion
	}

	#endregion

	#region MyEndpoint

	internal class MyEndpoint: OverridesFor
	{
		#region Variables

        /// <summary>
        /// Null until Split2 stores a table, and Split2 may also store null. Every method that uses
        /// it checks for null.
        /// </summary>
        internal PTable FindAlongRoute;
		#endregion

		#region Constructors

		internal MyEndpoint(FlexCel.Core.TypedValue SwitchSections, MvxStorePage MinCount, SimpleAssign ReadLocalTime, WindowSettings ResizeWithGrip):
			base(SwitchSections, MinCount, ReadLocalTime, ResizeWithGrip)
		{
            RemapToken();
		}

		/// <summary>
		/// Registers this record with ActionQueue.StringField when that is set. This runs in both
		/// constructors and on every clone.
		/// </summary>
		private void RemapToken()
		{
			if (ActionQueue.StringField != null) ActionQueue.StringField.KeptRecords(this);
		}

		internal MyEndpoint(MvxStorePage RouteUrl, SimpleAssign RotateCCW, WindowSettings Symmetry):
			base(new FlexCel.Core.TypedValue(0, 0xF011, 0L), RouteUrl, RotateCCW, Symmetry)
		{
            // This constructor builds its own TypedValue and clears CheckLinked before
            // registering.
            CheckLinked = 0;
            RemapToken();
		}

		#endregion

		#region Public Methods

		internal override void EndDocument()
		{
			base.EndDocument ();
			// After the base work, both ActionQueue listeners are notified when present.
			if (ActionQueue.StringField != null) ActionQueue.StringField.SameContents(this);
			if (ActionQueue.NextOther != null) ActionQueue.NextOther.SetScrollData(this);
		}

		#endregion

		#region Protected Methods

		protected override ParentSource TestUnsetArray(int OptionOne, int UriElements, SimpleAssign CountryRegion, MvxStorePage SourceValue, OperatorCast CanSeek)
		{
			MyEndpoint clone = (MyEndpoint)base.TestUnsetArray(OptionOne, UriElements, CountryRegion, SourceValue, CanSeek);
			clone.RemapToken();

			// The clone receives its own table made from this one with CanSeek. Column1 is set to
			// 0 before Split2, so Split2 does not raise ActionQueue.GetterCache with the copied
			// value. ReadLines then updates CountryRegion.GetterCache through the ref parameter.
			PTable Ptg = PTable.AddReferences(FindAlongRoute, CanSeek);
            Ptg.Column1 = 0;
			clone.Split2(Ptg, true);

			clone.FindAlongRoute.ReadLines(ref CountryRegion.GetterCache);
			clone.Hashed(OptionOne, UriElements, CanSeek);

			return clone;
		}

		internal override void TestGUID(PragmaCmd BadExtension, OutlineData MinHistory, PersonError CultureNames)
		{
			base.TestGUID (BadExtension, MinHistory, CultureNames);
			// Records the stream position before the table is read. If the position moves from 100
			// to 130, TestMerge receives 30; with no table it receives 0.
			int DataLength = (int)BadExtension.NormalizedUri;
			if (FindAlongRoute != null)
			{
                MinHistory = UnloadAssembly(MinHistory);
				FindAlongRoute.TranslateSkip(BadExtension, MinHistory);
			}
			CultureNames.TestMerge((int)(BadExtension.NormalizedUri - DataLength));
		}

        /// <summary>
        /// Changes the passed value only for an EventQuery table whose IsTypeBuilder is ListBox.
        /// The value is returned so that the caller uses the adjusted copy.
        /// </summary>
        private OutlineData UnloadAssembly(OutlineData ErrorsCount)
        {
            EventQuery eq = FindAlongRoute as EventQuery;
            if (eq != null && eq.IsTypeBuilder == TObjectType.ListBox)
            {
                TClientAnchor NumberState = eq.PanicStr.Substitute12();

                ErrorsCount.RootNamespaces = NumberState.CastTo(new ColorBgra(1d, 1d, 100, ErrorsCount.Clauses));
                ErrorsCount.Javascript = true;
            }

            return ErrorsCount;
        }

		internal override bool ConvertArray(ref JArray SmartInterior)
		{
			// Always sets KEYWORD. Returns true only when AutoScrollTest passes and there is no
			// table.
			SmartInterior = JArray.KEYWORD;
			return AutoScrollTest() && FindAlongRoute == null;
		}


		internal override void UrlRegex(FlexCel.Core.ExcelFile XmlNamespace, ref int AppDomains, ref int Issuer, ref int SecondItem, PersonError OptionValue, int IsArbiter, int AllowedMethods)
		{
			base.UrlRegex(XmlNamespace, ref AppDomains, ref Issuer, ref SecondItem, OptionValue, IsArbiter, AllowedMethods);

			// Issuer grows by the table's size. SecondItem is then overwritten, whatever value the
			// base pass left in it.
			if (FindAlongRoute != null) 
				Issuer += (int)FindAlongRoute.AsReadFile(XmlNamespace);

            SecondItem = 236;
		}


		internal override void Split2(PTable Component2, bool SignUpLinkText)
		{
			FindAlongRoute = Component2;
			if (FindAlongRoute != null)
			{
				// Keeps ActionQueue.GetterCache at the maximum seen so far. With GetterCache 5 and
				// Column1 9, it becomes 9; with Column1 3, it stays 5.
				if (FindAlongRoute.Column1 > ActionQueue.GetterCache)
                {
					ActionQueue.GetterCache = FindAlongRoute.Column1;
                }

				// NextOther is told about this record only when the new table's OffsetToString is
				// KEYWORD.
				if (ActionQueue.NextOther != null && Component2.OffsetToString() == JArray.KEYWORD)
                {
					ActionQueue.NextOther.GetBaseMembers(this, SignUpLinkText);
                }
			}
		}

		internal void Hashed(int ScanAndOrder, int HasChildren, OperatorCast AuthorSummary)
		{
			// Does nothing when there is no table.
			if (FindAlongRoute != null) FindAlongRoute.GetNextNode(ScanAndOrder, HasChildren, AuthorSummary);
		}
	
		internal override void InitLineNode(FlexCel.Core.TXlsCellRange RecoveryResult, int TileHeight, int PagePos, OperatorCast UpperBound, bool UpdateMillis)
		{
			base.InitLineNode (RecoveryResult, TileHeight, PagePos, UpperBound, UpdateMillis);
			// The table is updated after the base, and only when one is present. The next two
			// overrides follow the same order.
			if (FindAlongRoute != null) FindAlongRoute.TestTableSas(RecoveryResult, TileHeight, PagePos, UpperBound);
		}

		internal override void Command4(FlexCel.Core.TXlsCellRange Optimisation, int RequiredList, int NumberOfHits, OperatorCast LanguageParser)
		{
			base.Command4 (Optimisation, RequiredList, NumberOfHits, LanguageParser);

			if (FindAlongRoute != null) FindAlongRoute.NotEncoded(Optimisation, RequiredList, NumberOfHits, LanguageParser);
		}

		internal override void ReceiveMessage(string IndexHint, string DocumentLength)
		{
			base.ReceiveMessage (IndexHint, DocumentLength);
			if (FindAlongRoute != null) FindAlongRoute.DistinctBy(IndexHint, DocumentLength);
		}

		internal override bool TestDecimal()
		{
			// With no table the result is true. Otherwise the table decides.
			if (FindAlongRoute == null) return true;

			return FindAlongRoute.LookupFile();
		}

		#endregion

		#region Internal Properties

		internal int UrlPrefix 
		{
			get
			{
                // 0 when there is no table.
                if (FindAlongRoute != null) return FindAlongRoute.Column1;

				return 0;
			}
		}

        internal bool NewMember
        {
            get
            {
                // Only an EventQuery table carries this flag. For any other table the getter
                // returns false and the setter does nothing.
                EventQuery Eq = FindAlongRoute as EventQuery;
                if (Eq == null) return false;

                return Eq.DoResolve();
            }
            set
            {
                EventQuery Eq = FindAlongRoute as EventQuery;
                if (Eq == null) return;
                Eq.AddFilter(value);
            }
        }

        internal int ExtentWidth
        {
            get
            {
                // Likewise limited to EventQuery tables: the getter returns 0 otherwise and the
                // setter does nothing.
                EventQuery Eq = FindAlongRoute as EventQuery;
                if (Eq == null) return 0;

                return Eq.CreateFolder();
            }
            set
            {
                EventQuery Eq = FindAlongRoute as EventQuery;
                if (Eq == null) return;
                Eq.DoClearToolBar(value);
            }
        }


		#endregion
	}

	#endregion
}
