/*
 * An abstract visitor over a token stream. GetSpans8 reads every token and sends it, by class, to
 * an abstract hook that subclasses implement. Two static helpers move a row or column by an
 * offset; they check the bounds and throw when the move would split an array formula.
 */
using System;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal abstract class MessageChunk
	{
		/// <summary>
		/// For ClearJobs, ProcID, GlobalLevel and Color tokens, this is called first, and its out
		/// flag replaces PropertyMapped for the hook that follows.
		/// </summary>
		protected abstract void DisabledMode1(CountComparer IsCompound, out bool ExternAlias);

		protected abstract void InsertNull(ProgressRing OnLabel);
		protected abstract void ForceRetry(AllUsersReader Config);
		protected abstract void IgnoreMethods(NewEvent IsOver9000);
		protected abstract void CompleteItem(CloudsData RenderResult, bool SpaFacial);
		protected abstract void FileCopy(HostArg UserSetupUrl, bool BaseURI);
		protected abstract void ListFromYaml(SetChannel IndentCaseBody, ArgReader AsBsonMinKey, bool BTreeMatches);
		protected abstract void OnQueryCursor(UndoStack ReservedSeats);
		protected abstract void CommonHandle(XmlCodec HasDynamic);

		internal void GetSpans8(VBLexerMemento Centimeters, SetChannel LastMember, bool PropertyMapped)
		{
			// The walk uses IListContains, ControlCTrap and SaveMessage rather than the iteration
			// calls used in EventsModule.
			LastMember.IListContains();
			while(!LastMember.ControlCTrap())
			{
				var NewEvent = LastMember.SaveMessage();
				var nameEvent = NewEvent.ClassName;
				switch (nameEvent)
				{
					case ProxyDetector.MaxPosition:
                        CommonHandle((XmlCodec)NewEvent); break;
					case ProxyDetector.CharsAll:
						// CharsAll tokens that are not UndoStack instances are skipped.
						var undoEvent = NewEvent as UndoStack;
						if (undoEvent != null) OnQueryCursor(undoEvent);
						break;
					case ProxyDetector.Progress:
						InsertNull((ProgressRing)NewEvent); break;
					case ProxyDetector.LongPrimitiveN:
					case ProxyDetector.MvxBindTag:
					case ProxyDetector.VersionName:
						CompleteItem((CloudsData)NewEvent, PropertyMapped); break;
					case ProxyDetector.FormattedText:
					case ProxyDetector.SYNCHRONIZE:
					case ProxyDetector.Override:
                        FileCopy((HostArg)NewEvent, PropertyMapped); break;
					case ProxyDetector.BeforeStart:
						ListFromYaml(LastMember, (ArgReader)NewEvent, PropertyMapped); break;
					case ProxyDetector.Width:
						ForceRetry((AllUsersReader)NewEvent); break;
					case ProxyDetector.ClearJobs:
					case ProxyDetector.ProcID:
						bool ExternAlias;
						DisabledMode1(NewEvent, out ExternAlias);
						CompleteItem((NoOpLogger)NewEvent, ExternAlias);
						break;
					case ProxyDetector.GlobalLevel:
					case ProxyDetector.Color:
						bool BaseURI;
						DisabledMode1(NewEvent, out BaseURI);
						FileCopy((LocatedToken)NewEvent, BaseURI);
						break;
					case ProxyDetector.Func:
					case ProxyDetector.OnSuccess:
						// Func and OnSuccess tokens are handled here, with no hook: when
						// NElectrons is set, TestException receives AccessToken and true.
						var breakCase = NewEvent as FormatChunk;
						if (breakCase != null)
						{
							ChildObject cond = breakCase.AllSettings1();
							if (cond.NElectrons)
								Centimeters.BarValue2.TestException(cond.AccessToken, true);
						}
						break;
				    case ProxyDetector.TextTop:
				        IgnoreMethods((NewEvent)NewEvent);
				        break;
				    // Unlisted classes, and the explicitly listed ones below, move on to the next
				    // token without any action.
				    default:
                        continue;
                    case ProxyDetector.Threads:
                        continue;
                    case ProxyDetector.Length:
                        continue;
                    case ProxyDetector.ServiceManager:
                        continue;
                    case ProxyDetector.Quality:
                        continue;
                    case ProxyDetector.Locality:
                        continue;
				}
			}
		}

		/// <summary>
		/// Adds NextTableName to ExplainEndKey in long arithmetic and throws
		/// ErrCantMovePartOfArrayFormula if the result falls outside 0..SignUpCommand. With
		/// PaddingRight and a negative offset, it also throws for a start value in [CurrentBlock,
		/// CurrentBlock - NextTableName). For example, CurrentBlock 5 and offset -3 reject 5, 6 and
		/// 7, while 8 becomes 5.
		/// </summary>
		protected static void GetPoints1(ref int ExplainEndKey, int CurrentBlock, int NextTableName, int SignUpCommand, bool PaddingRight)
		{
			long RowIndexEnd = ExplainEndKey;

			if (PaddingRight && NextTableName < 0 && CurrentBlock >= 0 && RowIndexEnd >= CurrentBlock && RowIndexEnd < CurrentBlock - NextTableName)
			{
				XlsMessages.ThrowException(XlsErr.ErrCantMovePartOfArrayFormula);
				return;
			}

			RowIndexEnd += NextTableName;
			if (RowIndexEnd < 0 || RowIndexEnd > SignUpCommand)
			{
                XlsMessages.ThrowException(XlsErr.ErrCantMovePartOfArrayFormula);
				return;
			}
			ExplainEndKey = (int)RowIndexEnd;
		}


		/// <summary>
		/// In ModeKind, a negative ParentSpaceId returns IsForwardRef unchanged. A shift happens
		/// only when exactly one of IsOverridable and CredentialData is set, and CredentialData
		/// reverses its direction. For example, AccessorRemove 4 with CurrentPolicy 2 passes 6 to
		/// PartialCycle, and the second value is ParentSpaceId added to that result. Without
		/// ModeKind, ShowOutput moves AccessorRemove and the return value equals it.
		/// </summary>
		protected static int VerifyRange(OrderSeats Int32N, ref int AccessorRemove, int IsForwardRef, int RemoteUsername, int CurrentPolicy, int ParentSpaceId, bool ModeKind, bool IsOverridable, bool CredentialData, int Between, bool Protected)
		{
			if (ModeKind)
			{
				if (ParentSpaceId < 0) return IsForwardRef;
				if (IsOverridable ^ CredentialData)
				{
					if (Protected && RemoteUsername >= 0 && AccessorRemove >= RemoteUsername && AccessorRemove < RemoteUsername - CurrentPolicy) Int32N.AddBinding();
					int move = CredentialData ? -CurrentPolicy : CurrentPolicy;
					int FirstCol = OrderSeats.PartialCycle(AccessorRemove + move, Between);
					AccessorRemove = FirstCol;
					IsForwardRef = OrderSeats.PartialCycle(ParentSpaceId + FirstCol, Between);
				}
			}
			else
			{
				if (IsOverridable)
				{
					Int32N.ShowOutput(ref AccessorRemove, RemoteUsername, CurrentPolicy, Between, Protected);
					IsForwardRef = AccessorRemove;
				}
			}
			return IsForwardRef;
		}
	}
}
