/*
 * Formula reference nodes that turn stored coordinates into cell areas. NoopConsumer holds two
 * corners on the current sheet, ConfigGraph holds one corner plus a sheet index, and SessionState
 * holds two corners plus a sheet index. Their sealed subclasses convert the coordinates on
 * construction and override the reading helpers. TryGetType resolves each coordinate with
 * DecodeHex or TraceMessage, checks the corners with PropertyRule.EntryPoint and passes them to
 * PeekUpperChar, while GetSetting3 does the same resolution but returns TCellRef objects. Tokenize
 * and AutoFromLoMdHi shift the stored values against a TXlsCellRange through the InvokeCallback
 * wrappers. DefineParam copies a node together with its current state.
 */
using System;

namespace FlexCel.Core
{
    #region Formula Nodes
    #region Consumers
    // Produces a set of values
    /// <nodoc />
    internal class NoopConsumer: PropertyRule
    {
        /// <summary>
        /// These are four stored coordinates, each paired with a flag: ColumnLockName with
        /// DisableCaches, EventUpdated with GreaterOrEqual, NotSerialized with Assemblies and
        /// FirstString with GoBack. Every resolver, reader and adjuster below keeps that pairing.
        /// </summary>
        internal int ColumnLockName;
        internal int NotSerialized;
        /// <summary>
        /// These two are held as short, so every write to them goes through a checked cast that
        /// throws OverflowException for values outside -32768..32767.
        /// </summary>
        internal short EventUpdated;
        internal short FirstString;
        internal bool DisableCaches;
        internal bool GreaterOrEqual;
        internal bool Assemblies;
        internal bool GoBack;

        /// <summary>
        /// The arguments are stored as given, except aRow1 and aLastSheetIndex, which are narrowed
        /// to short; a value of 40000 throws rather than wrapping.
        /// </summary>
        internal NoopConsumer(OAuthProvider aFlxConsumerID, int aCol1, int aRow1, bool aRow1IsAbsolute, bool aCol1IsAbsolute, int aSheetIndex, int aLastSheetIndex, bool aRowLastIsAbs, bool aColLastIsAbs): base (0, aFlxConsumerID)
        {
            this.ColumnLockName = aCol1;
            this.EventUpdated = checked((short)aRow1);
            this.DisableCaches = aRow1IsAbsolute;
            this.GreaterOrEqual = aCol1IsAbsolute;
            this.NotSerialized  = aSheetIndex;
            this.FirstString = checked((short)aLastSheetIndex);
            this.Assemblies = aRowLastIsAbs;
            this.GoBack = aColLastIsAbs;
        }

        internal override  object TryGetType(ChangePassword yylval, DoubleOps State, MisfireHandler yyLookahead, TEvalState QualityLevel, CodeTimer ExpectedType)
        {
            // When GetPoints6 reports true, the node yields ErrRef before any coordinate is
            // resolved.
            if (GetPoints6())
            {
                return TFlxFormulaErrorValue.ErrRef;
            }

            int r1, c1, r2, c2 ;
            
            // Each coordinate goes through DecodeHex or TraceMessage with its paired flag passed
            // twice. SessionState calls the same helpers but widens the third argument with sheet
            // conditions.
            r1 = DecodeHex(ColumnLockName, DisableCaches, DisableCaches, State);
            c1 = TraceMessage(EventUpdated, GreaterOrEqual, GreaterOrEqual, State);
            r2 = DecodeHex(NotSerialized, Assemblies, Assemblies, State);
            c2 = TraceMessage(FirstString, GoBack, GoBack, State);

            // Both corners are checked on State.ChainIndex. If either one fails, the whole result
            // is ErrRef, so no partial area is ever evaluated.
            if (!PropertyRule.EntryPoint(State, State.ChainIndex, r1, c1))
            {
                return TFlxFormulaErrorValue.ErrRef;
            }
            if (!PropertyRule.EntryPoint(State, State.ChainIndex, r2, c2))
            {
                return TFlxFormulaErrorValue.ErrRef;
            }

            // The corners are passed plus one, so a resolved r1 of 0 arrives as 1. The sheet name
            // argument is the empty string, and both sheet arguments are State.ChainIndex.
            return yyLookahead.PeekUpperChar(State, "", State.ChainIndex, State.ChainIndex, r1 + 1, c1 + 1, r2 + 1, c2 + 1, QualityLevel, ExpectedType);
        }
        /// <summary>
        /// Same resolution as TryGetType, but it returns the two corners as a two-element
        /// TCellRef array instead of evaluating through yyLookahead.
        /// </summary>
        internal override object GetSetting3(ChangePassword GroupType, DoubleOps aState, TEvalState TabStopIndex, CodeTimer ShiftState)
        {
            if (GetPoints6())
            {
                return TFlxFormulaErrorValue.ErrRef;
            }

            int r1, c1, r2, c2 ;
            
            r1 = DecodeHex(ColumnLockName, DisableCaches, DisableCaches, aState);
            c1 = TraceMessage(EventUpdated, GreaterOrEqual, GreaterOrEqual, aState);
            r2 = DecodeHex(NotSerialized, Assemblies, Assemblies, aState);
            c2 = TraceMessage(FirstString, GoBack, GoBack, aState);

            if (!PropertyRule.EntryPoint(aState, aState.ChainIndex, r1, c1))
            {
                return TFlxFormulaErrorValue.ErrRef;
            }
            if (!PropertyRule.EntryPoint(aState, aState.ChainIndex, r2, c2))
            {
                return TFlxFormulaErrorValue.ErrRef;
            }

            // Each TCellRef carries the workbook from aState.SocketTimeout, the current ChainIndex
            // and the resolved coordinates plus one.
            return new TCellRef[]
            {
                new TCellRef(aState.SocketTimeout, aState.ChainIndex, r1 + 1, c1 + 1),
                new TCellRef(aState.SocketTimeout, aState.ChainIndex, r2 + 1, c2 + 1)
            };
        }

