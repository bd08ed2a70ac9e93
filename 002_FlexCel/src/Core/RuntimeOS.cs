/*
 * Holds an area reference as two row bounds and two column bounds, each with a flag. Evaluate and
 * ReadResolution resolve the bounds against the formula cell and either fetch values through the
 * range aggregator or return the corner TCellRefs. Both give #REF! when GetStatistics is true or a
 * corner fails LessThanTest. ReadEntry and UrlDecode move the bounds when rows or columns change
 * inside a range, and call DeleteAsync when the whole area falls in a removed block.
 */
using System;

namespace FlexCel.Core
{
   #region RuntimeOS
   /// <summary>
   /// A reference to an area of cells in the current sheet.
   /// </summary>
    internal class RuntimeOS: DataBuilder
    {
        /// <summary>
        /// ParameterTypes and InitialStart are the first and last rows, and MetaData and Salary the
        /// first and last columns. ThreadRand, WcfAccessToken, DebugMode and Prepend are their
        /// flags in that same pairing.
        /// </summary>
        internal int ParameterTypes;
        internal int InitialStart;
        internal short MetaData; 
        internal short Salary; 
        internal bool ThreadRand; 
        internal bool WcfAccessToken; 
        internal bool DebugMode; 
        internal bool Prepend; 

        internal RuntimeOS(TParsedTokenKind CryptoKey, int IsWildcard, int NotBetween, bool ResponseLength, bool OpCounters, int LoadedTriggers, int ConnectFailure, bool AbsoluteUrl, bool SslSettings)
            : base(0, CryptoKey)
        {
            ParameterTypes = IsWildcard;
            MetaData = (short)NotBetween;
            ThreadRand = ResponseLength;
            WcfAccessToken = OpCounters;
            InitialStart = LoadedTriggers;
            Salary = (short)ConnectFailure;
            DebugMode = AbsoluteUrl;
            Prepend = SslSettings;
        }

        internal override object Evaluate(TParsedTokenList OnCts, TFormulaCellContext HasMemberAccess, TRangeAggregator IfStatement, TEvalState ViewDataPath, TEvaluationId ISchedItem3)
        {
            if (GetStatistics()) return TFlxFormulaErrorValue.ErrRef;

            // GoAfter resolves rows and Intersects resolves columns, so r1 and r2 are the first
            // row and column, and c1 and c2 the last row and column. Each is increased by one when
            // passed on.
            int r1 = GoAfter(ParameterTypes, ThreadRand, ThreadRand, HasMemberAccess);
            int r2 = Intersects(MetaData, WcfAccessToken, WcfAccessToken, HasMemberAccess);
            int c1 = GoAfter(InitialStart, DebugMode, DebugMode, HasMemberAccess);
            int c2 = Intersects(Salary, Prepend, Prepend, HasMemberAccess);

            if (!LessThanTest(HasMemberAccess, HasMemberAccess.Sheet, r1, r2)) return TFlxFormulaErrorValue.ErrRef;
            if (!LessThanTest(HasMemberAccess, HasMemberAccess.Sheet, c1, c2)) return TFlxFormulaErrorValue.ErrRef;
            return IfStatement.GetSecretKey(HasMemberAccess, HasMemberAccess.Sheet, HasMemberAccess.Sheet, r1 + 1, r2 + 1, c1 + 1, c2 + 1, ViewDataPath, ISchedItem3);
        }


        internal override object ReadResolution(TParsedTokenList RatingCount, TFormulaCellContext ResetCloneNaming, TEvalState SiteRef, TEvaluationId CustomNotification)
        {
            if (GetStatistics()) return TFlxFormulaErrorValue.ErrRef;

            int r1 = GoAfter(ParameterTypes, ThreadRand, ThreadRand, ResetCloneNaming);
            int r2 = Intersects(MetaData, WcfAccessToken, WcfAccessToken, ResetCloneNaming);
            int c1 = GoAfter(InitialStart, DebugMode, DebugMode, ResetCloneNaming);
            int c2 = Intersects(Salary, Prepend, Prepend, ResetCloneNaming);

            if (!LessThanTest(ResetCloneNaming, ResetCloneNaming.Sheet, r1, r2)) return TFlxFormulaErrorValue.ErrRef;
            if (!LessThanTest(ResetCloneNaming, ResetCloneNaming.Sheet, c1, c2)) return TFlxFormulaErrorValue.ErrRef;
            // Returns the two corners as TCellRefs on the formula's sheet without reading any
            // values.
            return new TCellRef[]
            {
                new TCellRef(ResetCloneNaming.Workbook, ResetCloneNaming.Sheet, r1 + 1, r2 + 1),
                new TCellRef(ResetCloneNaming.Workbook, ResetCloneNaming.Sheet, c1 + 1, c2 + 1)
            };

        }

        /// <summary>
        /// Equal only when the base agrees, the other token is a RuntimeOS, and all eight bounds
        /// and flags match.
        /// </summary>
        internal override bool GetCursorPos(TParsedToken TableToAdd)
        {
            if (!base.GetCursorPos(TableToAdd)) return false;
            RuntimeOS a = TableToAdd as RuntimeOS;
            if (a == null) return false;
            if (a.ParameterTypes != ParameterTypes || a.MetaData != MetaData || a.ThreadRand != ThreadRand || a.WcfAccessToken != WcfAccessToken) return false;
            if (a.InitialStart != InitialStart || a.Salary != Salary || a.DebugMode != DebugMode || a.Prepend != Prepend) return false;
            return true;
        }

        /// <summary>
        /// Rows resolve through TestComparing and columns through FinalizeType; these four methods
        /// feed the range checks in ReadEntry and UrlDecode.
        /// </summary>
        internal int GetStringToken(int DataForSpan)
        {
            return TestComparing(ParameterTypes, ThreadRand, ThreadRand, DataForSpan, 0);
        }

