/*
 * Matches text against patterns in which '*' stands for any run of characters and '?' for one
 * character. ParseTo splits the pattern at each unescaped '*' and hands each literal piece to
 * RestoreFile. RestoreFile picks one of four matchers, depending on whether the piece is anchored
 * at the current position and whether it must end the text. A flag decides whether '~' escapes any
 * next character or only a wildcard.
 */
using System;
using System.Collections.Generic;


namespace FlexCel.Core
{
	internal static class XshdRule
	{
		private static readonly char[] BodyStyle = new char[] { '*', '~' };
		private static readonly char[] Resolving = new char[] { '?', '~' };

        public static int TestFormatJ(string DatabaseName, string PocoChild, int RollbackCalled, StringComparison TheInt1)
        {
            int PrononsExceptCharPos = -1;
            // Escape mode is always on here. The result is the recorded match position, or -1 on
            // failure.
            return ParseTo(DatabaseName, PocoChild, RollbackCalled, false, false, TheInt1, ref PrononsExceptCharPos, true) ? PrononsExceptCharPos : -1;
        }

        public static bool GeneratedSqlIs(string BigNumber, string Bodychassis, StringComparison SpaRoom9, bool CurrentPalette)
        {
            int PrononsExceptCharPos = -1;
            return ParseTo(BigNumber, Bodychassis, 0, true, true, SpaRoom9, ref PrononsExceptCharPos, CurrentPalette);
        }

		/// <summary>
		/// IsMainAssembly anchors the first piece at BuilderStack, and TestContext requires the
		/// match to reach the end of the text. Matched turns false after each '*', so later pieces
		/// may float forward. For "a*c" on "abc", "a" must match at 0, and then "c" is searched for
		/// and must end the text.
		/// </summary>
		private static bool ParseTo(string ExplicitWidth, string WithTheSubject, int BuilderStack, bool IsMainAssembly, bool TestContext, StringComparison PageSize, ref int UrlCategory, bool BirthDay)
		{
            string TmpBody = ExplicitWidth;
            int BodyPos = 0;//every time we are going to search the body, we will search from here and not from the start
            int SearchFrom = 0;//index where we should start the check
            int CurrentPos = BuilderStack;
            bool Matched = IsMainAssembly;
            bool HadOneWildcard = false;

            while (true)
            {
                // The pattern is used up, which happens when it ends in '*' or is empty. An
                // end-anchored match then succeeds if the text was consumed or a '*' came last, so
                // an empty pattern matches only empty text.
                if (BodyPos >= TmpBody.Length)
                {
                    if (UrlCategory < 0)
                    {
                        if (HadOneWildcard || TmpBody.Length == 0)
                            UrlCategory = 0;
                    }
                    return !TestContext || CurrentPos >= WithTheSubject.Length || !Matched;
                }
                int FoundWildcard = BirthDay ? TmpBody.IndexOfAny(BodyStyle, SearchFrom) : TmpBody.IndexOf('*', SearchFrom);
				// In escape mode, a '~' before '*' or at the very end is removed, which makes the
				// '*' literal. Any other '~' stays in for the piece matcher, and the character
				// after it is skipped.
				if (FoundWildcard >= 0 && TmpBody[FoundWildcard] == '~')
				{
					SearchFrom = FoundWildcard + 1;
					if (SearchFrom < TmpBody.Length && TmpBody[SearchFrom] == '*' || FoundWildcard == TmpBody.Length - 1)
					{
						TmpBody = TmpBody.Remove(FoundWildcard, 1);
					}
					else
					{
						SearchFrom++;
					}
					if (SearchFrom < TmpBody.Length) continue;
					FoundWildcard = -1;
				}
				// Without escape mode, only a '~' right before '*' is special: it is removed, and
				// the search resumes just after the now-literal '*'.
				if (!BirthDay && FoundWildcard > 0 && TmpBody[FoundWildcard - 1] == '~')
				{
					TmpBody = TmpBody.Remove(FoundWildcard - 1, 1);
					SearchFrom = FoundWildcard;
					if (SearchFrom < TmpBody.Length) continue;
					FoundWildcard = -1;
				}
                if (FoundWildcard < 0)
                {
                    if (BodyPos >= TmpBody.Length)
                    {
                        if (UrlCategory < 0)
                        {
                            if (HadOneWildcard || TmpBody.Length == 0)
                                UrlCategory = 0;
                        }
                        return !TestContext || CurrentPos >= WithTheSubject.Length || !Matched;
                    }
                    string Temp = TmpBody.Substring(BodyPos);
                    return RestoreFile(WithTheSubject, TestContext, PageSize, ref CurrentPos, Matched, Temp, ref UrlCategory, HadOneWildcard, BirthDay);
                }

                // The piece before a '*' is matched without the end requirement. An empty piece,
                // as in "**", is skipped.
                if (FoundWildcard - BodyPos > 0)
                {
                    string Temp = TmpBody.Substring(BodyPos, FoundWildcard - BodyPos);
                    if (!RestoreFile(WithTheSubject, false, PageSize, ref CurrentPos, Matched, Temp, ref UrlCategory, HadOneWildcard, BirthDay))
                        return false;
                }
                BodyPos = FoundWildcard + 1;
                SearchFrom = BodyPos;
                Matched = false;
                HadOneWildcard = true;
            }
		}