        internal override bool MyExCommand(NotFound asiIgnore)
        {
            // The base comparison runs first. The cast then rejects any node that is not a
            // NoopConsumer, while subclasses such as MongoUser still pass this cast and are
            // compared field by field.
            if (!base.MyExCommand(asiIgnore))
            {
                return false;
            }

            NoopConsumer asi = asiIgnore as NoopConsumer;
            if (asi == null)
            {
                return false;
            }
            // All eight coordinates and flags must match. They are split over two conditions, but
            // any single difference returns false.
            if (asi.ColumnLockName != this.ColumnLockName || asi.EventUpdated != this.EventUpdated || asi.DisableCaches != this.DisableCaches || asi.GreaterOrEqual != this.GreaterOrEqual)
            {
                return false;
            }
            if (asi.NotSerialized != this.NotSerialized || asi.FirstString != this.FirstString || asi.Assemblies != this.Assemblies || asi.GoBack != this.GoBack)
            {
                return false;
            }
            return true;

        }

        /// <summary>
        /// ExecuteRedo, ConcatTrees, DefineMethod and ProcessConnect each feed one stored
        /// coordinate, its flag twice, currentRecord and a zero to the virtual FindAllAs or
        /// OnesComplement. Subclasses that override those two methods therefore change the readings
        /// that Tokenize and AutoFromLoMdHi compare.
        /// </summary>
        internal int ExecuteRedo(int currentRecord)
        {
            return this.FindAllAs(this.ColumnLockName, this.DisableCaches, this.DisableCaches, currentRecord, 0);
        }

        internal int ConcatTrees(int currentRecord)
        {
            return this.OnesComplement(this.EventUpdated, this.GreaterOrEqual, this.GreaterOrEqual, currentRecord, 0);
        }
        internal int DefineMethod(int currentRecord)
        {
            return this.FindAllAs(this.NotSerialized, this.Assemblies, this.Assemblies, currentRecord, 0);
        }
        internal int ProcessConnect(int currentRecord)
        {
            return this.OnesComplement(this.FirstString, this.GoBack, this.GoBack, currentRecord, 0);
        }
        /// <summary>
        /// Converts CurrentHi to int, adds 6 under checked arithmetic and casts it back; nothing
        /// changes while GetPoints6 is true. MongoUser adds -2 instead, and SessionState adds 2.
        /// </summary>
        internal override void AddAssignment()
        {
            if (GetPoints6())
            {
                return;
            }
            CurrentHi = (OAuthProvider)checked((int)CurrentHi + 6);
        }

        /// <summary>
        /// ToTypeSystem and ConstructUri pass their int fields straight to InvokeCallback by ref.
        /// </summary>
        internal void ToTypeSystem(int delta, int rowInc, int newRow, bool deleteRows)
        {
            InvokeCallback(ref ColumnLockName, delta, rowInc, newRow, deleteRows);
        }

        internal void RelativeUrls(int delta, int rowInc, int newRow, bool deleteRows)
        {
            // A ref argument must match the parameter type exactly, so the short field is copied
            // to an int, adjusted and narrowed back. The checked cast throws if the result leaves
            // the short range.
            int aR1 = this.EventUpdated;
            InvokeCallback(ref aR1, delta, rowInc, newRow, deleteRows);
            EventUpdated = checked((short)aR1);
        }



        internal void ConstructUri(int delta, int rowInc, int newRow, bool deleteRows)
        {
            InvokeCallback(ref NotSerialized, delta, rowInc, newRow, deleteRows);
        }

        internal void BindDistinct(int delta, int rowInc, int newRow, bool deleteRows)
        {
            // This is the same int round trip as RelativeUrls, applied to FirstString.
            int aL2 = this.FirstString;
            InvokeCallback(ref aL2, delta, rowInc, newRow, deleteRows);
            FirstString = checked((short)aL2);
        }