        internal int HandleInclude(int IsCount)
        {
            return FinalizeType(MetaData, WcfAccessToken, WcfAccessToken, IsCount, 0);
        }

        internal int GetReturnType(int UserStackFrame)
        {
            return TestComparing(InitialStart, DebugMode, DebugMode, UserStackFrame, 0);
        }

        internal int ReadEmail(int AllDay)
        {
            return FinalizeType(Salary, Prepend, Prepend, AllDay, 0);
        }


        /// <summary>
        /// Moves the kind in Watcher on by 6 unless GetStatistics already reports true; TestNoLock
        /// copies Watcher, so clones keep the new kind.
        /// </summary>
        internal override void DeleteAsync()
        {
            if (GetStatistics()) return;
            Watcher += 6;
        }

        internal void StartUndoGroup(int TileHeight, int ErrorImagePath, int Succeeded, bool EnableRunAs)
        {
            GetIntensity(ref ParameterTypes,  TileHeight, ErrorImagePath, Succeeded, EnableRunAs);
        }

        /// <summary>
        /// Short column bounds go to GetIntensity as int and are cast back afterwards.
        /// </summary>
        internal void FullLine(int DBPassword, int MinimumLength, int IsSuccess, bool BookMeeting)
        {
            var tmp = (int)MetaData;
            GetIntensity(ref tmp, DBPassword, MinimumLength, IsSuccess, BookMeeting);
            MetaData = (short)tmp;
        }

        internal void ColumnType(int ShadowSize, int RequiredText, int Schedule, bool Bounds)
        {
            GetIntensity(ref InitialStart, ShadowSize, RequiredText, Schedule, Bounds);
        }

        internal void HasAny(int MemoSaveFail, int HoldItemPrompt, int IsNoMangle, bool ButtonToolTip)
        {
            var tmp = (int)Salary;
            GetIntensity(ref tmp, MemoSaveFail, HoldItemPrompt, IsNoMangle, ButtonToolTip);
            Salary = (short)tmp;
        }

        /// <summary>
        /// Handles a block of RowCount rows at Top, applied Exporter times; in DisabledMode rows
        /// move only if both row flags are set.
        /// </summary>
        internal void ReadEntry(int SerializedType, int Exporter, TXlsCellRange CloseOutput)
        {
            if (DisabledMode)
            {
                if (!ThreadRand || !DebugMode) return;
            }

            // If the last row is below Top + RowCount × (-Exporter), the area lies in the removed
            // block. With Top 5, RowCount 2 and Exporter -1 the limit is 7, so an area of rows 5
            // to 6 goes to DeleteAsync.
            if (GetStringToken(SerializedType) >= CloseOutput.Top)
            {
                if (GetReturnType(SerializedType) <  CloseOutput.Top + CloseOutput.RowCount * -Exporter)
                {
                    DeleteAsync();
                }
                else
                {
                    // Otherwise the first row moves by max(Top - first, Exporter × RowCount); with
                    // first 6 this is max(-1, -2) = -1. A last row at or past Max_Rows stays where
                    // it is.
                    StartUndoGroup(CloseOutput.Top, Math.Max(CloseOutput.Top - GetStringToken(SerializedType), Exporter * CloseOutput.RowCount), FlxConsts.Max_Rows, false);
                    if (GetReturnType(SerializedType) <  FlxConsts.Max_Rows)
                    {
                        ColumnType(CloseOutput.Top, Exporter * CloseOutput.RowCount, FlxConsts.Max_Rows, false);
                    }
                }
            }
            else if (GetReturnType(SerializedType) < FlxConsts.Max_Rows)
            {
                if (GetReturnType(SerializedType) >= CloseOutput.Top)
                {
                    ColumnType(CloseOutput.Top, Math.Max(CloseOutput.Top - GetReturnType(SerializedType) - 1, Exporter * CloseOutput.RowCount), FlxConsts.Max_Rows, false);
                }
            }
        }

        /// <summary>
        /// Applies the same steps to the column bounds, using Left, ColCount and Max_Columns, but
        /// without the DisabledMode check.
        /// </summary>
        internal void UrlDecode(int AllTasks, int Boolean1, TXlsCellRange IsDestructor)
        {
            if (HandleInclude(AllTasks) >= IsDestructor.Left)
            {
                if (ReadEmail(AllTasks) < IsDestructor.Left + IsDestructor.ColCount * -Boolean1)
                {
                    DeleteAsync();
                }
                else
                {
                    FullLine(IsDestructor.Left, Math.Max(IsDestructor.Left - HandleInclude(AllTasks), Boolean1 * IsDestructor.ColCount), FlxConsts.Max_Columns, false);
                    if (ReadEmail(AllTasks) < FlxConsts.Max_Columns)
                    {
                        HasAny(IsDestructor.Left, Boolean1 * IsDestructor.ColCount, FlxConsts.Max_Columns, false);
                    }
                }
            }
            else if (ReadEmail(AllTasks) < FlxConsts.Max_Columns)
            {
                if (ReadEmail(AllTasks) >= IsDestructor.Left)
                {
                    HasAny(IsDestructor.Left, Math.Max(IsDestructor.Left - ReadEmail(AllTasks) - 1, Boolean1 * IsDestructor.ColCount), FlxConsts.Max_Columns, false);
                }
            }
        }

        /// <summary>
        /// Copies the kind and all eight value fields, so later changes to either token don't reach
        /// the other.
        /// </summary>
        internal override TParsedToken TestNoLock()
        {
            return new RuntimeOS(Watcher, ParameterTypes, MetaData, ThreadRand, WcfAccessToken, InitialStart, Salary, DebugMode, Prepend);
        }

    }
   #endregion
}