        /// <summary>
        /// Matches one piece at Typename and moves Typename past the text it used. NewToken is set
        /// once, by the first piece that matches, through Array1.
        /// </summary>
        private static bool RestoreFile(string SpaceId, bool SystemTitle, StringComparison SequenceID, ref int Typename, bool ImplicitAuth, string KeyType, ref int NewToken, bool DateTimeField, bool MemberMapping)
        {
            int OldPos = Typename;

            if (ImplicitAuth)
			{
				Typename = Typename + KeyType.Length;
				if (SystemTitle)
				{
                    bool UIKitState = InstanceMethod(SpaceId, OldPos, KeyType, SequenceID, MemberMapping);
                    if (UIKitState && NewToken == -1)
                        NewToken = Array1(Typename, DateTimeField);
					return UIKitState;
				}
				else
				{
					int tmpPos = KeyType.Length;
                    bool NewChatListType = TestGetIndexes(SpaceId, OldPos, KeyType, SequenceID, ref tmpPos, MemberMapping);
                    // tmpPos comes back reduced by the escapes that were removed, so Typename
                    // advances by text characters.
                    Typename = OldPos + tmpPos;
                    if (NewChatListType && NewToken == -1)
                        NewToken = Array1(Typename, DateTimeField);
					return NewChatListType;
				}
			}
			else
			{
                int Temp, TmpIndex;
				if (SystemTitle)//need to go backwards
				{
                    Typename = SpaceId.Length;
					int len = KeyType.Length;
                    // The suffix must not start before OldPos, so it cannot reuse text that an
                    // earlier piece matched.
                    bool LayerHexChanged = GetSomeList(SpaceId, KeyType, SequenceID, ref len, MemberMapping) && SpaceId.Length - len >= OldPos;
                    if (LayerHexChanged && NewToken == -1)
                        NewToken = Array1(SpaceId.Length - KeyType.Length, DateTimeField);
                    return LayerHexChanged;
				}
				else
				{
                    TmpIndex = KeyType.Length;
                    // Searches forward from OldPos and moves Typename to the end of the find. For
                    // "c" in "abc" searched from 1, the find is at 2 and Typename becomes 3.
                    Temp = ToBase64String(SpaceId, KeyType, OldPos, SequenceID, ref TmpIndex, MemberMapping);
                    Typename = Temp + TmpIndex;
                    if (Temp >= 0 && NewToken == -1)
                        NewToken = Array1(Temp, DateTimeField);
                    return Temp >= 0;
				}
			}
		}