        /// <summary>
        /// Shifts the first and third coordinates against the row span of aRange. delta is the
        /// offset for the ExecuteRedo and DefineMethod readings, and rowInc times RowCount is the
        /// shift size.
        /// </summary>
        internal void Tokenize(int delta, int rowInc, TXlsCellRange aRange)
        {
            // MongoUser and TypeAndMethods return true for IsLocalHoliday, so for them nothing
            // moves unless both DisableCaches and Assemblies are set.
            if (IsLocalHoliday)
            {
                if (!this.DisableCaches || !this.Assemblies)
                {
                    return;
                }
            }
            // When the first reading is at or past aRange.Top, the third reading decides between
            // AddAssignment and shifting.
            if (this.ExecuteRedo(delta) >= aRange.Top)
            {
                // The bound is Top plus RowCount times -rowInc. With Top 5, RowCount 3 and rowInc
                // -1 the bound is 8, so a third reading of 7 calls AddAssignment and leaves every
                // coordinate untouched.
                if (this.DefineMethod(delta) < checked(aRange.Top + (aRange.RowCount * (0 - rowInc))))
                {
                    AddAssignment();
                    return;
                }

                // The shift is the larger of Top minus the first reading and rowInc times
                // RowCount, computed before InvokeCallback changes ColumnLockName. With Top 5, a
                // reading of 6, rowInc -1 and RowCount 3, that is max(-1, -3) = -1.
                ToTypeSystem(aRange.Top, checked(System.Math.Max(aRange.Top - this.ExecuteRedo(delta), rowInc * aRange.RowCount)), FlxConsts.Max_Rows, false);
                // ToTypeSystem only changes ColumnLockName, so this DefineMethod call reads the
                // same NotSerialized as the check above. A reading at Max_Rows or beyond leaves
                // the third coordinate as it is.
                if (DefineMethod(delta) < FlxConsts.Max_Rows)
                {
                    ConstructUri(aRange.Top, checked(rowInc * aRange.RowCount), FlxConsts.Max_Rows, false);
                    return;
                }
            }
            else
            {
                // When the first reading is before the top, the third coordinate is skipped once
                // it reaches Max_Rows, and it only moves when it reaches aRange.Top.
                if (DefineMethod(delta) >= FlxConsts.Max_Rows)
                {
                    return ;
                }
                if (DefineMethod(delta) >= aRange.Top)
                {
                    ConstructUri(aRange.Top, checked(System.Math.Max(aRange.Top - this.DefineMethod(this.NotSerialized) - 1, rowInc * aRange.RowCount)), FlxConsts.Max_Rows, false);
                }
            }
       }

        /// <summary>
        /// This is the column counterpart of Tokenize, using the second and fourth coordinates with
        /// aRange.Left, ColCount and Max_Columns. Unlike Tokenize, it has no IsLocalHoliday early
        /// exit.
        /// </summary>
        internal void AutoFromLoMdHi(int yydepth, int colInc, TXlsCellRange aRange)
        {
            if (ConcatTrees(yydepth) >= aRange.Left)
            {
                // With Left 2, ColCount 4 and colInc -1 the bound is 6, so a fourth reading of 5
                // calls AddAssignment instead of moving any coordinate.
                if (ProcessConnect(yydepth) < checked(aRange.Left + (aRange.ColCount * (0 - colInc))))
                {
                    AddAssignment();
                    return;
                }
                RelativeUrls(aRange.Left, checked(System.Math.Max(aRange.Left - this.ConcatTrees(yydepth), colInc * aRange.ColCount)), FlxConsts.Max_Columns, false);
                if (ProcessConnect(yydepth) < FlxConsts.Max_Columns)
                {
                    BindDistinct(aRange.Left, checked(colInc * aRange.ColCount), FlxConsts.Max_Columns, false);
                    return;
                }
            }
            else
            {
                if (ProcessConnect(yydepth) >= FlxConsts.Max_Columns)
                {
                    return ;
                }
                if (ProcessConnect(yydepth) >= aRange.Left)
                {
                    BindDistinct(aRange.Left, checked(System.Math.Max(aRange.Left - this.ProcessConnect(yydepth) - 1, colInc * aRange.ColCount)), FlxConsts.Max_Columns, false);
                }
            }
        }
        /// <summary>
        /// Copies CurrentHi and all eight stored values into a new NoopConsumer. Each subclass
        /// overrides this method so that its copy keeps its own type.
        /// </summary>
        internal override NotFound DefineParam()
        {
            return new NoopConsumer(CurrentHi, this.ColumnLockName, this.EventUpdated, this.DisableCaches, this.GreaterOrEqual, this.NotSerialized, this.FirstString, this.Assemblies, this.GoBack);
        }
    }

    internal sealed class MongoUser : NoopConsumer
    {

        /// <summary>
        /// Each coordinate runs through InternalCancel or AddMarshalInfo with its flag and
        /// MessageHeader before the base stores it, so the stored values are the converted ones,
        /// not the raw arguments.
        /// </summary>
        internal MongoUser(OAuthProvider aFlxConsumerID, int aCol1,
			int aRow1, bool aRow1IsAbsolute, bool aCol1IsAbsolute, int aSheetIndex,
			int aLastSheetIndex, bool aRowLastIsAbs, bool aColLastIsAbs, ExitDelegate MessageHeader)
            : 
            base(aFlxConsumerID, PropertyRule.InternalCancel(aCol1, aRow1IsAbsolute, MessageHeader),
			PropertyRule.AddMarshalInfo(aRow1, aCol1IsAbsolute, MessageHeader), aRow1IsAbsolute,
			aCol1IsAbsolute, PropertyRule.InternalCancel(aSheetIndex, aRowLastIsAbs, MessageHeader),
			PropertyRule.AddMarshalInfo(aLastSheetIndex, aColLastIsAbs, MessageHeader), aRowLastIsAbs, aColLastIsAbs)
        {

        }

        /// <summary>
        /// A set aUIND defers to the base. Otherwise the checked sum of the value, aDimRowMin and
        /// aExtraArgsSearchedNo is mapped through DeleteFromAEL with RelationalMask; for example, 3
        /// + 10 + 0 gives DeleteFromAEL(13, ...).
        /// </summary>
        internal override int FindAllAs(int aUnknown, bool aUIND, bool aAllAsString, int aDimRowMin, int aExtraArgsSearchedNo)
        {
            if (aUIND)
            {
                return base.FindAllAs(aUnknown, aUIND, aAllAsString, aDimRowMin,  aExtraArgsSearchedNo);
            }
            return PropertyRule.DeleteFromAEL(checked(aUnknown + aDimRowMin + aExtraArgsSearchedNo), ExitDelegate.RelationalMask);
        }

