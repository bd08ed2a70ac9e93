/*
 * Searches the first row of a range or array and returns the value at the matched column from the
 * row given by the index. With the match flag false it scans linearly (GetCode over cells,
 * GzipEchoValue over arrays) in Wildcard mode. With the flag true it binary-searches (Orientation,
 * ToBigInteger) and, in ExactOrSmaller mode, falls back to the element just before where the value
 * would be inserted. Each search takes a Func<int, object>, AcquireReader or GetFullText, that
 * turns the found column into the result; mode, direction and default come in as parameters.
 */
using System;

namespace FlexCel.Core 
{
	#region HLookup
    internal class ThreeExtension: ScriptPack
	{
        #region Constructors
        internal ThreeExtension(int Succeed, TParsedTokenKind LogLevel, TFunctionAndCache Birthday)
			: base(Succeed, LogLevel, Birthday)
		{
        }
        #endregion

        #region Private
        /// <summary>
        /// Reads row IntValue + IsAddOn - 1 at the matched column, so index 1 is the top row
        /// itself. With top row 3 and bottom row 5, index 4 would need row 6 and gives ErrRef.
        /// </summary>
        [return: Alias("TFormulaValue")]
        private static object AcquireReader(ExcelFile IsArbiter, int IoTHubDeviceId, int IntValue, int Int32Property, int IsAddOn, TEvalState ExceptionRef, TEvaluationId HttpBadGateway, int InQueryString)
        {
            if (IntValue + IsAddOn - 1 > Int32Property) return TFlxFormulaErrorValue.ErrRef;
            return IsArbiter.Adjust(IoTHubDeviceId, IntValue + IsAddOn - 1, InQueryString, -1, ExceptionRef, HttpBadGateway);
        }

        /// <summary>
        /// HasCreatorMaps is a 1-based row index, so 1 returns the searched row; values below 1 or
        /// past the array's row count give ErrRef.
        /// </summary>
        public static object GetFullText(object[,] Conventions, int HasCreatorMaps, int XamlSource)
        {
            if (HasCreatorMaps - 1 >= Conventions.GetLength(0) || HasCreatorMaps - 1 < 0) return TFlxFormulaErrorValue.ErrRef;
            return Conventions[HasCreatorMaps - 1, XamlSource];
        }

        /// <summary>
        /// Forward linear search in Wildcard mode: ScheduleTimer keeps no candidate, so a miss
        /// returns ErrNA.
        /// </summary>
        protected override object ReflectCoord(ExcelFile AppDomainID, int ProgressSpeed, int TypeIsArray, int AddressExample, int DownloadPath, int TypeUri, object IsGuid, int HasStackTrace, TEvalState UpdatedTime, TEvaluationId Initializer)
        {
            return GetCode(AppDomainID, ProgressSpeed, TypeIsArray, AddressExample, DownloadPath, TypeUri, IsGuid, UpdatedTime, Initializer, false, TLookupMatchMode.Wildcard, TFlxFormulaErrorValue.ErrNA, delegate(int JumpOrigins)
            {
                return AcquireReader(AppDomainID, ProgressSpeed, TypeIsArray, DownloadPath, HasStackTrace, UpdatedTime, Initializer, JumpOrigins);
            });
        }

        /// <summary>
        /// Scans row SmtpPort between columns CorDebug and TheImage, visiting only the positions
        /// that ColToIndex and ColFromIndex report. A jump between consecutive reported columns is
        /// tested as one gap cell. Corlib scans right to left. The result is Extract of the first
        /// match, else Extract of the fallback kept in the Exact modes, else Briefcase.
        /// </summary>
        public static object GetCode(ExcelFile TaskQueue, int ButtonWidget, int SmtpPort, int CorDebug, int NoOptimization, int TheImage, object Readers, TEvalState DisabledMode, TEvaluationId Distinct, bool Corlib, TLookupMatchMode LabelIndent, object Briefcase, Func<int, object> Extract)
        {
            object Surrogate = TParsedToken.ReadFile(Readers, TaskQueue.OptionsDates1904);

