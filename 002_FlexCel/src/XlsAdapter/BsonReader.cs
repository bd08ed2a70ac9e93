/*
 * Keeps a list of records tied to one MvxParser and forwards work to that parser. The
 * GetTaskWebLink and IsWordBorder overrides send FermionTerm items to the parser's MainGrid and
 * UsersSample items to its SizeOfRawData. IsWordBorder also walks the child list of any
 * SimpleVaryBy item. Copies made through GetCachePath and CaptureOfThis are bound to a parser that
 * is passed in, so the nested lists of copied items use it too. The remaining methods hand their
 * arguments straight to the parser.
 */
#region Using Directives

using FlexCel.Core;
#endregion

namespace FlexCel.XlsAdapter
{
    internal class BsonReader: FileAsset
    {
        /// <summary>
        /// Set once by a constructor; every forwarding method uses it, and CaptureOfThis passes it
        /// on to the copies of SimpleVaryBy items.
        /// </summary>
        private readonly MvxParser SourceOptions;
        #region Constructors
        internal BsonReader()
        {
            this.SourceOptions = new MvxParser(new SQLite3(), new Model5());
        }

        /// <summary>
        /// The explicit cast throws InvalidCastException when a non-null document is not an
        /// MvxParser.
        /// </summary>
        internal BsonReader(UpdateDocument HttpCache)
        {
            this.SourceOptions = (MvxParser)HttpCache;
        }
        #endregion

        /// <summary>
        /// Builds a new list on the given document instead of on this list's parser, so that a copy
        /// can live on another parser.
        /// </summary>
        internal override FileAsset GetCachePath(UpdateDocument InnerSelector)
        {
            return new BsonReader((UpdateDocument)(MvxParser)InnerSelector);
        }

        internal MvxParser DestroyCore()
        {
            return this.SourceOptions;
        }

		#region Other Overrides

        internal override void GetTaskWebLink(AnyEnumerable IsNotNull, int Branch)
        {
            // Base handling runs first. Each item goes to at most one of the two parser parts, and
            // any other type gets only the base handling.
            base.GetTaskWebLink(IsNotNull, Branch);
            FermionTerm cv = IsNotNull as FermionTerm;
            if (cv != null)
            {
                this.SourceOptions.MainGrid.UrlFor(cv);
                return;
            }

            UsersSample cfv = IsNotNull as UsersSample;
            if (cfv != null)
            {
                this.SourceOptions.SizeOfRawData.TranslateCount(cfv);
                return;
            }
        }

		internal override void IsWordBorder(AnyEnumerable CaretBlinkTime, int GuidNull)
		{
			base.IsWordBorder(CaretBlinkTime, GuidNull);

            FermionTerm cv = CaretBlinkTime as FermionTerm;
			if (cv != null)
			{
				this.SourceOptions.MainGrid.UploadStreams(cv);
				return;
			}

            UsersSample cfv = CaretBlinkTime as UsersSample;
			// There is no return here, so the SimpleVaryBy check below still runs for this item.
			if (cfv != null)
			{
                this.SourceOptions.SizeOfRawData.PopulateList(cfv);
			}

            SimpleVaryBy Base = CaretBlinkTime as SimpleVaryBy;
			if (Base != null && Base.NIndexesWas != null)
			{
                for (int i = 0; i < Base.NIndexesWas.AbsolutePath; i++)
				{
                    // Calls IsWordBorder on the child list itself. When that list is a BsonReader,
                    // its children go through the same routing at any depth of nesting.
                    Base.NIndexesWas.IsWordBorder(Base.NIndexesWas[i], i);
				}
			}
        }
        #endregion

        internal void GetWindowTitle()
        {
            this.SourceOptions.HasWildcards();
        }

        internal void ScanAssembly(int PropertyNotSet, int DummyDataTable, OperatorCast CommitCalled)
        {
            this.SourceOptions.GetTokenName(PropertyNotSet, DummyDataTable, CommitCalled);
        }

        internal void BuildFactory(TXlsCellRange AcceptChanges, int CheckpointData, int ReflectionName, OperatorCast UnderlyingList)
        {
            this.SourceOptions.GetDriveRoots(AcceptChanges, CheckpointData, ReflectionName, UnderlyingList);
        }

        internal void HasChanges(TXlsCellRange Combiner, int Evening, int IsInValidState, OperatorCast NoDefaultValue)
        {
            this.SourceOptions.QueueSASTest(Combiner, Evening, IsInValidState, NoDefaultValue);
        }

        internal void OnCodeChanging(string ByExpressions, string LeaseId)
        {
            this.SourceOptions.GetSetting2(ByExpressions, LeaseId);
        }

        internal void ValidIfTrue(OperatorCast IsSentinel)
        {
            this.SourceOptions.GetMode(IsSentinel);
        }

        internal bool ReplaceWhere()
        {
            return this.SourceOptions.WaitAsync();
        }

        internal void TryDeleteTopic(FLOAT10 Flushes)
        {
            this.SourceOptions.SerializeInner(Flushes);
        }

        protected override AnyEnumerable CaptureOfThis(AnyEnumerable TypeInstance, OperatorCast InQueryString)
        {
            SimpleVaryBy Base = TypeInstance as SimpleVaryBy;
            // SimpleVaryBy items are copied with this parser handed down for their child lists;
            // all other items are copied through AnyEnumerable.PointIsVertex.
            return Base != null ? Base.GetUsingList(this.SourceOptions, InQueryString) : AnyEnumerable.PointIsVertex(TypeInstance, InQueryString);
        }
    }
}