        /// <summary>
        /// This is the column counterpart of FindAllAs: aImplicit selects the base, and
        /// CreateMetaInfo does the mapping.
        /// </summary>
        internal override int OnesComplement(int aUnknown2, bool aImplicit, bool aArrayIndexFilter, int aDimColMin, int aExtraArgsSearchedNo)
        {
            if (aImplicit)
            {
                return base.OnesComplement(aUnknown2, aImplicit, aArrayIndexFilter, aDimColMin, aExtraArgsSearchedNo);
            }
            return PropertyRule.CreateMetaInfo(checked(aUnknown2 + aDimColMin + aExtraArgsSearchedNo), ExitDelegate.RelationalMask);
        }

        /// <summary>
        /// Because this is always true, Tokenize skips this node unless both DisableCaches and
        /// Assemblies are set.
        /// </summary>
        internal override bool IsLocalHoliday
        {
            get
            {
                return true;
            }
        }
        internal override void AddAssignment()
        {
            if (GetPoints6())
            {
                return;
            }
            CurrentHi = (OAuthProvider)checked((int)CurrentHi + -2);
        }
        /// <summary>
        /// Builds an offset copy without touching this node. Coordinates with their flag set are
        /// kept, and the others get DeltaCol2 or DeltaRow2 added and are mapped with MessagesSent.
        /// The copy is a plain NoopConsumer, not a MongoUser.
        /// </summary>
        internal override PropertyRule RequestDone(int DeltaCol2, int DeltaRow2, ExitDelegate MessagesSent)
        {
            // IsNotId is narrowed to byte inside checked, so a value above 255 throws. The new
            // identifier is that value minus 8, so 50 becomes 42.
            int MaxRow = checked((byte)(int)IsNotId + 37 - 45);
            int col1 = DisableCaches ? ColumnLockName : PropertyRule.DeleteFromAEL(checked(ColumnLockName + DeltaCol2), MessagesSent);
            int row1 = GreaterOrEqual ? EventUpdated : PropertyRule.CreateMetaInfo(checked(EventUpdated + DeltaRow2), MessagesSent);
            int col2 = Assemblies ? NotSerialized : PropertyRule.DeleteFromAEL(checked(NotSerialized + DeltaCol2), MessagesSent);
            int row2 = GoBack ? FirstString : PropertyRule.CreateMetaInfo(checked(FirstString + DeltaRow2), MessagesSent);
            return new NoopConsumer((OAuthProvider)MaxRow, col1, row1, DisableCaches, GreaterOrEqual, col2, row2, Assemblies, GoBack);
        }

        /// <summary>
        /// Moves this node in place. Each coordinate whose flag is false gets UseDefaultTimeout or
        /// PasswordAndFilter added and is converted again through InternalCancel or AddMarshalInfo
        /// with WithDefaultTimeOut; coordinates with their flag set stay fixed.
        /// </summary>
        internal override void AddMessageImpl(int UseDefaultTimeout, int PasswordAndFilter, ExitDelegate WithDefaultTimeOut)
        {
            if (!DisableCaches)
            {
                ColumnLockName = PropertyRule.InternalCancel(checked(ColumnLockName + UseDefaultTimeout), DisableCaches, WithDefaultTimeOut);
            }
            if (!GreaterOrEqual)
            {
                EventUpdated = checked((short)PropertyRule.AddMarshalInfo(EventUpdated + PasswordAndFilter, GreaterOrEqual, WithDefaultTimeOut));
            }
            if (!Assemblies)
            {
                NotSerialized = PropertyRule.InternalCancel(checked(NotSerialized + UseDefaultTimeout), Assemblies, WithDefaultTimeOut);
            }
            if (!GoBack)
            {
                FirstString = checked((short)PropertyRule.AddMarshalInfo(FirstString + PasswordAndFilter, GoBack, WithDefaultTimeOut));
            }
        }

        /// <summary>
        /// Passing RelationalMask makes the copy's constructor run the stored values through
        /// InternalCancel and AddMarshalInfo again.
        /// </summary>
        internal override NotFound DefineParam()
        {
            return new MongoUser(CurrentHi, this.ColumnLockName, this.EventUpdated, this.DisableCaches, this.GreaterOrEqual, this.NotSerialized, this.FirstString, this.Assemblies, this.GoBack, ExitDelegate.RelationalMask);
        }
    }
    #endregion

    #region Corner Consumers

    /// <nodoc />
    internal class ConfigGraph: RootAuto
    {
        /// <summary>
        /// Holds the value from aExternSheetIndex. It is exposed as PasswordHash, compared by
        /// MyExCommand and looked up by LoadPostData.
        /// </summary>
        internal int PrimitiveList;

        /// <summary>
        /// Only the extra index is kept here. The corner values and flags go to RootAuto, whose
        /// QuickEdit, Continuation, Scientific and CNOTCount fields the methods below read.
        /// </summary>
        internal ConfigGraph(OAuthProvider aFlxCornerPtgID,
			int aExternSheetIndex, int aRow1, int aRow2, bool aRow1IsAbsolute,
			bool aRow2IsAbsolute): base (aFlxCornerPtgID, aRow1, aRow2, aRow1IsAbsolute, aRow2IsAbsolute)
        {
            this.PrimitiveList = aExternSheetIndex;
        }