            int FirstI = 0;
            int LastI = 0;
            TParsedToken.SendRunnerPage(ref FirstI, ref LastI, ref SmtpPort, ref CorDebug, ref NoOptimization, ref TheImage);

            int StartI = TaskQueue.ColToIndex(ButtonWidget, SmtpPort, CorDebug);
            int EndI = TaskQueue.ColToIndex(ButtonWidget, SmtpPort, TheImage);

            if (Corlib) StartI--;
            object RetVal = null;
            int Result = -1;
            bool Found = false;
            // MinMax is the last column visited, seeded one step outside the range so that the
            // first expected column is the range's edge.
            int MinMax = Corlib ? TheImage + 1 : CorDebug - 1; //Min for max, max for min.

            for (int i = StartI; i <= EndI; i++)
            {
                // In reverse mode positions run from EndI down to StartI, which was lowered by one
                // above so the walk reaches one position further.
                int Idx = Corlib ? StartI + EndI - i : i;
                int Index = TaskQueue.ColFromIndex(ButtonWidget, SmtpPort, Idx);

                int CurrentMinMax = Corlib ? MinMax - 1 : MinMax + 1;
                // A reported column other than the next expected one, or an Index of 0, leaves the
                // expected column CurrentMinMax to be tested on its own first, if it lies inside
                // the range.
                if (Index == 0 || Index != CurrentMinMax)
                {
                    if (Corlib)
                    {
                        int MaximumIndex = Index < CurrentMinMax ? CurrentMinMax : Index;
                        if (MaximumIndex < CorDebug) break;
                        if (MaximumIndex > TheImage) continue;
                    }
                    else
                    {
                        int MinimumIndex = Index == 0 || Index > CurrentMinMax ? CurrentMinMax : Index;
                        if (MinimumIndex < CorDebug) continue;
                        if (MinimumIndex > TheImage) break;
                    }

                    // After one gap cell has read as null, later gaps are not read again.
                    if (!Found)
                    {
                        //similarly to exact matches, empty cells and error cells bodered the compare, so just forget about them.
                        object Local1 = TParsedToken.ReadFile(TaskQueue.Adjust(ButtonWidget, SmtpPort, CurrentMinMax, -1, DisabledMode, Distinct), TaskQueue.OptionsDates1904);

                        if (ScriptPack.IsReferenced(Local1, Surrogate, LabelIndent == TLookupMatchMode.Wildcard))
                        {
                            return Extract(CurrentMinMax);
                        }
                        else
                        {
                            RetVal = ScriptPack.ScheduleTimer(LabelIndent, RetVal, Local1, Surrogate, ref Result, CurrentMinMax);
                            if (Local1 == null) Found = true;
                        }
                    }

                    // Index 0 carries no column, so the loop moves on without updating MinMax.
                    if (Index == 0) continue;
                }

                // MinMax is updated before the bounds test, so a column outside the range still
                // sets the next expected column.
                MinMax = Index;

                if (Corlib)
                {
                    if (Index > TheImage) continue;
                    if (Index < CorDebug) break;
                }
                else
                {
                    if (Index < CorDebug) continue;
                    if (Index > TheImage) break;
                }

                // Unlike the gap read, this passes the position Idx to Adjust instead of -1.
                object Local2 = TParsedToken.ReadFile(TaskQueue.Adjust(ButtonWidget, SmtpPort, Index, Idx, DisabledMode, Distinct), TaskQueue.OptionsDates1904);

                if (ScriptPack.IsReferenced(Local2, Surrogate, LabelIndent == TLookupMatchMode.Wildcard))
                {
                    return Extract(Index);
                }
                RetVal = ScriptPack.ScheduleTimer(LabelIndent, RetVal, Local2, Surrogate, ref Result, Index);
            }

            // The fallback index counts only in the two Exact modes; in Wildcard a miss always
            // ends in Briefcase.
            if (Result != -1 && (LabelIndent == TLookupMatchMode.ExactOrLarger || LabelIndent == TLookupMatchMode.ExactOrSmaller)) return Extract(Result);