		#region Aux methods
        private static bool InstanceMethod(string BaseTypes, int IfToken, string RawContent, StringComparison NextTableName, bool DayEntryHTML)
		{
			int tmppos = RawContent.Length;
            if (!TestGetIndexes(BaseTypes, IfToken, RawContent, NextTableName, ref tmppos, DayEntryHTML)) return false;
			return BaseTypes.Length - IfToken == tmppos;
		}

        /// <summary>
        /// Matches at SerializedData, with '?' taking any one character, and lowers TcpPort by one
        /// for each escape removed. The match fails once the text runs out while pattern is left
        /// over.
        /// </summary>
        private static bool TestGetIndexes(string CurrentContent, int SerializedData, string HasAwait, StringComparison AccessorFirst, ref int TcpPort, bool Issuer)
		{
			int LastPos;
			int curr = 0;

			do
			{
				if (curr >= HasAwait.Length) return true;
				LastPos = curr;

				while (true)
				{
					curr = Issuer ? HasAwait.IndexOfAny(Resolving, curr) : HasAwait.IndexOf('?', curr);
					if (curr >= 0 && HasAwait[curr] == '~')
					{
						HasAwait = HasAwait.Remove(curr, 1);
						TcpPort--;
						curr++;
						if (LastPos < HasAwait.Length) continue;
						curr = -1;
					}
					if (Issuer || curr <= 0 || HasAwait[curr - 1] != '~') break;
					HasAwait = HasAwait.Remove(curr - 1, 1);
					TcpPort--;
				}

				if (curr < 0)
				{
					if (SerializedData + LastPos >= CurrentContent.Length || HasAwait.Length - LastPos < 0) return false;
					return String.Compare(CurrentContent, SerializedData + LastPos, HasAwait, LastPos, HasAwait.Length - LastPos, AccessorFirst) == 0;
				}

				if (String.Compare(CurrentContent, SerializedData + LastPos, HasAwait, LastPos, curr - LastPos, AccessorFirst) != 0) return false;
				curr++;
				if (curr >= HasAwait.Length) return true;
			}
			while (curr + SerializedData < CurrentContent.Length);

			return false;
		}

        /// <summary>
        /// Checks that the pattern matches the end of the text. In escape mode it searches from
        /// where the suffix would start, and searches again if escapes shortened the pattern. The
        /// match must sit exactly at the text length minus the unescaped pattern length.
        /// </summary>
        private static bool GetSomeList(string String3, string BagType, StringComparison BadExtension, ref int PreviousPath, bool CorEval)
		{
            if (CorEval)
            {
                int FoundAt = ToBase64String(String3, BagType, Math.Max(0, String3.Length - BagType.Length), BadExtension, ref PreviousPath, true);
                if (BagType.Length != PreviousPath && FoundAt >= 0)
                {
                    int Unescaped = BagType.Length;
                    FoundAt = ToBase64String(String3, BagType, String3.Length - PreviousPath, BadExtension, ref Unescaped, true);
                }

                return FoundAt >= 0 && FoundAt == String3.Length - PreviousPath;
            }
            
            int LastPos;
			int curr = BagType.Length - 1;

			do
			{
				if (curr < 0) return true;
				LastPos = curr;

				while (true)
				{
					curr = BagType.LastIndexOf('?', curr);
					if (!CorEval && curr > 0 && BagType[curr - 1] == '~')
					{
						BagType = BagType.Remove(curr - 1, 1);
						PreviousPath--;
						LastPos--;
						curr -= 2;
						if (curr < 0) break;
					}
					else
						break;
				}

				if (curr < 0)
				{
					if (String3.Length - BagType.Length < 0 || String3.Length - BagType.Length + LastPos > String3.Length) return false;
					return String.Compare(String3, String3.Length - BagType.Length, BagType, 0, LastPos + 1, BadExtension) == 0;
				}

				if (String3.Length - BagType.Length + curr + 1 < 0) return false;
				if (String.Compare(String3, String3.Length - BagType.Length + curr + 1, BagType, curr + 1, LastPos - curr, BadExtension) != 0) return false;
				curr--;
			}
			while (String3.Length - BagType.Length + curr + 1 >= 0);

			return false;
		}