        internal override object TryGetType(ChangePassword yylval, DoubleOps State, MisfireHandler yyLookahead, TEvalState QualityLevel, CodeTimer ExpectedType)
        {
            if (GetPoints6())
            {
                return TFlxFormulaErrorValue.ErrRef;
            }

            string sheetName;
            int sheet1;
            int sheet2;

            // GetCastType yields the sheet name and the sheet range. Any result other than the
            // value 255 cast to TFlxFormulaErrorValue is returned as the node's result.
            TFlxFormulaErrorValue e = GetCastType(State.SocketTimeout, out sheetName, out sheet1, out sheet2);
            if (!e.Equals((TFlxFormulaErrorValue)255)) return e;

            int r1, c1;
            // The third argument is forced true when the flag is set, when ChainIndex differs from
            // sheet1, when sheet1 differs from sheet2, or when sheetName is set. For example,
            // ChainIndex 2, sheet1 2 and sheet2 4 give true even with Scientific false.
            r1 = DecodeHex(QuickEdit, Scientific, Scientific || State.ChainIndex != sheet1 || sheet1 != sheet2 || sheetName != null, State);
            c1 = TraceMessage(Continuation, CNOTCount, CNOTCount || State.ChainIndex != sheet1 || sheet1 != sheet2 || sheetName != null, State);

            // The coordinates are resolved against the original State before it is swapped. With a
            // sheet name, a located copy is pointed at the workbook that NonJsonPartial returns,
            // and the result is ErrRef when none is found.
            DoubleOps newState = sheetName == null?State:State.Locate();
            if (sheetName != null)
            {
                ExcelFile xls = State.SocketTimeout.NonJsonPartial(sheetName);
                if (xls == null)
                {
                    return TFlxFormulaErrorValue.ErrRef;
                }

                newState.TestOneClause(xls);
            }

            // The single corner must pass EntryPoint on both the first sheet and the last sheet.
            if (!PropertyRule.EntryPoint(newState, sheet1, r1, c1))
            {
                return TFlxFormulaErrorValue.ErrRef;
            }
            if (!PropertyRule.EntryPoint(newState, sheet2, r1, c1))
            {
                return TFlxFormulaErrorValue.ErrRef;
            }

            // The same corner is passed as both ends of the area.
            return yyLookahead.PeekUpperChar(newState, sheetName, sheet1, sheet2, r1 + 1, c1 + 1, r1 + 1, c1 + 1, QualityLevel, ExpectedType);
        }


        /// <summary>
        /// Resolves the reference exactly as TryGetType does, but returns TCellRef objects instead
        /// of evaluating it.
        /// </summary>
        internal override object GetSetting3(ChangePassword GroupType, DoubleOps aState, TEvalState TabStopIndex, CodeTimer ShiftState)
        {
            if (GetPoints6())
            {
                return TFlxFormulaErrorValue.ErrRef;
            }

            string sheetName;
            int sheet1;
            int sheet2;

            TFlxFormulaErrorValue e = GetCastType(aState.SocketTimeout, out sheetName, out sheet1, out sheet2);
            if (!e.Equals((TFlxFormulaErrorValue)255)) return e;

            int r1, c1;
            r1 = DecodeHex(QuickEdit, Scientific, Scientific || aState.ChainIndex != sheet1 || sheet1 != sheet2 || sheetName != null, aState);
            c1 = TraceMessage(Continuation, CNOTCount, CNOTCount || aState.ChainIndex != sheet1 || sheet1 != sheet2 || sheetName != null, aState);

            DoubleOps newState = sheetName == null?aState:aState.Locate();
            if (sheetName != null)
            {
                ExcelFile xls = aState.SocketTimeout.NonJsonPartial(sheetName);
                if (xls == null)
                {
                    return TFlxFormulaErrorValue.ErrRef;
                }

                newState.TestOneClause(xls);
            }

            if (!PropertyRule.EntryPoint(newState, sheet1, r1, c1))
            {
                return TFlxFormulaErrorValue.ErrRef;
            }
            if (!PropertyRule.EntryPoint(newState, sheet2, r1, c1))
            {
                return TFlxFormulaErrorValue.ErrRef;
            }

            // A single sheet gives one TCellRef. A span of several sheets gives an array
            // with one entry for the first sheet and one for the last.
            if (sheet1 == sheet2)
            {
                return new TCellRef(newState.SocketTimeout, sheetName, sheet1, r1 + 1, c1 + 1);
            } 

            return new TCellRef[]
            {
                new TCellRef(newState.SocketTimeout, sheetName, sheet1, r1 + 1, c1 + 1),
                new TCellRef(newState.SocketTimeout, sheetName, sheet2, r1 + 1, c1 + 1)
            };
        }
        /// <summary>
        /// Copies the index, the corner values and the flags into a new ConfigGraph with the same
        /// CurrentHi.
        /// </summary>
        internal override NotFound DefineParam()
        {
            return new ConfigGraph(CurrentHi, this.PrimitiveList, this.QuickEdit, this.Continuation, this.Scientific, this.CNOTCount
                );
        }

        /// <summary>
        /// Returns true only when the base comparison passes, the other node is a ConfigGraph and
        /// the extra indexes match.
        /// </summary>
        internal override bool MyExCommand(NotFound asiIgnore)
        {
            if (!base.MyExCommand(asiIgnore))
            {
                return false;
            }

            ConfigGraph asi = asiIgnore as ConfigGraph;
            if (asi == null)
            {
                return false;
            }
            if (asi.PrimitiveList != this.PrimitiveList)
            {
                return false;
            }
            return true;

        }
        internal override int PasswordHash
        {
            get
            {
                return this.PrimitiveList;
            }
            set
            {
                this.PrimitiveList = value;
            }
        }