            return Briefcase;
        }

        /// <summary>
        /// Forward linear search over an array in Wildcard mode, returning row ControlName of the
        /// matched column.
        /// </summary>
        protected override object GetAll(object[,] PathAndQuery, object InvokeMethod, int ControlName, bool IsGroupJoin)
        {
            return GzipEchoValue(PathAndQuery, InvokeMethod, IsGroupJoin, false, TLookupMatchMode.Wildcard, TFlxFormulaErrorValue.ErrNA, delegate(int AskForDuration)
            {
                return GetFullText(PathAndQuery, ControlName, AskForDuration);
            });
        }

        /// <summary>
        /// Scans row 0 of Secondaries, from the last column when AllTasks is set, and returns
        /// Sensors of the first matching column. On a miss it returns the ScheduleTimer fallback in
        /// the Exact modes, otherwise MessageLength.
        /// </summary>
        public static object GzipEchoValue(object[,] Secondaries, object KeyName, bool NumberReturned, bool AllTasks, TLookupMatchMode TheItems, object MessageLength, Func<int, object> Sensors)
        {
            object Surrogate = TParsedToken.ReadFile(KeyName, NumberReturned);

            int NumPrimaries = Secondaries.GetLength(1);

            object RetVal = null;
            int Result = -1;
            for (int i = 0; i < NumPrimaries; i++)
            {
                int Idx = AllTasks ? NumPrimaries - i - 1 : i;
                //similarly to exact matches, empty cells and error cells bodered the compare, so just forget about them.

                object Local1 = TParsedToken.ReadFile(Secondaries[0, Idx], NumberReturned);


                if (ScriptPack.IsReferenced(Local1, Surrogate, TheItems == TLookupMatchMode.Wildcard))
                {
                    return Sensors(Idx);
                }
                else
                {
                    RetVal = ScriptPack.ScheduleTimer(TheItems, RetVal, Local1, Surrogate, ref Result, Idx);
                }
            }


            if (Result != -1 && (TheItems == TLookupMatchMode.ExactOrLarger || TheItems == TLookupMatchMode.ExactOrSmaller)) return Sensors(Result);
            return MessageLength;
        }

        /// <summary>
        /// Ascending binary search over cells in ExactOrSmaller mode; ties resolve toward the
        /// rightmost equal column, because TextEditor is passed as true.
        /// </summary>
        protected override object TestIsEm(ExcelFile TargetElement, int ActiveElements, int TrimWhiteSpace, int ToolBar, int DispatchIntent, int ArgTypes, object DatePlaced, int CorProcess, TEvalState LeaseId, TEvaluationId SomeInt)
        {
            return IsAllUpperCase(TargetElement, ActiveElements, TrimWhiteSpace, ToolBar, DispatchIntent, ArgTypes, DatePlaced, LeaseId, SomeInt, false, true, TLookupMatchMode.ExactOrSmaller, TFlxFormulaErrorValue.ErrNA,
                delegate(int WindowTitle)
                {
                    return AcquireReader(TargetElement, ActiveElements, TrimWhiteSpace, DispatchIntent, CorProcess, LeaseId, SomeInt, WindowTitle);
                });
        }

        /// <summary>
        /// Wildcard cannot be binary-searched and gives ErrValue. The column edges go in twice:
        /// once as the search window, which the recursion narrows, and once as DeviceId and
        /// ContinueKind, the fixed edges used for tie extension and the final range check.
        /// </summary>
        public static object IsAllUpperCase(ExcelFile IsLastPage, int IndexLocals, int PasswordHash, int AString, int ResourceLoader, int Decimal2, object TotalTime, TEvalState AccelGroup, TEvaluationId CleanShutdown, bool IndentString, bool TextEditor, TLookupMatchMode TrueExpr, object Folders, Func<int, object> QueryUrl)
        {
            if (TrueExpr == TLookupMatchMode.Wildcard) return TFlxFormulaErrorValue.ErrValue;

            object Surrogate = TParsedToken.ReadFile(TotalTime, IsLastPage.OptionsDates1904);

