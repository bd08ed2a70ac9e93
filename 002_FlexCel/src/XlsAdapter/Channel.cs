/*
 * Static helpers that act on token sequences held by a BaseClass. Two entry points delegate to
 * BinaryRead on a fresh OrderPlaced, two predicates scan for certain token kinds, and several
 * walkers either apply per-token actions or pass the whole sequence to a DateAuto or WriteResult
 * through SetPEBytes. Every walker uses the same steps: NextResult starts the walk, PostTaskAsync
 * ends it, and VerifyBlobMD5 yields the current token, whose TenantName picks the case. The two
 * predicates save a value from Collect and restore it in finally, while PrintByteArray, EmptyLine
 * and SetWindowPos do not. SetAliases and Unload reject sequences whose Markers exceed
 * FlxConsts.Max_FormulaLen97_2003 before encoding them with MakeUrl.
 */
using System;
using FlexCel.Core;
using Buffer = System.Buffer;

namespace FlexCel.XlsAdapter
{
	internal static class Channel
	{


        /// <summary>
        /// Delegates to BinaryRead on a new OrderPlaced for each call. It passes false in the flag
        /// just before ArrayIndex, which is what separates it from LoadMaps, and returns both out
        /// flags to the caller.
        /// </summary>
        public static BaseClass Upload(IndexMap ReflectionEx, int ValuePlusOne, int Statuses, byte[] CastTypeToken, int NeedTime, int ExtraParam,
            bool AutoFlush, EmailAdapter ArrayIndex, out bool ReadPreference, out bool DataSubtypeId)
        {
            OrderPlaced RecordLoader = new OrderPlaced();
            return RecordLoader.BinaryRead(ReflectionEx, ValuePlusOne, Statuses, CastTypeToken, NeedTime, ExtraParam, AutoFlush, out ReadPreference, out DataSubtypeId, false, ArrayIndex);
        }
        /// <summary>
        /// Same call as Upload but with that flag set to true. The two out flags are discarded, so
        /// callers get only the resulting BaseClass.
        /// </summary>
        internal static BaseClass LoadMaps(IndexMap Predecessor, int DownloadedPath, int TheInt1, byte[] SizeLimit, int CanThrow, int IsConstant,
            bool DependencyType, EmailAdapter TopFrames)
        {
            OrderPlaced RecordLoader = new OrderPlaced();
            return RecordLoader.BinaryRead(Predecessor, DownloadedPath, TheInt1, SizeLimit, CanThrow, IsConstant, DependencyType, out bool indValue, out bool notUsed, true, TopFrames);
        }


        
        /// <summary>
        /// Returns true at the first NoEdit, Navigator or TextWithId token. GotoStatements counts
        /// only when SerializeJson is true, and an empty sequence returns false.
        /// </summary>
        internal static bool OnPreRender(BaseClass ILOffset, bool SerializeJson)
		{
			// Saved before the walk and handed back in finally, so it is restored on the early
			// return from inside the loop as well as on an exception.
			int IReadControl = ILOffset.Collect();
			try
			{
				ILOffset.NextResult();
				while(!ILOffset.PostTaskAsync())
				{
					switch(ILOffset.VerifyBlobMD5().TenantName)
					{
                        case SortHelpers.NoEdit:
                        case SortHelpers.Navigator:
                        case SortHelpers.TextWithId: return true;
                        case SortHelpers.GotoStatements: if (SerializeJson) return true; break;
					}
				}
			}
			finally
			{
				ILOffset.TryMoveToAnyOf(IReadControl);
			}
			return false;
		}

		/// <summary>
		/// Returns true for the first NoEdit, Navigator or TextWithId token whose Endpoints value
		/// RequestCount.WithFallback rejects. With a null RequestCount it scans everything and
		/// returns false.
		/// </summary>
		internal static bool AsOctal(BaseClass Sprites, ValueResolver RequestCount)
		{
			int Wr = Sprites.Collect();
			try
			{
				Sprites.NextResult();
				while(!Sprites.PostTaskAsync())
				{
					CheckIdWindow a = Sprites.VerifyBlobMD5();
					switch(a.TenantName)
					{
                        case SortHelpers.NoEdit:
                        case SortHelpers.Navigator:
                        case SortHelpers.TextWithId:
							if (RequestCount != null && !RequestCount.WithFallback(a.Endpoints)) return true;
							break;
					}
				}
			}
			finally
			{
				Sprites.TryMoveToAnyOf(Wr);
			}
			return false;
		}