        /// <summary>
        /// Returns true only when CurrentHi is ScriptPacks and UnitToString resolves the index to a
        /// non-external single sheet whose name equals sheetName. Any other CurrentHi returns false
        /// without calling UnitToString.
        /// </summary>
        internal bool LoadPostData(ExcelFile xls, string sheetName)
        {
            if (this.CurrentHi != OAuthProvider.ScriptPacks)
            {
                return false;
            }
            bool isExternal;
            string workbook;
            string s1;
            string s2;

            xls.UnitToString(this.PrimitiveList, out isExternal, out workbook, out s1, out s2);
            if (isExternal || s1 != s2 || sheetName != s1)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Adds 2 to CurrentHi under checked arithmetic. OpenIdProvider inherits this behaviour.
        /// </summary>
        internal override void AddAssignment()
        {
            if (GetPoints6())
            {
                return;
            }
            CurrentHi = (OAuthProvider)checked((int)CurrentHi + 2);
        }
        
    }   
   

    internal sealed class OpenIdProvider : ConfigGraph
    {
        /// <summary>
        /// The first value is converted with InternalCancel and the second with AddMarshalInfo,
        /// each with its own flag and aDhcpServers, before ConfigGraph stores them.
        /// </summary>
        internal OpenIdProvider(OAuthProvider aFlxCornerPtgID, int aExternSheetIndex,
			int aRow1, int aRow2, bool aRow1IsAbsolute, bool aRow2IsAbsolute, ExitDelegate aDhcpServers):
			base(aFlxCornerPtgID, aExternSheetIndex, PropertyRule.InternalCancel(aRow1, aRow1IsAbsolute, aDhcpServers), PropertyRule.AddMarshalInfo(aRow2, aRow2IsAbsolute, aDhcpServers), aRow1IsAbsolute, aRow2IsAbsolute)
        {
        }

        /// <summary>
        /// Matches the MongoUser override: a false aUIND maps the checked sum through DeleteFromAEL
        /// with RelationalMask.
        /// </summary>
        internal override int FindAllAs(int aUnknown, bool aUIND, bool aAllAsString, int aDimRowMin, int aExtraArgsSearchedNo)
        {
            if (aUIND)
            {
                return base.FindAllAs(aUnknown, aUIND, aAllAsString, aDimRowMin,  aExtraArgsSearchedNo);
            }
            return PropertyRule.DeleteFromAEL(checked(aUnknown + aDimRowMin + aExtraArgsSearchedNo), ExitDelegate.RelationalMask);
        }

        internal override int OnesComplement(int aUnknown2, bool aImplicit, bool aArrayIndexFilter, int aDimColMin, int aExtraArgsSearchedNo)
        {
            if (aImplicit)
            {
                return base.OnesComplement(aUnknown2, aImplicit, aArrayIndexFilter, aDimColMin, aExtraArgsSearchedNo);
            }
            return PropertyRule.CreateMetaInfo(checked(aUnknown2 + aDimColMin + aExtraArgsSearchedNo), ExitDelegate.RelationalMask);
        }

        internal override bool IsLocalHoliday
        {
            get
            {
                return true;
            }
        }
        /// <summary>
        /// Moves the two RootAuto values in place unless their flag is set, following the same
        /// pattern as MongoUser.AddMessageImpl.
        /// </summary>
        internal override void AddMessageImpl(int UseDefaultTimeout, int PasswordAndFilter, ExitDelegate WithDefaultTimeOut)
        {
            if (!Scientific)
            {
                QuickEdit = PropertyRule.InternalCancel(checked(QuickEdit + UseDefaultTimeout), Scientific, WithDefaultTimeOut);
            }
            if (!CNOTCount)
            {
                Continuation = checked((short)PropertyRule.AddMarshalInfo(Continuation + PasswordAndFilter, CNOTCount, WithDefaultTimeOut));
            }
        }
        /// <summary>
        /// Passing RelationalMask makes the copy convert the stored values again on construction.
        /// </summary>
        internal override NotFound DefineParam()
        {
            return new OpenIdProvider(CurrentHi, this.PrimitiveList, this.QuickEdit, this.Continuation, this.Scientific, this.CNOTCount, ExitDelegate.RelationalMask
);
        }

    }



    /// <nodoc />
    internal class SessionState: NoopConsumer
    {

        /// <summary>
        /// Holds the value from aExternSheetIndex, exposed as PasswordHash.
        /// </summary>
        internal int SwitchPart;
        /// <summary>
        /// The second corner goes into the base's aSheetIndex and aLastSheetIndex slots.
        /// NotSerialized and FirstString therefore hold aCol2 and aRow2, and aRow2 gets the checked
        /// short narrowing.
        /// </summary>
        internal SessionState(OAuthProvider aFlxCornerPtgID,
			int aExternSheetIndex, int aCol1, int aRow1, bool aRow1IsAbsolute,
			bool aCol1IsAbsolute, int aCol2, int aRow2, bool aRow2IsAbsolute,
			bool aCol2IsAbsolute): base (aFlxCornerPtgID, aCol1, aRow1, aRow1IsAbsolute, aCol1IsAbsolute, aCol2, aRow2, aRow2IsAbsolute, aCol2IsAbsolute)
        {
            this.SwitchPart = aExternSheetIndex;
        }