            int Row0 = 0;
            int Row1 = 0;
            TParsedToken.SendRunnerPage(ref Row0, ref Row1, ref PasswordHash, ref AString, ref ResourceLoader, ref Decimal2);
            bool Found; //not needed, if not found it will return after the first if.
            return Orientation(IsLastPage, IndexLocals, PasswordHash, AString, ResourceLoader, Decimal2, Surrogate, AccelGroup, CleanShutdown, IndentString, TextEditor, TrueExpr, Folders, out Found, QueryUrl, AString, Decimal2);
        }

        /// <summary>
        /// Binary search over columns LogOnType to Inline of row PaintBrushes: with LogOnType 2 and
        /// Inline 6, Size is 5 and the first probe, mid 2, is column 4. An incomparable probe
        /// splits the search. The part right of it is tried first and kept only if RouteUrl is
        /// true; otherwise the part left of it is searched, ending at column LogOnType + mid - 1.
        /// </summary>
        private static object Orientation(ExcelFile IsInDesignTime, int QueueCount, int PaintBrushes, int LogOnType, int JobFactory, int Inline, object UsingStatement, TEvalState PictureUrl, TEvaluationId IsCompound, bool IndentCaseBody, bool TokenNotFound, TLookupMatchMode AspectRatio, object SetupState, out bool RouteUrl, Func<int, object> ChildrenTokens, int DeviceId, int ContinueKind)
        {
            int Size = Inline - LogOnType + 1;
            int min = 0;
            int max = Size;

            while (min < max)
            {
                int mid = (min + max) / 2;

                object val = IsInDesignTime.Adjust(QueueCount, PaintBrushes, LogOnType + mid, -1, PictureUrl, IsCompound);
                TFlxFormulaErrorValue LocalError = TFlxFormulaErrorValue.ErrNA;
                // A null cell skips IsSame, so LocalError stays ErrNA and the cell is handled like
                // an incomparable one.
                int CompareResult = val == null ? 0 : TParsedToken.IsSame(TParsedToken.ReadFile(val, IsInDesignTime.OptionsDates1904), UsingStatement, out LocalError);

                if (LocalError != NoErrorValue)
                {
                    object t2 = Orientation(IsInDesignTime, QueueCount, PaintBrushes, LogOnType + mid + 1, JobFactory, Inline, UsingStatement, PictureUrl, IsCompound, IndentCaseBody, TokenNotFound, AspectRatio, SetupState, out RouteUrl, ChildrenTokens, DeviceId, ContinueKind);
                    if (RouteUrl) return t2;
                    
                    return Orientation(IsInDesignTime, QueueCount, PaintBrushes, LogOnType, JobFactory, LogOnType + mid - 1, UsingStatement, PictureUrl, IsCompound, IndentCaseBody, TokenNotFound, AspectRatio, SetupState, out RouteUrl, ChildrenTokens, DeviceId, ContinueKind);
                }

                int SignedResult = CompareResult;
                // IndentCaseBody flips the sign so that a descending row is searched with the same
                // steps.
                if (IndentCaseBody) SignedResult *= -1;
                if (SignedResult < 0) //most likely
                {
                    min = mid + 1;
                }
                else if (SignedResult == 0) //will likely find only one exact match if searching earlier or later is implemented.
                {
                    RouteUrl = true;
                    // On an exact hit AsUInt64 walks across neighbouring equal cells, toward
                    // higher columns when TokenNotFound or IndentCaseBody is set, and the
                    // outermost one is returned.
                    return ChildrenTokens(AsUInt64(UsingStatement, IsInDesignTime, QueueCount, PaintBrushes, DeviceId, ContinueKind, LogOnType + mid, TokenNotFound || IndentCaseBody, PictureUrl, IsCompound));
                }
                else
                {
                    max = mid;
                }
            }


            //If we reached here then not found
            if (AspectRatio == 0)
            {
                RouteUrl = false;
                return SetupState;
            }