        /// <summary>
        /// Returns the first index at or after DbTransaction where the pattern matches, or -1. A
        /// pattern with no '?' uses a plain IndexOf. Otherwise it is split into runs with "" for
        /// each '?', so "ab?cd" gives "ab", "", "cd". The first run is found with IndexOf,
        /// SetSemantics checks the rest, and each failed candidate moves the search one character
        /// on.
        /// </summary>
        private static int ToBase64String(string NewLineType, string GridFileInfo, int DbTransaction, StringComparison Mirror, ref int HasShopVerb, bool Frontbrakes)
		{
			int LastPos;
			int curr = 0;
			List<string> sList = null;

			while (true)
			{
				LastPos = curr;

				while (true)
				{
					curr = Frontbrakes ? GridFileInfo.IndexOfAny(Resolving, curr) : GridFileInfo.IndexOf('?', curr);
					if (curr >= 0 && GridFileInfo[curr] == '~')
					{
						GridFileInfo = GridFileInfo.Remove(curr, 1);
						HasShopVerb--;
						curr++;
						if (LastPos < GridFileInfo.Length) continue;
						curr = -1;
					}
					if (Frontbrakes || curr <= 0 || GridFileInfo[curr - 1] != '~') break;
					GridFileInfo = GridFileInfo.Remove(curr - 1, 1);
					HasShopVerb--;
				}


				if (curr < 0)
				{
					if (sList == null)
					{
						if (DbTransaction >= NewLineType.Length) return -1;
						return NewLineType.IndexOf(GridFileInfo, DbTransaction, Mirror);
					}
					sList.Add(GridFileInfo.Substring(LastPos));
					break;
				}

				if (sList == null) sList = new List<string>();
				string s = GridFileInfo.Substring(LastPos, curr - LastPos);

				// An empty run before a '?' already serves as that '?' marker, so no second "" is
				// added.
				sList.Add(s);
				if (s != "") sList.Add(""); //Each "?" is represented as "" in the string list.
				curr++;
			}

			//ok we have the string list all set. Now we have to find this list is in the text.

			int StartAt = DbTransaction;
			int FoundAt;
			while (true)
			{
				if (StartAt >= NewLineType.Length) return -1;
				FoundAt = NewLineType.IndexOf(sList[0], StartAt, Mirror);
				if (FoundAt < 0) return -1;

				if (SetSemantics(NewLineType, FoundAt, sList, Mirror)) break;

				StartAt = FoundAt + 1;
			}
            return FoundAt;
		}

		/// <summary>
		/// Each run after the first starts right after the previous run, or one character later for
		/// "". With "ab", "", "cd" found at 4, "cd" is compared at 7.
		/// </summary>
		private static bool SetSemantics(string DataPath, int CountChanging, List<string> AfterMap, StringComparison Ancestors)
		{
			int LastPos = CountChanging;
			for (int i = 1; i < AfterMap.Count; i++)
			{
				//each "" will represent a "?" , so the successive string begins 1 char later.
				LastPos += Math.Max(AfterMap[i - 1].Length, 1);
				if (LastPos + AfterMap[i].Length > DataPath.Length) return false; //out of string.
				if (String.Compare(DataPath, LastPos, AfterMap[i], 0, AfterMap[i].Length, Ancestors) != 0)	return false;
			}

			return true;
		}

		/// <summary>
		/// Callers pass HadOneWildcard, so a '*' seen earlier makes the recorded position 0.
		/// </summary>
		private static int Array1(int IsValueType, bool DefaultStatus)
		{
			if (DefaultStatus) return 0;
			return IsValueType;
		}
		#endregion
	}
}