        internal override object TryGetType(ChangePassword yylval, DoubleOps State, MisfireHandler yyLookahead, TEvalState QualityLevel, CodeTimer ExpectedType)
        {
            if (GetPoints6())
            {
                return TFlxFormulaErrorValue.ErrRef;
            }

            string sheetName;
            int sheet1;
            int sheet2;

            TFlxFormulaErrorValue e = GetCastType(State.SocketTimeout, out sheetName, out sheet1, out sheet2);
            if (!e.Equals((TFlxFormulaErrorValue)255)) return e;

            int r1, c1, r2, c2 ;

            // All four coordinates use the same widened third argument as ConfigGraph: it is true
            // when the coordinate's own flag is set, or when the sheet, the sheet span or
            // sheetName differs from a plain current-sheet reference.
            r1 = DecodeHex(ColumnLockName, DisableCaches, DisableCaches || State.ChainIndex != sheet1 || sheet1 != sheet2 || sheetName != null, State);
            c1 = TraceMessage(EventUpdated, GreaterOrEqual, GreaterOrEqual || State.ChainIndex != sheet1 || sheet1 != sheet2 || sheetName != null, State);
            r2 = DecodeHex(NotSerialized, Assemblies, Assemblies || State.ChainIndex != sheet1 || sheet1 != sheet2 || sheetName != null, State);
            c2 = TraceMessage(FirstString, GoBack, GoBack || State.ChainIndex != sheet1 || sheet1 != sheet2 || sheetName != null, State);

            DoubleOps newState = sheetName == null?State:State.Locate();
            if (sheetName != null)
            {
                ExcelFile xls = State.SocketTimeout.NonJsonPartial(sheetName);
                if (xls == null)
                {
                    return TFlxFormulaErrorValue.ErrRef;
                }

                newState.TestOneClause(xls);
            }

            // Unlike ConfigGraph, each corner is checked only on its own sheet: the first corner
            // on sheet1 and the second on sheet2.
            if (!PropertyRule.EntryPoint(newState, sheet1, r1, c1))
            {
                return TFlxFormulaErrorValue.ErrRef;
            }
            if (!PropertyRule.EntryPoint(newState, sheet2, r2, c2))
            {
                return TFlxFormulaErrorValue.ErrRef;
            }

            return yyLookahead.PeekUpperChar(newState, sheetName, sheet1, sheet2, r1 + 1, c1 + 1, r2 + 1, c2 + 1, QualityLevel, ExpectedType);
        }



        /// <summary>
        /// Always returns two TCellRef objects, even when sheet1 equals sheet2, whereas ConfigGraph
        /// returns a single one in that case.
        /// </summary>
        internal override object GetSetting3(ChangePassword GroupType, DoubleOps aState, TEvalState TabStopIndex, CodeTimer ShiftState)
        {
            if (GetPoints6())
            {
                return TFlxFormulaErrorValue.ErrRef;
            }

            string sheetName;
            int sheet1;
            int sheet2;

            TFlxFormulaErrorValue e = GetCastType(aState.SocketTimeout, out sheetName, out sheet1, out sheet2);
            if (!e.Equals((TFlxFormulaErrorValue)255)) return e;

            int r1, c1, r2, c2 ;

            r1 = DecodeHex(ColumnLockName, DisableCaches, DisableCaches || aState.ChainIndex != sheet1 || sheet1 != sheet2 || sheetName != null, aState);
            c1 = TraceMessage(EventUpdated, GreaterOrEqual, GreaterOrEqual || aState.ChainIndex != sheet1 || sheet1 != sheet2 || sheetName != null, aState);
            r2 = DecodeHex(NotSerialized, Assemblies, Assemblies || aState.ChainIndex != sheet1 || sheet1 != sheet2 || sheetName != null, aState);
            c2 = TraceMessage(FirstString, GoBack, GoBack || aState.ChainIndex != sheet1 || sheet1 != sheet2 || sheetName != null, aState);

            DoubleOps newState = sheetName == null?aState:aState.Locate();
            if (sheetName != null)
            {
                ExcelFile xls = aState.SocketTimeout.NonJsonPartial(sheetName);
                if (xls == null)
                {
                    return TFlxFormulaErrorValue.ErrRef;
                }

                newState.TestOneClause(xls);
            }

            if (!PropertyRule.EntryPoint(newState, sheet1, r1, c1))
            {
                return TFlxFormulaErrorValue.ErrRef;
            }
            if (!PropertyRule.EntryPoint(newState, sheet2, r2, c2))
            {
                return TFlxFormulaErrorValue.ErrRef;
            }

            return new TCellRef[]
            {
                new TCellRef(newState.SocketTimeout, sheetName, sheet1, r1 + 1, c1 + 1),
                new TCellRef(newState.SocketTimeout, sheetName, sheet2, r2 + 1, c2 + 1)
            };
        }

        /// <summary>
        /// Adds the extra index to NoopConsumer's eight-field comparison. The cast rejects plain
        /// NoopConsumer and MongoUser nodes.
        /// </summary>
        internal override bool MyExCommand(NotFound asiIgnore)
        {
            if (!base.MyExCommand(asiIgnore))
            {
                return false;
            }

            SessionState asi = asiIgnore as SessionState;
            if (asi == null)
            {
                return false;
            }
            if (asi.SwitchPart != this.SwitchPart)
            {
                return false;
            }
            return true;

        }

        internal override int PasswordHash
        {
            get
            {
                return this.SwitchPart;
            }
            set
            {
                this.SwitchPart = value;
            }
        }