            // Here min is where the value would be inserted. ExactOrSmaller on ascending data, or
            // ExactOrLarger on descending data, falls back to the column before it; a mode equal
            // to 0 has already returned SetupState.
            if (AspectRatio == TLookupMatchMode.ExactOrSmaller && !IndentCaseBody || AspectRatio == TLookupMatchMode.ExactOrLarger & IndentCaseBody) min--;

            // RouteUrl comes from the range check alone, so it is true here even when the cell
            // test below fails and SetupState is returned.
            RouteUrl = !(min < 0 || LogOnType + min > ContinueKind);
            if (RouteUrl)
            {
                object val = IsInDesignTime.Adjust(QueueCount, PaintBrushes, LogOnType + min, -1, PictureUrl, IsCompound);
                // A null fallback cell is accepted only in ExactOrLarger mode and only when
                // TokenNotFound is false.
                if (TParsedToken.BuildPath(val, UsingStatement) || ((val == null && !TokenNotFound) && AspectRatio == TLookupMatchMode.ExactOrLarger)) return ChildrenTokens(LogOnType + min);
            }
            return SetupState;
        }

        /// <summary>
        /// Walks from the matched column ImageFormats toward CompletionList (Temperature set) or
        /// SecurePassword, skipping null and error cells, and returns the last column still equal
        /// to Topics. With equal values at columns 4 and 6, column 5 empty and a different value at
        /// 7, a walk up from 4 returns 6.
        /// </summary>
        private static int AsUInt64(object Topics, ExcelFile CustomErrors, int DBDatabase, int CaseToken, int SecurePassword, int CompletionList, int ImageFormats, bool Temperature, TEvalState IsShutdown, TEvaluationId Reputation)
        {
            if (Temperature) //search bigger
            {
                int ret = ImageFormats;
                while (ImageFormats < CompletionList)
                {
                    ImageFormats++;
                    object val = CustomErrors.Adjust(DBDatabase, CaseToken, ImageFormats, -1, IsShutdown, Reputation);
                    if (val == null || val is TFlxFormulaErrorValue) continue;
                    if (!ScriptPack.IsReferenced(val, Topics, false)) break;
                    ret = ImageFormats;
                }
                return ret;
            }


            int ret2 = ImageFormats;
            while (ImageFormats > SecurePassword)
            {
                ImageFormats--;
                object val = CustomErrors.Adjust(DBDatabase, CaseToken, ImageFormats, -1, IsShutdown, Reputation);
                if (val == null || val is TFlxFormulaErrorValue) continue;
                if (!ScriptPack.IsReferenced(val, Topics, false)) break;
                ret2 = ImageFormats;
            }
            return ret2;
        }

        /// <summary>
        /// Ascending binary search over an array in ExactOrSmaller mode, ties toward the rightmost
        /// column, result from row BrushWidth.
        /// </summary>
        protected override object WriteEndObject(object[,] TokenLength, object FlipVertical, int BrushWidth, bool TenantName)
        {
            return OneWay(TokenLength, FlipVertical, TenantName, false, true, TLookupMatchMode.ExactOrSmaller, TFlxFormulaErrorValue.ErrNA, delegate(int IsCacheValid)
            {
                return GetFullText(TokenLength, BrushWidth, IsCacheValid);
            });
        }

        /// <summary>
        /// Searches row 0 over columns 0 up to GetLength(1), exclusive; Wildcard mode gives
        /// ErrValue.
        /// </summary>
        public static object OneWay(object[,] Response, object NullableDate, bool Symmetry, bool HeaderView, bool FloatRect, TLookupMatchMode NameCache, object LocalInfo, Func<int, object> SourceFilePath)
        {
            if (NameCache == TLookupMatchMode.Wildcard) return TFlxFormulaErrorValue.ErrValue;
            object Surrogate = TParsedToken.ReadFile(NullableDate, Symmetry);

            bool Found;
            return ToBigInteger(Response, 0, Response.GetLength(1), Surrogate, HeaderView, FloatRect, NameCache, LocalInfo, out Found, Symmetry, SourceFilePath);
        }