        /// <summary>
        /// The third SetPEBytes argument is true only when OffsetComparer equals BoolObjN on the
        /// CreateBug; GetProcessId and ReplaceChar2 use the same comparison.
        /// </summary>
        internal static void OutputJson1(BaseClass ClientApp, TXlsCellRange AuthorAge, int HasParams, int IsBound, int DuplicateLayer, int EmailList,
            int IsAttribute, int MenuCategory, CreateBug CanTimeout, bool IsInReplace, PropertyChain TestMember)
        {
            DateAuto SridList = new DateAuto(AuthorAge, DuplicateLayer, EmailList, IsAttribute, MenuCategory, CanTimeout, false, IsInReplace, HasParams, IsBound, TestMember);
            SridList.SetPEBytes(CanTimeout.WriteConcern, ClientApp, CanTimeout.OffsetComparer == CanTimeout.BoolObjN);
        }
        internal static void GetProcessId(BaseClass Changed, TXlsCellRange WhileToken, int PrevTokenKind, int Lastname, int PathAndQuery,
            int ShowPrevious, CreateBug RequestedUrl, PropertyChain MetaObject)
        {
            WriteResult SridList = new WriteResult(WhileToken, PrevTokenKind, Lastname, PathAndQuery, ShowPrevious, RequestedUrl, MetaObject);
            SridList.SetPEBytes(RequestedUrl.WriteConcern, Changed, RequestedUrl.OffsetComparer == RequestedUrl.BoolObjN);
        }
        internal static void ReplaceChar2(BaseClass DigitsValue, CreateBug ExitKindToken)
        {
            // Builds a DateAuto with the range (0, 0, -1, -1), all offsets zero and no
            // PropertyChain. Both boolean flags are true, whereas OutputJson1 passes false for the
            // first one.
            DateAuto SridList = new DateAuto(new TXlsCellRange(0, 0, -1, -1), 0, 0, 0, 0, ExitKindToken, true, true, 0, 0, null);
            SridList.SetPEBytes(ExitKindToken.WriteConcern, DigitsValue, ExitKindToken.OffsetComparer == ExitKindToken.BoolObjN);
        }
        /// <summary>
        /// Walks every token without saving the position, so the sequence is left at its end.
        /// Evaluator tokens are handled inline; every other token goes through TestSlaveOk and then
        /// ToPerson, in that order.
        /// </summary>
        internal static void PrintByteArray(BaseClass ValueToCompare, UsageProcessor ReverseOrder)
        {
            ValueToCompare.NextResult();
            while (!ValueToCompare.PostTaskAsync())
            {
                CheckIdWindow a = ValueToCompare.VerifyBlobMD5();
                if (a is Evaluator EvalToken)
                {
                    if (EvalToken.IsGeneral().RefCount)
                    {
                        // A negative index from TimeInsert means FindUser is not called.
                        int Index = ReverseOrder.DocA2.TimeInsert(-1, EvalToken.IsGeneral().IsVirtual);
                        if (Index >= 0) ReverseOrder.FindUser(Index);
                    }
                }
                else
                {
                    TestSlaveOk(ReverseOrder, a);
                    ToPerson(ValueToCompare, ReverseOrder, a);
                }
            }
        }
        /// <summary>
        /// Acts only on LatLng tokens. A negative Endpoints skips the WithFallback check, while a
        /// non-negative one must pass it. Nothing is done when SignInPrompt is set.
        /// </summary>
        private static void ToPerson(BaseClass SortDirection, UsageProcessor MinifyOutput, CheckIdWindow IsRetargetable)
        {
            if (!(IsRetargetable is LatLng NameToken)) return;
            if (NameToken.Endpoints >= 0 && !MinifyOutput.StreamAndCsv.WithFallback(NameToken.Endpoints)) return;
            if (!MinifyOutput.SignInPrompt) WriteUInt16(SortDirection, NameToken, MinifyOutput);
        }
        /// <summary>
        /// Returns early for a null or empty NewProxy, or when AddTool yields an index of zero or
        /// more. Only a negative result leads to SkipWhitespace on the sequence.
        /// </summary>
        private static void WriteUInt16(BaseClass Truncated, LatLng InlineElement, UsageProcessor DivisibleBy)
        {
            string ID;
            ID = InlineElement.NewProxy;
            if (string.IsNullOrEmpty(ID)) return;

            if (DivisibleBy.DocA2.RootDirectory.Validators.AddTool(ID) >= 0) return;

            Truncated.SkipWhitespace();
        }
        /// <summary>
        /// Acts only on ColorFunction tokens, and the WithFallback filter applies to TextWithId
        /// tokens alone. SignInPrompt chooses between RemoveTrigger, which adjusts DefaultLocale,
        /// and HashStream.
        /// </summary>
        private static void TestSlaveOk(UsageProcessor DownloadPath, CheckIdWindow ItemBox)
        {
            if (!(ItemBox is ColorFunction RefToken)) return;
            if (RefToken.TenantName == SortHelpers.TextWithId && !DownloadPath.StreamAndCsv.WithFallback(RefToken.Endpoints)) return;


            if (DownloadPath.SignInPrompt) RemoveTrigger(RefToken, DownloadPath);
            else HashStream(RefToken, DownloadPath);
        }