        /// <summary>
        /// Runs the same test as ConfigGraph.LoadPostData, but requires CurrentHi to be Paused and
        /// uses SwitchPart.
        /// </summary>
        internal bool OnChanged(ExcelFile xls, string sheetName)
        {
            if (this.CurrentHi != OAuthProvider.Paused)
            {
                return false;
            }
            bool isExternal;
            string workbook;
            string s1;
            string s2;

            xls.UnitToString(this.SwitchPart, out isExternal, out workbook, out s1, out s2);
            if (isExternal || s1 != s2 || sheetName != s1)
            {
                return false;
            }

            return true;
        }


        /// <summary>
        /// Adds 2 rather than NoopConsumer's 6. TypeAndMethods inherits this behaviour.
        /// </summary>
        internal override void AddAssignment()
        {
            if (GetPoints6())
            {
                return;
            }
            CurrentHi = (OAuthProvider)checked((int)CurrentHi + 2);
        }
        /// <summary>
        /// Reads the index through the virtual PasswordHash, which returns SwitchPart here.
        /// </summary>
        internal override NotFound DefineParam()
        {
            return new SessionState(CurrentHi, this.PasswordHash, this.ColumnLockName, this.EventUpdated, this.DisableCaches, this.GreaterOrEqual, this.NotSerialized, this.FirstString, this.Assemblies, this.GoBack
                );
        }
        
    }

    /// <nodoc />
    internal sealed class TypeAndMethods: SessionState
    {
        /// <summary>
        /// Converts both corners as MongoUser does before SessionState stores them, using Size2 for
        /// every conversion.
        /// </summary>
        internal TypeAndMethods(OAuthProvider aFlxCornerPtgID, int aExternSheetIndex,
			int aCol1, int aRow1, bool aRow1IsAbsolute, bool aCol1IsAbsolute,
			int aCol2, int aRow2, bool aRow2IsAbsolute, bool aCol2IsAbsolute,
			ExitDelegate Size2): base(aFlxCornerPtgID, aExternSheetIndex, PropertyRule.InternalCancel(aCol1, aRow1IsAbsolute, Size2),
			PropertyRule.AddMarshalInfo(aRow1, aCol1IsAbsolute, Size2), aRow1IsAbsolute,
			aCol1IsAbsolute, PropertyRule.InternalCancel(aCol2, aRow2IsAbsolute, Size2),
			PropertyRule.AddMarshalInfo(aRow2, aCol2IsAbsolute, Size2), aRow2IsAbsolute, aCol2IsAbsolute)
        {
        }

        /// <summary>
        /// Performs the same in-place move as MongoUser.AddMessageImpl.
        /// </summary>
        internal override void AddMessageImpl(int UseDefaultTimeout, int PasswordAndFilter, ExitDelegate WithDefaultTimeOut)
        {
            if (!DisableCaches)
            {
                ColumnLockName = PropertyRule.InternalCancel(checked(ColumnLockName + UseDefaultTimeout), DisableCaches, WithDefaultTimeOut);
            }
            if (!GreaterOrEqual)
            {
                EventUpdated = checked((short)PropertyRule.AddMarshalInfo(EventUpdated + PasswordAndFilter, GreaterOrEqual, WithDefaultTimeOut));
            }
            if (!Assemblies)
            {
                NotSerialized = PropertyRule.InternalCancel(checked(NotSerialized + UseDefaultTimeout), Assemblies, WithDefaultTimeOut);
            }
            if (!GoBack)
            {
                FirstString = checked((short)PropertyRule.AddMarshalInfo(FirstString + PasswordAndFilter, GoBack, WithDefaultTimeOut));
            }
        }

        /// <summary>
        /// Uses the same reading overrides as MongoUser, so Tokenize and AutoFromLoMdHi see
        /// converted readings for coordinates whose flag is false.
        /// </summary>
        internal override int FindAllAs(int aUnknown, bool aUIND, bool aAllAsString, int aDimRowMin, int aExtraArgsSearchedNo)
        {
            if (aUIND)
            {
                return base.FindAllAs(aUnknown, aUIND, aAllAsString, aDimRowMin,  aExtraArgsSearchedNo);
            }
            return PropertyRule.DeleteFromAEL(checked(aUnknown + aDimRowMin + aExtraArgsSearchedNo), ExitDelegate.RelationalMask);
        }

        internal override int OnesComplement(int aUnknown2, bool aImplicit, bool aArrayIndexFilter, int aDimColMin, int aExtraArgsSearchedNo)
        {
            if (aImplicit)
            {
                return base.OnesComplement(aUnknown2, aImplicit, aArrayIndexFilter, aDimColMin, aExtraArgsSearchedNo);
            }
            return PropertyRule.CreateMetaInfo(checked(aUnknown2 + aDimColMin + aExtraArgsSearchedNo), ExitDelegate.RelationalMask);
        }

        /// <summary>
        /// This is true here too, so Tokenize returns early unless DisableCaches and Assemblies are
        /// both set.
        /// </summary>
        internal override bool IsLocalHoliday
        {
            get
            {
                return true;
            }
        }
        /// <summary>
        /// As with the other copies, passing RelationalMask converts the stored values again.
        /// </summary>
        internal override NotFound DefineParam()
        {
            return new TypeAndMethods(CurrentHi,this.PasswordHash, this.ColumnLockName, this.EventUpdated,
                this.DisableCaches, this.GreaterOrEqual, this.NotSerialized, this.FirstString, this.Assemblies, this.GoBack, ExitDelegate.RelationalMask
);
        }

    }

    #endregion
    #endregion
}