        /// <summary>
        /// Same steps as Orientation, but on array row 0 with the end column ChildObject exclusive.
        /// After an incomparable middle column the part right of mid is searched first.
        /// </summary>
        public static object ToBigInteger(object[,] TheInt2, int ConfigPath, int ChildObject, object Verified, bool ControlWorkQ, bool HttpResponse, TLookupMatchMode SkillIds, object Members, out bool ParamType, bool CorModule, Func<int, object> ProfileValues)
        {
            while (ConfigPath < ChildObject)
            {
                int mid = (ConfigPath + ChildObject) / 2;

                TFlxFormulaErrorValue LocalError;
                int CompareResult = TParsedToken.IsSame(TParsedToken.ReadFile(TheInt2[0, mid], CorModule), Verified, out LocalError);
                if (LocalError != NoErrorValue)
                {
                    object t2 = ToBigInteger(TheInt2, mid + 1, ChildObject, Verified, ControlWorkQ, HttpResponse, SkillIds, Members, out ParamType, CorModule, ProfileValues);
                    if (ParamType) return t2;
                    // After an incomparable middle element the left retry searches up to mid,
                    // exclusive, so column mid - 1 is still searched.
                    return ToBigInteger(TheInt2, ConfigPath, mid, Verified, ControlWorkQ, HttpResponse, SkillIds, Members, out ParamType, CorModule, ProfileValues);
                }

                int SignedResult = CompareResult;
                if (ControlWorkQ) SignedResult = -SignedResult;
                if (SignedResult < 0) ConfigPath = mid + 1;
                else if (SignedResult == 0)
                {
                    ParamType = true;
                    return ProfileValues(GetArrayRank(TheInt2, Verified, mid, HttpResponse || ControlWorkQ));
                } 
                else ChildObject = mid;
            }


            //If we reached here then not found
            if (SkillIds == 0)
            {
                ParamType = false;
                return Members;
            }

            // With ConfigPath as the insertion point, ExactOrSmaller ascending or ExactOrLarger
            // descending steps back one column, so an insertion point of 3 falls back to column 2.
            if (SkillIds == TLookupMatchMode.ExactOrSmaller && !ControlWorkQ || SkillIds == TLookupMatchMode.ExactOrLarger && ControlWorkQ) ConfigPath--;
            ParamType = !(ConfigPath < 0 || ConfigPath >= TheInt2.GetLength(1));
            if (ParamType)
            {
                object val = TheInt2[0, ConfigPath];
                // Only a proper match keeps a caller from searching the left part.
                ParamType = TParsedToken.BuildPath(val, Verified);
                // A null cell is returned only in ExactOrLarger mode when HttpResponse is false;
                // ParamType stays false then, so a caller that split at an incomparable cell still
                // searches the left part.
                if (TParsedToken.BuildPath(val, Verified) || (val == null && !HttpResponse && SkillIds == TLookupMatchMode.ExactOrLarger)) return ProfileValues(ConfigPath);
            }
            return Members;
        }



        /// <summary>
        /// Array form of AsUInt64, bounded by columns 0 and GetLength(1) - 1 of row 0, with the
        /// same skipping of null and error cells.
        /// </summary>
        private static int GetArrayRank(object[,] ILOffset, object Interactivity, int TextForeground, bool ConstructorMap)
        {
            if (ConstructorMap) //search bigger
            {
                int ret = TextForeground;
                while (TextForeground < ILOffset.GetLength(1) - 1)
                {
                    TextForeground++;
                    object val = ILOffset[0, TextForeground];
                    if (val == null || val is TFlxFormulaErrorValue) continue;
                    if (!ScriptPack.IsReferenced(val, Interactivity, false)) break;
                    ret = TextForeground;
                }
                return ret;
            }


            int ret2 = TextForeground;
            while (TextForeground > 0)
            {
                TextForeground--;
                object val = ILOffset[0, TextForeground];
                if (val == null || val is TFlxFormulaErrorValue) continue;
                if (!ScriptPack.IsReferenced(val, Interactivity, false)) break;
                ret2 = TextForeground;
            }
            return ret2;
        }

        #endregion
    }
	#endregion
}