        /// <summary>
        /// DefaultLocale is one-based. For DefaultLocale 5 the index is 4; if TestCommon(4) returns
        /// 2, the index becomes 2 and DefaultLocale is written back as 3. An out-of-range index or
        /// a zero result leaves DefaultLocale unchanged.
        /// </summary>
        private static void RemoveTrigger(ColorFunction Myself, UsageProcessor DeviceInfo)
        {
            int FindUser = Myself.DefaultLocale - 1;
            if (FindUser < 0 || FindUser >= DeviceInfo.MaximumAge) return;

            int Indent = DeviceInfo.TestCommon(FindUser);
            if (Indent == 0) return;

            FindUser -= Indent;
            Myself.DefaultLocale = FindUser + 1;
        }

        private static void HashStream(ColorFunction WebRootUrl, UsageProcessor FakeContainer)
        {
            int FindUser = WebRootUrl.DefaultLocale - 1;
            if (FindUser < 0 || FindUser >= FakeContainer.MaximumAge) return;

            // When InvokeCompiler returns true for the index, neither FindUser nor GetArgs runs.
            if (FakeContainer.InvokeCompiler(FindUser)) return;

            // FindUser runs before GetArgs is called on the same DocA2 entry.
            FakeContainer.FindUser(FindUser);
            FakeContainer.DocA2[FindUser].GetArgs(FakeContainer);
        }

        /// <summary>
        /// Calls Scavenge with the same three arguments for each NoEdit or Navigator token and
        /// passes over every other kind.
        /// </summary>
        internal static void EmptyLine(BaseClass Assistant, int IsNLogPresent, int Values2, ReaderChain CommandMode)
        {
            Assistant.NextResult();
            while (!Assistant.PostTaskAsync())
            {
                switch (Assistant.VerifyBlobMD5().TenantName)
                {
                    case SortHelpers.NoEdit:
                    case SortHelpers.Navigator:
                        Assistant.Scavenge(IsNLogPresent, Values2, CommandMode);
                        break;
                    default:
                        continue;
                }
            }
        }


        /// <summary>
        /// Same loop as EmptyLine but calls SetUnchecked, and it also covers BufferIndex and
        /// DataSet tokens.
        /// </summary>
        internal static void SetWindowPos(BaseClass Difference, int PrivateSetter, int UrlData, ReaderChain NewReference)
        {
            Difference.NextResult();
            while (!Difference.PostTaskAsync())
            {
                switch (Difference.VerifyBlobMD5().TenantName)
                {
                    case SortHelpers.NoEdit:
                    case SortHelpers.Navigator:
                    case SortHelpers.BufferIndex:
                    case SortHelpers.DataSet:
                        Difference.SetUnchecked(PrivateSetter, UrlData, NewReference);
                        break;

                    default:
                        continue;
                }
            }
        }




        /// <summary>
        /// Returns the length of the array that MakeUrl builds with no IndexMap. Sequences that are
        /// too long are first rejected with ErrFormulaTooLong.
        /// </summary>
        internal static int SetAliases(BaseClass InputProperty, SimpleJob1 IsEmptyChanged)
        {
            if (InputProperty.Markers > FlxConsts.Max_FormulaLen97_2003) FlxMessages.ThrowException(FlxErr.ErrFormulaTooLong, ProactiveState.CutRange(InputProperty, 0, 0, null, FlexCel.Core.BotServices.OverlayStatic));
            return CharacterInput.MakeUrl(null, InputProperty, IsEmptyChanged, out _).Length;
        }

        internal static void Unload(IndexMap RankCode, MessageOpcode AppliesTo, SimpleJob1 BookName, BaseClass ValueDouble, bool AnyElement)
        {
            if (ValueDouble.Markers > FlxConsts.Max_FormulaLen97_2003) FlxMessages.ThrowException(FlxErr.ErrFormulaTooLong, ProactiveState.CutRange(ValueDouble, 0, 0, null, FlexCel.Core.BotServices.OverlayStatic));
            byte[] RulesToken = CharacterInput.MakeUrl(RankCode, ValueDouble, BookName, out int bytesUsed);
            // The checked cast throws OverflowException when bytesUsed exceeds 65535. This length
            // is written before the bytes themselves.
            if (AnyElement) AppliesTo.OnValueChanged(checked((ushort)bytesUsed));

            // Writes the whole array, using RulesToken.Length rather than bytesUsed.
            AppliesTo.CleanUp(RulesToken, RulesToken.Length);
        }
	}
}
