/*
 * Holds one record whose content is nothing, a text wrapped in an AXmlElement child, or a parsed
 * formula in SetHeaders; ReadBufferSize tells which. It is built from saved bytes through
 * TriggerExists, or from a string through LongDateTest and EmitInstance. Decrypt writes it back in
 * the layout that the byte constructor reads, and ParseArguments and IgnoreRequest give the
 * matching sizes. CreateSeed copies it and translates BlobIndex between tables. Iterate and
 * ListAll evaluate the formula into a list of values, optionally formatted, while RedoStack keeps
 * work between formula walks.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	#region ResponseStream
	/// <summary>
	/// Represents a R4.
	/// </summary>
	internal class ResponseStream: JobBuilder
	{
		#region Private Fields
		/// <summary>
		/// Work cache shared by IsRedirectable and FromGammaValue; it is created on first use and
		/// cleared on copy.
		/// </summary>
		private HostExpr RedoStack;
        
        private QueryMessage SetHeaders = null;
        #endregion
        #region Internal Fields
        internal int DayOfMonth;
        /// <summary>
        /// 0 for no content, 1 for a text kept in an AXmlElement child, 2 for a formula in
        /// SetHeaders.
        /// </summary>
        internal int ReadBufferSize;
        internal int BlobIndex;
        internal int Compare;
        #endregion
        #region Constructors
		private ResponseStream(int ConnectionType): base(ConnectionType)
		{            
		}

		private ResponseStream(XshdReference JobStoreType, int Object2, Byte[] Surname, TXFRecordFields AverageRating): this(Object2)
		{
            // Byte layout: 0 DayOfMonth, 1 ReadBufferSize, 2 Compare, 4 BlobIndex, 6 the value
            // that Decrypt writes as CFSize, and the formula data from offset 8.
            DayOfMonth = Surname[0];
            ReadBufferSize = Surname[1];
            Compare = FooViewModel.GetTranslation(Surname, 2);
            BlobIndex = FooViewModel.GetTranslation(Surname, 4);
            bool a, b;
            SetHeaders = ImplMapTable.EnumTypeRefs(JobStoreType, -1, -1, Surname, 8, FooViewModel.GetTranslation(Surname, 6), false, AverageRating, out a, out b);            
		}

        #endregion

        #region Internal Methods
        #region FormulaCFList
        internal static ResponseStream TriggerExists(XshdReference ExpiresColumn, int Valufffff,
            Byte[] SalePrice, TXFRecordFields HasFile)
        {
            return new ResponseStream(ExpiresColumn, Valufffff, SalePrice, HasFile);
        }

        internal static ResponseStream LongDateTest(ExcelFile StatusLine, byte LastContact, string InputItems, ReaderChain AutoReload)
        {
            // Starts with an empty formula so that SetHeaders is not null before EmitInstance
            // decides the content.
            ResponseStream Result = new ResponseStream(4177);
            Result.SetHeaders = new QueryMessage(new TFChunkWriter[0]);
            Result.DayOfMonth = LastContact;
            Result.EmitInstance(StatusLine, InputItems, AutoReload);
            return Result;
        }

		internal void EmitInstance(ExcelFile RangeValidator, string Basename, ReaderChain ExplicitHeight)
		{
            // Existing AXmlElement children are removed first, walking backwards so that each
            // removal leaves the indices still to visit unchanged.
            if (DivisionRole != null)
                for (int I = DivisionRole.HasYield - 1; I >= 0; I--)
                {
                    if (DivisionRole[I] is AXmlElement ) DivisionRole.BuildScript(I);
                }
			// Null text means no content (0); text that starts with the token text for fmEQ is
			// parsed as a formula (2); any other text is stored verbatim in a new AXmlElement
			// child (1).
			if (Basename == null) 
			{
                ReadBufferSize = 0;
			}
            else if (Basename.StartsWith(MongoServer.HasModifierKey(TFormulaToken.fmEQ), StringComparison.Ordinal))
            {
                ReadBufferSize = 2; //query
                CheckNaming(RangeValidator, Basename);
            }
            else
            {
                ReadBufferSize  = 1; //dll
                if (DivisionRole == null)
					GetXmlRoot(new FlexCel.Core.ObjMethod (ExplicitHeight));
                DivisionRole.Redirect(AXmlElement.ReadInt(Basename));
            }
		}

		#endregion

		internal override EffectData CreateSeed(ReaderChain OpenDocuments, Birthdate IsSecondary)
		{
			ResponseStream Result = (ResponseStream)base.CreateSeed(OpenDocuments, IsSecondary);
            if (SetHeaders != null)
            {				
                // The copy's formula is replaced with the result of EmitEpilogue on this record's
                // formula.
                Result.SetHeaders = SetHeaders.EmitEpilogue();		
			}

            PartitionKind iniRecordTable = IsSecondary.GitVersion;
            PartitionKind foundInIni = IsSecondary.LastLeft;
            // BlobIndex is only meaningful in the source table, so when the two tables differ it
            // is turned into a name there and looked up again in the destination.
            if ((object)iniRecordTable != (object)foundInIni && iniRecordTable != null && foundInIni != null)
            {
                string w = iniRecordTable.IsWin32.ShouldBeSameAs(BlobIndex);
                //we need to search for it in the table
                Result.BlobIndex = foundInIni.IsWin32.ShareLink(w);
            }

            // The copy starts without a cache, so it never shares RedoStack with this record.
            Result.RedoStack = null;

            return Result;
		}


		internal override void Decrypt(VBDemo RoutePrefixUrl, TcpServiceType VolumeInfo, int ViewportWidth)
		{
			int CFSize;
            // Serializes SetHeaders into the formula bytes and returns, through CFSize, the value
            // that the byte constructor reads at offset 6.
            byte[] TextTypes= Int16Enum.IsPluginLoaded(VolumeInfo.Markup.TileWidth, SetHeaders, Negotiator.BlobMD5, out CFSize);

            // The record length is the four 16-bit fields written below (8 bytes) plus the formula
            // bytes.
            RoutePrefixUrl.MatchMethod((ushort)VbDemo1, (ushort)(8 + TextTypes.Length));
            // DayOfMonth and ReadBufferSize share one 16-bit value: e.g. 3 and 2 give 3 + 512 =
            // 515.
            RoutePrefixUrl.CheckSetupPage((ushort)(DayOfMonth + (ReadBufferSize << 8)));
            RoutePrefixUrl.CheckSetupPage((ushort)Compare);
            RoutePrefixUrl.CheckSetupPage((ushort)BlobIndex);
            RoutePrefixUrl.CheckSetupPage((ushort)CFSize);
            RoutePrefixUrl.ResolveAlias (TextTypes, TextTypes.Length);


			if (DivisionRole!= null)
				DivisionRole.GetHistory(RoutePrefixUrl, VolumeInfo, ViewportWidth);
		}

        /// <summary>
        /// Returns the size of this record in bytes when serialized to disk.
        /// </summary>
        internal override int ParseArguments()
        {
            // Uses the same layout as Decrypt: 8 bytes of fields, the formula size, then the
            // child's size.
            int MemSize = DivisionRole ==  null? 0: (int)DivisionRole.SmtpPassword;

            return 8 + ImplMapTable.VisitSource(SetHeaders, Negotiator.BlobMD5) + MemSize;
        }

        internal override int IgnoreRequest()
        {
            int MemSize = DivisionRole == null ? 0 : (int)DivisionRole.BuildLogger;

            // Uses the child's BuildLogger size instead of SmtpPassword and adds 4 more bytes than
            // ParseArguments.
            return 8 + ImplMapTable.VisitSource(SetHeaders, Negotiator.BlobMD5) + MemSize + 4;
        }
        #endregion
        #region Private Methods
        private void IsRedirectable(TXlsCellRange KeepDragging, int ShowModuleName, int OrderItem, int RunningSince, int Asserted, Birthdate FirstRecord)
        {
            try
            {
                // Fast path: when both offsets are zero, an existing cache is reused if
                // DefineConstant reports true, and EmitGetVar is skipped.
                if (RedoStack!= null && RunningSince == 0 && Asserted == 0 && RedoStack.DefineConstant(KeepDragging, FirstRecord, ShowModuleName, OrderItem))
                    return;

                // Otherwise a new cache is made, or GetFullGreedy is called on the existing one,
                // before EmitGetVar fills it.
                if (RedoStack == null)                
                    RedoStack = new HostExpr();                
                else
                    RedoStack.GetFullGreedy();
                
                ImplMapTable.EmitGetVar(SetHeaders, KeepDragging, -1, -1, ShowModuleName, OrderItem, RunningSince, Asserted, FirstRecord, false, RedoStack);
            }
            catch (ETokenException e) //we have already parsed the formula, it shouldn't happen.
            {
                // Token errors are reported as ErrBadChartFormula, carrying the offending token.
                TiltBehavior.RemapMany(XlsErr.ErrBadChartFormula, new object[] { e.Token });
            }
        }

        private void FromGammaValue(TXlsCellRange Synthesized, int HasFiles, int NewImageWidth, Birthdate OPIdentifier)
        {
            try
            {
                // Unlike IsRedirectable there is no reuse check here: GetValueText runs on every
                // call.
                if (RedoStack == null)
                    RedoStack = new HostExpr();
                else
                    RedoStack.GetFullGreedy();

                ImplMapTable.GetValueText(SetHeaders, Synthesized, -1, -1, HasFiles, NewImageWidth, OPIdentifier, RedoStack);
            }
            catch (ETokenException e)
            {
                TiltBehavior.RemapMany(XlsErr.ErrBadChartFormula, new object[] { e.Token });
            }
        }


        #endregion


        #region PTG Iteration

        internal void PostEntry(TXlsCellRange ElseBlock, int DefaultPoint, int HadErrors, Birthdate Iterations)
        {
            // SetHeaders must not be null here; a formula with VisibilityMask 0 is skipped.
            if (SetHeaders.VisibilityMask > 0)
                IsRedirectable(ElseBlock, DefaultPoint, HadErrors, 0, 0, Iterations);
        }

        internal void ParseJSON(TXlsCellRange KeyValue, int HasRows, int PostProperty, Birthdate LBracketToken)
        {
            if (SetHeaders.VisibilityMask > 0)
                FromGammaValue(KeyValue, HasRows, PostProperty, LBracketToken);
        }

        internal void EndCreate(Birthdate SearchPattern)
        {
            if (SetHeaders.VisibilityMask == 0) return;

            try
            {
                ImplMapTable.SaveEditText(SetHeaders, SearchPattern);
            }
            catch (ETokenException e)
            {
                TiltBehavior.RemapMany(XlsErr.ErrBadChartFormula, new object[] { e.Token });
            }
        }

        internal void Birthdates(int MapPathsToWeb, int WrappedTarget, Birthdate IsConditional)
        {
            // Walks with the empty range (0, 0, -1, -1) and passes the two ints as the offsets, so
            // the cache fast path applies only when both are 0.
            if (SetHeaders.VisibilityMask > 0)
                IsRedirectable(new TXlsCellRange(0, 0, -1, -1), 0, 0, MapPathsToWeb, WrappedTarget, IsConditional);
        }

        internal bool TrySetValue2()
        {
            try
            {
                return ImplMapTable.RemoveChild(SetHeaders, false);
            }
            catch (ETokenException e)
            {
                TiltBehavior.RemapMany(XlsErr.ErrBadChartFormula, new object[] { e.Token });
            }
            // Reached only after a token error, when RemapMany returns.
            return false;
        }

        internal void SetDayExcluded(SubSubSubDest FileSearch)
        {
            try
            {
                ImplMapTable.GetRange(SetHeaders, FileSearch);
            }
            catch (ETokenException e)
            {
                TiltBehavior.RemapMany(XlsErr.ErrBadChartFormula, new object[] { e.Token });
            }
        }



		private static string[] GenericMethod(ExcelFile InnerFormat, ClusterManager[] StepExpression)
		{
		
			// The two corners may come in any order, so each axis is normalized to a min and a
			// max.
			int MinColumn = Math.Min(StepExpression[0].MutexName, StepExpression[1].MutexName);
			int MaxColumn = Math.Max(StepExpression[0].MutexName, StepExpression[1].MutexName);
			int MinRow = Math.Min(StepExpression[0].Enabled, StepExpression[1].Enabled);
			int MaxRow = Math.Max(StepExpression[0].Enabled, StepExpression[1].Enabled);
			int MinSheet = Math.Min(StepExpression[0].SourceBinding, StepExpression[1].SourceBinding);
			int MaxSheet = Math.Max(StepExpression[0].SourceBinding, StepExpression[1].SourceBinding);

            // There is one entry per cell of the box; e.g. MutexName 1 and 2, Enabled 1 and 3, on
            // one sheet, give 2 * 3 * 1 = 6 entries.
            string[] Result = new string[(MaxColumn - MinColumn + 1) * (MaxRow - MinRow + 1) * (MaxSheet - MinSheet + 1)];

			int Count = 0;
			// Entries are ordered by sheet, then by the MinColumn..MaxColumn index, with
			// MinRow..MaxRow innermost, so the 6 entries above run through all rows of one column
			// before the next column.
			for (int i3Sheet = MinSheet; i3Sheet <= MaxSheet; i3Sheet++)
				for (int iColumn = MinColumn; iColumn <= MaxColumn; iColumn++)
					for (int iRow = MinRow; iRow <= MaxRow; iRow++)
					{
                        Result[Count] = InnerFormat.GetCellVisibleFormatDef(i3Sheet, iColumn, iRow).Format;
						Count++;
					}			
			return Result;
		}

        
        /// <summary>
        /// Gets a string[] with the Excel Format for the range, same format used in DisplayFormat.Format.
        /// The length of the format array will be the same as the length of the range (Row span by column span) and
        /// the NumberFormats returned will be in the same order of the Range.
        /// </summary>
        private static string[] Consume(ExcelFile PurgeStorage, object PrefSize)
        {
            // Handles three shapes: one ClusterManager gives one format, an array of exactly two
            // corners gives a box, and a ResultSegment gives the boxes of all its areas; anything
            // else gives null.
            ClusterManager Result = PrefSize as ClusterManager;

            if (Result != null)
            {                
                return new string[] { PurgeStorage.GetCellVisibleFormatDef(Result.SourceBinding, Result.MutexName, Result.Enabled).Format };
            }
            else
            {

                ClusterManager[] ResultArray = PrefSize as ClusterManager[];

                if (ResultArray != null && ResultArray.Length == 2)
                {
                    return GenericMethod(PurgeStorage, ResultArray);
                }
                else
                {

                    ResultSegment Parser = PrefSize as ResultSegment;
                    if (Parser != null)
                    {
                        List<string> Ret = new List<string>();

                        // Areas are visited from the last index to the first, so their formats are
                        // appended in reverse area order.
                        for (int i = Parser.UseInlinePath - 1; i >= 0; i--)
                        {
                            string[] MoreFormats = GenericMethod(PurgeStorage, Parser[i]);
                            if (MoreFormats != null && MoreFormats.Length > 0)
                            {
                                for (int j = 0; j < MoreFormats.Length; j++) Ret.Add(MoreFormats[j]);
                            }
                        }
                        // A ResultSegment that yields no formats returns null rather than an empty
                        // array.
                        if (Ret.Count == 0) return null;

                        return Ret.ToArray();
                    }
                }
            }
            return null;
        }

        internal object[] ResolveForIL(int SkipFinally, FlexCel.Core.ExcelFile RememberMe, int Writes, BadDest BeginCount, bool PreComments, out string[] Scheme, bool ClientState)
        {
            // Iterate needs a ref flag; this local one starts true and its updated value is
            // discarded, and DefaultClosed is fixed to false.
            bool Dummy = true;
            return Iterate(SkipFinally, RememberMe, Writes, BeginCount, PreComments, out Scheme, false, ref Dummy, ClientState);
        }


        internal object[] Iterate(int AutoIndexId, FlexCel.Core.ExcelFile InvalidDSig, int DoIndent, 
            BadDest IsUnmanaged, bool NumberToSkip, out string[] HeaderView, bool DefaultClosed,
            ref bool CodeSize, bool IsInitOnly)
        {
            HeaderView = null;
            switch (AutoIndexId)
            {
                case 1:
                {
                    AXmlElement PostData;                    
                    // Case 1 returns the text of the AXmlElement found in IsUnmanaged as a
                    // one-item array, or null if there is none.
                    if (IsUnmanaged.Redraw<AXmlElement>(out PostData)) return new object[] { PostData.ArgTypes };
                    return null;
                }
                case 2:
                    return ListAll(SetHeaders, InvalidDSig, DoIndent, NumberToSkip, ref HeaderView, DefaultClosed, ref CodeSize, IsInitOnly);
                default:
                    return null;
            }
        }

        public static object[] ListAll(
            FlexCel.Core.QueryMessage TestStreamName, FlexCel.Core.ExcelFile FileSuffix, int DelaySign, bool FileSize, ref string[] IsCancel, bool Stateless, ref bool Transition, bool ExpiresIn)
        {
            if (TestStreamName.VisibilityMask == 0)
            {
                return null;
            }

            FlexCel.Core.Nominator Gf = new FlexCel.Core.Nominator(FileSuffix, DelaySign, 0, 0, 0, 0, 0, 0, true);

            InstallOption  coord = ExpiresIn ? InstallOption.MethodDecl : InstallOption.EndpointOrder;

            object VegasCastExpression = RuntimeOS.PartialReset(coord, TestStreamName, Gf, false);

            object[,] v = VegasCastExpression as object[,];//Results from Evaluate.
            // Formats are fetched when FileSize asks for them or when the result is a block with
            // more than one row and more than one column; the second evaluation, with true, is
            // passed to Consume to read them.
            if (FileSize || FindSeatType(v))
            {
                object FromBytes = RuntimeOS.PartialReset(  null, TestStreamName, Gf, true);
                IsCancel = Consume(FileSuffix, FromBytes);
            }

            if (v != null)
            {
                // By default each row of v (dimension 0) is one entry; a single row, or a
                // multi-column block when Transition is false, switches to one entry per column.
                // E.g. 1 x 5 gives 5 entries of one value, and 3 x 2 gives 2 entries of three
                // values, or 3 entries of two when Transition is true.
                int Rows = 0; int Cols = 1;
                if (v.GetLength(0) <= 1)
                {
                    Rows = 1; Cols = 0;
                }
                else if (v.GetLength(1) > 1 && !Transition)
                {
                    Rows = 1; Cols = 0;
                }
                
                // Unless Stateless is set, Transition records whether rows were used, so later
                // calls keep the same orientation.
                if (!Stateless) Transition = Rows == 0;

                int FormatCols = v.GetLength(Cols);
                var Ret = new object[v.GetLength(Rows)];

                for (int r = 0; r < v.GetLength(Rows); r++)
                {
                    for (int c = 0; c < v.GetLength(Cols); c++)
                    {

                        object Val = Rows == 0 ? v[r, c] : v[c, r];
                        if (c == 0)
                        {
                            Ret[r] = Val;
                        }
                        else
                        {
                            int iRow = Rows == 0 ? r : c;
                            int iCol = Rows == 0 ? c : r;
                            // Each later component is put in front of the text built so far,
                            // joined with blank lines, so a row a, b, c ends as formatted c, b, a.
                            // The first value is formatted only on the first pass, because
                            // afterwards Ret[r] is already a string and is returned as is.
                            Ret[r] = ListBlobsImpl(FileSuffix, Val, IsCancel, iRow, iCol, FormatCols, Rows == 0) + "\n\n" + ListBlobsImpl(FileSuffix, Ret[r], IsCancel, iRow, 0, FormatCols, Rows == 0);
                        }

                    }
                }
                // When several values were merged into one text, the formats are replaced by an
                // array of nulls with one slot per entry.
                if (FileSize && FormatCols > 1)
                {
                    IsCancel = new string[Ret.Length];
                }

                return Ret;
            }
            else
            {
                // A result that is not a 2-D array is returned as the only item.
                return new object[] { VegasCastExpression };
            }
        }

        private static bool FindSeatType(object[,] CultureService)
        {
            // True only for a block with more than one entry on both dimensions; e.g. 3 x 2 is
            // true and 1 x 5 is false.
            if (CultureService == null) return false;
            bool HorizArray = CultureService.GetLength(0) > 1;
            bool VertArray = CultureService.GetLength(1) > 1;
            return HorizArray && VertArray;
            
        }

        private static string ListBlobsImpl(FlexCel.Core.ExcelFile MessageOrdinal, object CorILFrame, string[] HeaderTemplate, int IsMetaData, int ImplClassName, int SymDocuments, bool SqlDbType)
        {
            string TestMemo = CorILFrame as string;
            // Strings are returned unchanged, which lets ListAll pass back texts it has already
            // built.
            if (TestMemo != null) return TestMemo;

            // The format index is row * columns + column; e.g. row 1, column 1 with 2 columns
            // gives 3. A missing or out-of-range format uses String.Empty.
            int i = IsMetaData * SymDocuments + ImplClassName;
            string Form = HeaderTemplate != null && i < HeaderTemplate.Length ? HeaderTemplate[i] : String.Empty;
            return MetaWrapper.LogInternal (FlexCel.Core.TFlxNumberFormat.FormatValue(CorILFrame, Form, MessageOrdinal));
        }
		

        internal string RelocateSymURL(MockBuilder PhysicalPath, DbReference AllowedMethods)
        {
            // Follows ReadBufferSize: 1 returns the AXmlElement child's text, 2 renders the
            // formula with TestTwoCs, and 0 or any other value gives null.
            switch (ReadBufferSize)
            {
                case 1:
                    AXmlElement ImplMap;
                    if (DivisionRole != null && DivisionRole.Redraw<AXmlElement>(out ImplMap))
                        return ImplMap.ArgTypes;
                    return null;
                case 2:
                    return TypeNameList.TestTwoCs(SetHeaders, 0, 0, PhysicalPath, AllowedMethods);
                default:
                    return null;
            }
        }

        internal void CheckNaming(ExcelFile Secondaries, string ValuePlusTwo)
        {
            // The text is parsed in the context of the active sheet and its name, and the result
            // of ReadAsBytes replaces any earlier formula in SetHeaders.
            NoLRUCache Parse = new NoLRUCache (Secondaries, Secondaries.ActiveSheet, true, ValuePlusTwo, true, false, true, Secondaries.SheetName, TFmReturnType.Ref, true);
            Parse.StringAndNull();
            SetHeaders = Parse.ReadAsBytes ();
        }

        #endregion
    }
	#endregion

}
