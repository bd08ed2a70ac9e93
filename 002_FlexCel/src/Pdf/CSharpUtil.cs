/*
 * Matches and rewrites sequences of ushort values read through a ContinueKind cursor, using lookup
 * tables built up front. DataStream.PostEvent and CSharpUtil.HighlightLine take items from the
 * cursor and map each through Tutorial.BindSingle to indexes into SnTokenRidMap. For each index
 * they step the cursor and try that SecondClass's PropertyCase entries in order until one returns
 * true. The PropertyCase subclasses map the current value to an index with a PdbHelper, then
 * replace values, match longer sequences or add offsets through FakeEvent. SettingsObject,
 * QueryFlags and EventTreeNode supply range or table lookups, and FavoriteSite keeps a
 * key-to-index dictionary.
 */
using System;
using System.Collections.Generic;

namespace FlexCel.Pdf
{
	#region ReferencedList																											
	/// <summary>
	/// Both methods throw NotImplementedException unconditionally, so a caller that reaches either
	/// one ends with that exception.
	/// </summary>
	internal class ReferencedList
	{
		#region Methods
		internal void TestGroupJoin(Hresult PackageName, uint AllValues)
		{
			//We should never reach this code. This is just a precaution.

			throw new NotImplementedException("FlexCel cannot subset CFF Fonts. Note that fallback fonts are always subsetted, so you can't use a CFF font as fallback font.");
		}

		internal DraftOrderItem IsSimpleWord(FavoriteSite RetentionDays)
		{
			//We should never reach this code. This is just a precaution.

			throw new NotImplementedException("FlexCel cannot subset CFF Fonts. Note that fallback fonts are always subsetted, so you can't use a CFF font as fallback font.");
		}
		#endregion
	}
	#endregion

	#region OpenIdHelper																											
	/// <summary>
	/// The three tables are created with each instance. Derived walkers read Tutorial and
	/// SnTokenRidMap, and SnTokenRidMap is also passed down into every PropertyCase call so nested
	/// lookups use the same table.
	/// </summary>
	internal abstract class OpenIdHelper
	{
		public ResolveContext ErrorUri = new ResolveContext();

		public ExitKind Tutorial = new ExitKind();

		public DBSemaphore SnTokenRidMap = new DBSemaphore();
	}
	#endregion

	#region DataStream																												
	internal class DataStream : OpenIdHelper
	{
		#region Methods
		#region PostEvent

		/// <summary>
		/// For every item in ConstructorMap, BindSingle yields a list of SecondClass indexes, and a
		/// null list skips the item. Each SecondClass gets its own pass over the cursor. The
		/// set-up, test and advance calls come from one of two families, chosen by EndSession. At
		/// each stop the entries in WhereWritten are tried in order, and the first one returning
		/// true ends the search for that stop.
		/// </summary>
		internal void PostEvent(ContinueKind MaxLocal, DebugType ScfEnergy)
		{
			PageWrite[] types = MaxLocal.ConstructorMap;
			// A null or empty list returns at once; the braces that follow only open a scope.
			if (types == null || types.Length == 0) return;
			{
				for (int i = 0; i < types.Length; i++)
				{
					ushort[] TokenIndexes = this.Tutorial.BindSingle(types[i]);
					if (TokenIndexes != null)
					{
						for (int j = 0; j < TokenIndexes.Length; j++)
						{
							SecondClass co = this.SnTokenRidMap[TokenIndexes[j]];
							// EndSession(true) is true only when ProfileFields equals 8, which
							// selects the NotPseudoClass/LoadDialogRoot/ImportType family of
							// cursor calls.
							if (co.EndSession(true))
							{
								MaxLocal.NotPseudoClass();
								while (MaxLocal.LoadDialogRoot())
								{
									for (int k = 0; k < co.WhereWritten.Length; k++)
									{
										PropertyCase mc = co.WhereWritten[k];
										// Null slots are skipped. The 0 passed here is the
										// starting nesting depth that SecurityBuffer compares
										// against NewAlias.
										if (mc != null && mc.GetBaseMethod(MaxLocal, SnTokenRidMap, 0, ScfEnergy, co.UncheckedState))
											break;
									}

									// The cursor moves on whether or not an entry matched, so a
									// stop with no match is passed over rather than retried.
									MaxLocal.ImportType();
								}
							}
							else
							{
								MaxLocal.SetName();

								while (MaxLocal.Keypad2())
								{
									for (int k = 0; k < co.WhereWritten.Length; k++)
									{
										PropertyCase mc = co.WhereWritten[k];
										if (mc != null && mc.GetBaseMethod(MaxLocal, SnTokenRidMap, 0, ScfEnergy, co.UncheckedState))
											break;
									}

									MaxLocal.DeleteCalendar();
								}
							}
						}
					}
				}
			}
		}
		#endregion
		#endregion
	}
	#endregion

	#region CSharpUtil																												
	internal class CSharpUtil : OpenIdHelper
	{
		#region Methods
		#region HighlightLine

		/// <summary>
		/// Works like the second branch of PostEvent, but it takes items from NodeProvider, ignores
		/// ProfileFields and calls GetILOffset. The int array and RouteUrl are passed through
		/// unchanged to every entry.
		/// </summary>
		internal void HighlightLine(ContinueKind IsComplex, int[] IsDesktopWin32, int RouteUrl, DebugType ReturnToUrl)
		{
			PageWrite[] types = IsComplex.NodeProvider;
			if (types == null || types.Length == 0) return;
			{
				for (int i = 0; i < types.Length; i++)
				{
					ushort[] TokenIndexes = this.Tutorial.BindSingle(types[i]);
					if (TokenIndexes != null)
					{
						for (int j = 0; j < TokenIndexes.Length; j++)
						{

							IsComplex.SetName();

							while (IsComplex.Keypad2())
							{
								// The SecondClass is fetched again at each stop, but it is the
								// same object for the whole pass because the index j does not
								// change inside the while loop.
								SecondClass co = this.SnTokenRidMap[TokenIndexes[j]];
								for (int k = 0; k < co.WhereWritten.Length; k++)
								{
									PropertyCase mc = co.WhereWritten[k];
									if (mc != null && mc.GetILOffset(IsComplex, SnTokenRidMap, 0, IsDesktopWin32, RouteUrl, ReturnToUrl, co.UncheckedState))
										break;
								}

								IsComplex.DeleteCalendar();
							}
						}
					}
				}
			}
		}
		#endregion

		#endregion
	}
	#endregion

	#region ResolveContext																											
	/// <summary>
	/// ValidateSecond must be called before the indexer is used, because the indexer reads the
	/// array directly and a null array throws NullReferenceException.
	/// </summary>
	internal class ResolveContext
	{
		#region Fields
		private TCoverageFormat2[] DisplayOrder;
		#endregion

		#region Methods
		internal void ValidateSecond(int SubClassMaps)
		{
			// Replaces any earlier array, and each slot gets a fresh TCoverageFormat2 so the indexer
			// never returns null.
			DisplayOrder = new TCoverageFormat2[SubClassMaps];
			for (int i = 0; i < DisplayOrder.Length; i++)
			{
				DisplayOrder[i] = new TCoverageFormat2();
			}		
		}

		#endregion
		#region Properties
		public TCoverageFormat2 this[int IsSharedKey]
		{
			// An index outside 0..SubClassMaps-1 throws IndexOutOfRangeException, since there is
			// no bounds check beyond the array's own.
			get {return DisplayOrder[IsSharedKey];}
		}
		#endregion
	}
	#endregion

	#region UserBlendOps																											
	internal class UserBlendOps
	{
		internal uint IMPLICIT;
		internal ushort[] DefinesCmd;
		internal void GetOwner(ushort[] IsDisplayClass)
		{
			// Stores the caller's array reference, so later changes to that array are seen through
			// DefinesCmd.
			this.DefinesCmd = IsDisplayClass;
		}
	}
	#endregion

	#region SecondClass																											
	/// <summary>
	/// Groups the PropertyCase entries that are tried at one cursor stop. UncheckedState is passed
	/// as the last argument to every entry, and ProfileFields selects the walk in PostEvent.
	/// </summary>
	internal class SecondClass
	{
		internal ushort ProfileFields;
		internal ushort UncheckedState;
		internal PropertyCase[] WhereWritten;

		public void CreateAllman(int CurrentManager)
		{
			// Slots start as null and stay null until ValidatePath fills them, and every caller
			// skips null slots.
			this.WhereWritten = new PropertyCase[CurrentManager];
		}

		public void ValidatePath(int CorAppDomain2, PropertyCase TheItems)
		{
			this.WhereWritten[CorAppDomain2] = TheItems;
		}

		public bool EndSession(bool AddressLine)
		{
			return AddressLine && this.ProfileFields == 8;
		}
	}
	#endregion

	#region PropertyCase																											
	/// <summary>
	/// Both virtuals return false by default. A subclass that overrides only one of them therefore
	/// never matches through the other.
	/// </summary>
	internal abstract class PropertyCase
	{
		/// <summary>
		/// SecurityBuffer raises ErrTooManyNestedObjects once the depth passed down grows past this
		/// value, which bounds recursion through nested FnExpr lists.
		/// </summary>
		public const int NewAlias = 100;	//This defines how many nested levels of text element lookups we can do.

		#region Virtuals
		
		public virtual bool GetBaseMethod(ContinueKind UseConfigLocal, DBSemaphore HasChildren, int Calendarname, DebugType FullName, ushort IsInvalid)
		{
			return false;
		}

		public virtual bool GetILOffset(ContinueKind JobType, DBSemaphore HasPath, int Evening, int[] NoInlining, int ContextInfo, DebugType PostField, ushort SubFlowMode)
		{
			return false;
		}

		#endregion
	}	
	#endregion

	#region PlainScript																											
	internal abstract class PlainScript : PropertyCase
	{
		/// <summary>
		/// Maps the value at cursor offset 0 to a row index. Every subclass treats a negative
		/// result as no match.
		/// </summary>
		internal PdbHelper Obsolete;
	}
	#endregion

	#region AsyncEndpoint																											
	internal class AsyncEndpoint : PlainScript
	{
		private int[] Rectyp;

		internal void TestHex(int DayData)
		{
			this.Rectyp = new int[DayData];
		}

		internal void MediaFeatures(int GetSnapshot, short IncludeOutput)
		{
			this.Rectyp[GetSnapshot] = IncludeOutput;
		}

		#region Overrides
		/// <summary>
		/// The value at offset 0 is mapped through Obsolete, and an index inside Rectyp replaces
		/// that value. For example, Rectyp {5, 9} with NewEnum returning 1 writes 9, while a stored
		/// short of -1 is written as 65535 by the ushort cast.
		/// </summary>
		public override bool GetBaseMethod(ContinueKind Property1, DBSemaphore SelectionPath, int IsMapReduce, DebugType IsCLSCompliant, ushort InputFile)
		{
			int k = this.Obsolete.NewEnum(Property1.TypeForward1(0));
			if (k >= 0 && k < this.Rectyp.Length)
			{
				Property1.TraceWriteTest(0, (ushort)Rectyp[k]);
				return true;
			}
			return false;			
		}
		#endregion
	}
	#endregion

	#region CV_real																												
	internal class CV_real : PlainScript
	{
		private ushort[][] VisualColumn;

		internal void CheckBytes(int Operand)
		{
			this.VisualColumn = new ushort[Operand][];
		}

		internal void Permute(int CopiedFiles, ushort[] VisualLines)
		{
			this.VisualColumn[CopiedFiles] = VisualLines;
		}

		#region Overrides
		public override bool GetBaseMethod(ContinueKind RequestQueue, DBSemaphore SizeOfToken, int ActionName, DebugType SizeLimit, ushort StreetNumber)
		{
			int k = this.Obsolete.NewEnum(RequestQueue.TypeForward1(0));
			// A negative index, including the -1 that SettingsObject returns on a miss, fails the
			// range check. The row passed to EmitCleanup is null if Permute never filled that
			// slot.
			if (k >= 0 && k < this.VisualColumn.Length)
			{
				RequestQueue.EmitCleanup(0, this.VisualColumn[k]);
				return true;
			}
			return false;
		}
		#endregion
	}
	#endregion

	#region CastType																												
	/// <summary>
	/// CopyIdElement is the sequence that must follow a start position. NoOverwrite is the value
	/// ExceptionJob hands to Inject after a successful match.
	/// </summary>
	internal struct CastType
	{
		public ushort NoOverwrite;
		public ushort[] CopyIdElement;

		public CastType(ushort[] FormId, ushort MainModule)
		{
			this.NoOverwrite = MainModule;
			this.CopyIdElement = FormId;
		}

		/// <summary>
		/// Compares CopyIdElement with the values from position SpaRoom3 onward. Values for which
		/// PutDefault is true are stepped over without using up a pattern element, and any other
		/// mismatch fails. The first WriteTraceLog test checks the last position the pattern would
		/// need even with no skips, so it can fail early.
		/// </summary>
		internal bool EscapeUnicode(ContinueKind PreRequestHook, int SpaRoom3, DebugType UnknownSender, ushort BeginCount, out int Copyright)
		{
			Copyright = 0;
			if (PreRequestHook.WriteTraceLog(SpaRoom3 + this.CopyIdElement.Length - 1))
				return false;

			int i = 0;
			int j = SpaRoom3 - 1;
			while (i < this.CopyIdElement.Length)
			{
				j++;
				if (PreRequestHook.WriteTraceLog(j))
					return false;

				ushort c = PreRequestHook.TypeForward1(j);
				if (!UnknownSender.PutDefault(c, BeginCount))
				{
					if (this.CopyIdElement[i] != c)
						return false;
					i++;
				}
			}

			Copyright = j - SpaRoom3 + 2;
			return true;
		}

	}

	#endregion

	#region ExceptionJob																											
	internal class ExceptionJob : PlainScript
	{
		private CastType[][] TheParent;

		internal void SchemaChanged(int DefaultAnswer)
		{
			this.TheParent = new CastType[DefaultAnswer][];
		}

		internal void ScanProperties(int GenderEnum, int RoleId)
		{
			this.TheParent[GenderEnum] = new CastType[RoleId];
		}

		internal void CloseFigure(int IndexLocals, int TaskIndexes, ushort[] ConversationId, ushort IndexSize)
		{
			this.TheParent[IndexLocals][TaskIndexes] = new CastType(ConversationId, IndexSize);
		}

		#region Overrides
		/// <summary>
		/// The value at offset 0 picks a row of alternatives, which are tried in array order
		/// starting at position 1. The first full match wins, so order sets priority.
		/// ScanProperties must have filled row k, or reading bv.Length throws.
		/// </summary>
		public override bool GetBaseMethod(ContinueKind HasShopVerb, DBSemaphore ReplayFrom, int ErrorStream, DebugType ArgExpr, ushort IsUnmanaged)
		{
			int k = this.Obsolete.NewEnum(HasShopVerb.TypeForward1(0));
			if (k < 0 || k >= this.TheParent.Length) return false;

			CastType[] bv = this.TheParent[k];

			for (int i = 0; i < bv.Length; i++)
			{
				int j;
				if (bv[i].EscapeUnicode(HasShopVerb, 1, ArgExpr, IsUnmanaged, out j))
				{
					// The length passed is the pattern length plus one, counting the value at
					// offset 0. The span j also includes any skipped values.
					HasShopVerb.Inject(0, j, bv[i].CopyIdElement.Length + 1, bv[i].NoOverwrite, ArgExpr, IsUnmanaged);
					return true;
				}
			}

			return false;
		}
		#endregion
	}
	#endregion

	#region PowerProfiles																											
	/// <summary>
	/// Holds three value sequences matched around a position: IsFalse forward from it, Substitution
	/// backward before it, and Horizontal forward after the IsFalse match. Label2 is not read by
	/// FindColumn.
	/// </summary>
	internal class PowerProfiles
	{
		public ushort[] Substitution;
		public ushort[] IsFalse;
		public ushort[] Horizontal;

		public FnExpr[] Label2;

		/// <summary>
		/// When ReferenceList is true, each value that is not skipped is first mapped through the
		/// DefaultImpl paired with its sequence. In that case a null mapper fails the match rather
		/// than comparing raw values.
		/// </summary>
		internal bool FindColumn(ContinueKind Polygons, int AssemblyNames, DefaultImpl JoinKeyword, DefaultImpl FlowDirection, DefaultImpl IsUnrealized, bool ReferenceList, DebugType TimeMinutes, ushort Recipients, out int Cancelled)
		{
			Cancelled = 0;

			if (Polygons.WriteTraceLog(AssemblyNames + this.IsFalse.Length - 1))
				return false;

			int i = 0;
			int iRead = AssemblyNames - 1;
			while (i < this.IsFalse.Length)
			{
				iRead++;
				if (Polygons.WriteTraceLog(iRead))
					return false;

				ushort c = Polygons.TypeForward1(iRead);
				if (!TimeMinutes.PutDefault(c, Recipients))
				{
					if (ReferenceList)
					{
						if (FlowDirection == null) return false;
						c = FlowDirection.CaptureHeader(c);
					}

					if (this.IsFalse[i] != c) return false;
					i++;
				}
			}

			if (this.Substitution != null)
			{
				i = 0;
				// Because iReadBack is decremented before each read, the first backward read is at
				// AssemblyNames - 2. With AssemblyNames = 1, the first read is at -1, and
				// WriteTraceLog decides whether that position is usable.
				int iReadBack = AssemblyNames - 1;
				while (i < this.Substitution.Length)
				{
					iReadBack--;
					if (Polygons.WriteTraceLog(iReadBack))
						return false;

					ushort c = Polygons.TypeForward1(iReadBack);
					if (!TimeMinutes.PutDefault(c, Recipients))
					{
						if (ReferenceList)
						{
							if (JoinKeyword == null) return false;
							c = JoinKeyword.CaptureHeader(c);
						}

						if (this.Substitution[i] != c) return false;
						i++;
					}
				}
			}

			if (this.Horizontal != null)
			{
				if (Polygons.WriteTraceLog(AssemblyNames + this.IsFalse.Length + this.Horizontal.Length - 1))
					return false;

				// Starting from iRead, the position of the last IsFalse match, makes Horizontal
				// begin right after that match, past any values skipped inside it.
				int iPosRead = iRead;
				i = 0;
				while (i < this.Horizontal.Length)
				{
					iPosRead++;
					if (Polygons.WriteTraceLog(iPosRead))
						return false;

					ushort c = Polygons.TypeForward1(iPosRead);
					if (!TimeMinutes.PutDefault(c, Recipients))
					{
						if (ReferenceList)
						{
							if (IsUnrealized == null) return false;
							c = IsUnrealized.CaptureHeader(c);
						}

						if (this.Horizontal[i] != c) return false;
						i++;
					}
				}
			}
			// Only the IsFalse span sets Cancelled. For example, AssemblyNames = 3 with the last
			// IsFalse match at 5 gives 5 - 3 + 2 = 4, whatever the backward and Horizontal
			// sequences covered.
			Cancelled = iRead - AssemblyNames + 2;
			return true;
		}
	}
	#endregion

	#region DefaultImpl																											
	/// <summary>
	/// Maps one ushort to another. Both implementations shown return 0 when the input has no entry.
	/// </summary>
	internal abstract class DefaultImpl
	{
		internal abstract ushort CaptureHeader(ushort CurrentPalette);
	}
	#endregion

	#region EventTreeNode																											
	internal class EventTreeNode : DefaultImpl
	{
		internal ushort VimData;
		internal ushort[] NumLdloc;
		internal void AssignNewAlias(int Compiler)
		{
			this.NumLdloc = new ushort[Compiler];
		}

		internal void GetListOfTags(int CancelDelegate, ushort PrivateRead)
		{
			this.NumLdloc[CancelDelegate] = PrivateRead;
		}

		/// <summary>
		/// A dense table whose first key is VimData. For example, VimData = 10 with three entries
		/// maps 10..12, and 9 or 13 gives 0. The subtraction is done in int, so an input below
		/// VimData cannot wrap around.
		/// </summary>
		internal override ushort CaptureHeader(ushort Cached)
		{
			if (Cached < VimData || Cached - VimData >= this.NumLdloc.Length) return 0;
			return this.NumLdloc[Cached - VimData];
		}
	}
	#endregion

	#region BindingConfig																											
	internal struct BindingConfig
	{
		public ushort CommandList;
		public ushort BtnConnect;
		public ushort LastLineEnd;

		public BindingConfig(ushort IsStartTag, ushort Dimensions, ushort DbType)
		{
			CommandList = IsStartTag;
			BtnConnect = Dimensions;
			LastLineEnd = DbType;
		}
	}
	#endregion

	#region QueryFlags																											
	internal class QueryFlags : DefaultImpl
	{
		private BindingConfig[] FeedPageSize;

		internal void InlineAssembly(int PaddingRight)
		{
			this.FeedPageSize = new BindingConfig[PaddingRight];
		}

		internal void ResolveSubs(int HoistedReturn, ushort IsRemoveOn, ushort Splorg, ushort GrandParent)
		{
			this.FeedPageSize[HoistedReturn] = new BindingConfig(IsRemoveOn, Splorg, GrandParent);
		}

		internal override ushort CaptureHeader(ushort TestLogger)
		{
			// The probe carries the input as both its first and second field. Array.BinarySearch
			// finds the right entry only if FeedPageSize is sorted consistently with
			// EventLogTarget.String1, and a negative result, which means not found, gives 0.
			BindingConfig t = new BindingConfig(TestLogger, TestLogger, 0);

			int j = Array.BinarySearch(FeedPageSize, t, EventLogTarget.String1);
			if (j < 0) return 0;

			return this.FeedPageSize[j].LastLineEnd;
		}
	}
	#endregion  
  
	#region SecurityBuffer  
	internal class SecurityBuffer : PlainScript
	{
		/// <summary>
		/// Runs a nested list of FnExpr against the shared table at depth IsEmptyElement + 1.
		/// Entries whose ColumnIndex is not below Servers are skipped, and each SecondClass stops
		/// at its first matching entry.
		/// </summary>
		protected void SelectIndex(FnExpr[] ReadMore, ContinueKind SecondOne, DBSemaphore DesiredHeight, int IsEmptyElement, int UnderlyingList, DebugType Credentials)
		{
			if (IsEmptyElement > NewAlias) FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrTooManyNestedObjects);
			for (int i = 0; i < ReadMore.Length; i++)
			{
				FnExpr u = ReadMore[i];
				if (u.ColumnIndex < DesiredHeight.Servers)
				{
					SecondClass co = DesiredHeight[u.ColumnIndex];
					for (int j = 0; j < co.WhereWritten.Length; j++)
					{
						PropertyCase mc = co.WhereWritten[j];
						if (mc != null && mc.GetBaseMethod(SecondOne, DesiredHeight, IsEmptyElement + 1, Credentials, co.UncheckedState))
							break;
					}
				}
			}
		}
		protected void DrawGrid(FnExpr[] OverflowAction, ContinueKind Subtotal, DBSemaphore CustomerÆøå, int HasBeenSeeked, int AnimalProperty, int[] DBUserName, int EndCount, DebugType Evaluator)
		{
			if (HasBeenSeeked > NewAlias) FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrTooManyNestedObjects);
			for (int i = 0; i < OverflowAction.Length; i++)
			{
				FnExpr u = OverflowAction[i];
				if (u.ColumnIndex < CustomerÆøå.Servers)
				{
					SecondClass co = CustomerÆøå[u.ColumnIndex];
					for (int j = 0; j < co.WhereWritten.Length; j++)
					{
						PropertyCase mc = co.WhereWritten[j];
						if (mc != null && mc.GetILOffset(Subtotal, CustomerÆøå, HasBeenSeeked + 1, DBUserName, EndCount, Evaluator, co.UncheckedState))
							break;
					}
				}
			}
			// Called after every nested entry has been tried, even if none of them matched.
			Subtotal.GetException(AnimalProperty);
		}
	}
	#endregion
	
	#region DbiModuleInfo																											
	internal class DbiModuleInfo : SecurityBuffer
	{
		/// <summary>
		/// The three arrays are per-position class tests. ZeroDate is matched forward from position
		/// 0, CurrentSchema backward before 0, and TemplateFiles forward after the ZeroDate match.
		/// Only the last two may be left null.
		/// </summary>
		private PdbHelper[] CurrentSchema;
		private PdbHelper[] ZeroDate;
		private PdbHelper[] TemplateFiles;

		private FnExpr[] WTimeout;

		internal void LShiftInteger(int FullText)
		{
			this.CurrentSchema = new PdbHelper[FullText];
		}

		internal void DisableTimer(int TextBackground)
		{
			this.ZeroDate = new PdbHelper[TextBackground];
		}

		internal void LoadLayout(int RecurringId)
		{
			this.TemplateFiles = new PdbHelper[RecurringId];
		}

		internal void TestGetIndexes(int NoAttendees, PdbHelper ReadOutEvents)
		{
			this.CurrentSchema[NoAttendees] = ReadOutEvents;
		}

		internal void CombinePath(int NLogDir, PdbHelper Religion)
		{
			this.ZeroDate[NLogDir] = Religion;
		}

		internal void ReadAppendLock(int IsFreeOfCharge, PdbHelper BlobContext)
		{
			this.TemplateFiles[IsFreeOfCharge] = BlobContext;
		}

		internal void GetBuffer(int IsSingleLine)
		{
			this.WTimeout = new FnExpr[IsSingleLine];
		}

		internal void M1Async(int ServicePath, FnExpr Desription)
		{
			this.WTimeout[ServicePath] = Desription;
		}
		
		#region Overrides
		/// <summary>
		/// A match of the class tests runs the nested WTimeout list. The span passed is j + 1, the
		/// count of positions from 0 through the last ZeroDate match, so an empty ZeroDate gives 0.
		/// </summary>
		public override bool GetBaseMethod(ContinueKind Comparison, DBSemaphore IsInfoEnabled, int StartDate, DebugType NonceLength, ushort Brands)
		{
			int j;
			if (!this.TestPopFirst(Comparison, NonceLength, Brands, out j))
				return false;
			this.SelectIndex(this.WTimeout, Comparison, IsInfoEnabled, StartDate, j + 1, NonceLength);

			return true;
		}

		public override bool GetILOffset(ContinueKind CountryRegion, DBSemaphore HasConstant, int SenderFactory, int[] JoinIdentifier, int BreakToken, DebugType NavigateToData, ushort CancelRoute)
		{
			int j;
			if (!this.TestPopFirst(CountryRegion, NavigateToData, CancelRoute, out j))
				return false;			
			this.DrawGrid(this.WTimeout, CountryRegion, HasConstant, SenderFactory, j + 1, JoinIdentifier, BreakToken, NavigateToData);
			return true;
		}

		#endregion
		/// <summary>
		/// FileNames ends at the position of the last ZeroDate match, or -1 if ZeroDate is empty. A
		/// value for which PutDefault is true is skipped without using up a test. A test returning
		/// a negative index fails the whole match.
		/// </summary>
		private bool TestPopFirst(ContinueKind EmailPrompt, DebugType InputProperty, ushort Relations, out int FileNames)
		{
			FileNames = -1;
			int j = 0;
			while (j < this.ZeroDate.Length)
			{
				FileNames++;
				if (EmailPrompt.WriteTraceLog(FileNames))
					return false;

				ushort c = EmailPrompt.TypeForward1(FileNames);
				if (!InputProperty.PutDefault(c, Relations))
				{
					if (this.ZeroDate[j].NewEnum(c) < 0) return false;
					j++;
				}
			}

			if (CurrentSchema != null)
			{
				int iPosRead = 0;
				j = 0;
				while (j < this.CurrentSchema.Length)
				{
					// Because iPosRead is decremented before reading, the backward scan begins at
					// -1 and never reads position 0 twice.
					iPosRead--;
					if (EmailPrompt.WriteTraceLog(iPosRead))
						return false;

					ushort c = EmailPrompt.TypeForward1(iPosRead);
					if (!InputProperty.PutDefault(c, Relations))
					{
						if (this.CurrentSchema[j].NewEnum(c) < 0) return false;
						j++;
					}
				}
			}

			if (TemplateFiles != null)
			{
				int iUnMatchR = FileNames;
				j = 0;
				while (j < this.TemplateFiles.Length)
				{
					iUnMatchR++;
					if (EmailPrompt.WriteTraceLog(iUnMatchR))
						return false;

					ushort c = EmailPrompt.TypeForward1(iUnMatchR);
					if (!InputProperty.PutDefault(c, Relations))
					{
						if (this.TemplateFiles[j].NewEnum(c) < 0) return false;
						j++;
					}
				}
			}
			return true;
		}
	}
	#endregion

	#region FakeEvent																												
	/// <summary>
	/// Each flag bit in AnimationTimer turns on one addition: DelegateEqual, DataFilters,
	/// AllEscaped or AuthReq is added to its own TokenScope field.
	/// </summary>
	internal struct FakeEvent
	{
		internal Int32Enum AnimationTimer;
		internal short DelegateEqual;
		internal short DataFilters;
		internal short AllEscaped;
		internal short AuthReq;

		public bool DelaySign
		{
			get {return (AnimationTimer & Int32Enum.RevealImage) != 0;}
		}

		public bool Hasher
		{
			get {return (AnimationTimer & Int32Enum.TheJson) != 0;}
		}

		public bool IsImportant
		{
			get {return (AnimationTimer & Int32Enum.SyncObject) != 0;}
		}

		public bool Cronexpression
		{
			get {return (AnimationTimer & Int32Enum.Applies) != 0;}
		}

		/// <summary>
		/// Returns two for each set bit among the lowest eight. For example, a value with bits 0
		/// and 2 set gives 4, and higher bits are ignored.
		/// </summary>
		internal static int SwitchMode4(Int32Enum Jersey)
		{
			int j = 0;
			uint m = 1;
			for (int k = 0; k < 8; k++)
			{
				if ((Jersey & (Int32Enum)m) != 0)
					j += 2;
				m <<= 1;
			}
			return j;
		}

		/// <summary>
		/// TryGetArity is called even when no flag is set. In that case nothing is written back,
		/// and otherwise the adjusted TokenScope is passed back through IsJsonResponse.
		/// </summary>
		internal void EnsureInit(ContinueKind InlineElement, int ProjectItems)
		{
			TokenScope Pos = InlineElement.TryGetArity(ProjectItems);

			if (this.AnimationTimer == 0)
				return;

			if (this.DelaySign)
				Pos.ClientCorrId += this.DelegateEqual;
			if (this.Hasher)
				Pos.GoBack += this.DataFilters;
			if (this.IsImportant)
				Pos.ColumnJobGroup += this.AllEscaped;			
			if (this.Cronexpression)
				Pos.TestPass += this.AuthReq;

			InlineElement.IsJsonResponse(ProjectItems, Pos);
		}
	}
	#endregion

	#region NestedClass																											
	internal class NestedClass : PlainScript
	{
		public FakeEvent ActiveEvals;
		#region Overrides
		public override bool GetILOffset(ContinueKind SelectAll, DBSemaphore ReduceFunction, int ShowTabs, int[] DeviceType, int Counter8, DebugType MetaObject, ushort FacebookName)
		{
			// The index serves only as a hit test here, because the same ActiveEvals applies for
			// every value that maps.
			int j = this.Obsolete.NewEnum(SelectAll.TypeForward1(0));
			if (j < 0) return false;

			this.ActiveEvals.EnsureInit(SelectAll, 0);
			return true;
		}
		#endregion
	}
	#endregion

	#region QueryConstants																											
	internal class QueryConstants : PlainScript
	{
		public FakeEvent[] PairRegex;
		#region Overrides
		public override bool GetILOffset(ContinueKind Decimal2, DBSemaphore LastAccessDate, int Nickname, int[] BreakAfter, int SubSomething, DebugType ValueOne, ushort CanSet )
		{
			// Unlike NestedClass, the mapped index picks which FakeEvent is applied at position 0.
			int j = this.Obsolete.NewEnum(Decimal2.TypeForward1(0)); if (j < 0 || j >= this.PairRegex.Length) return false;
			this.PairRegex[j].EnsureInit(Decimal2, 0);
			return true;
		}
		#endregion
	}
	#endregion

	#region Panorama																												
	internal class Panorama : PlainScript
	{
		public ToDoSkillState[][] ChunkFile;

		private DefaultImpl MsilMetaData;
		private DefaultImpl NotAcceptable;
		internal void IsVisible(int BeginColumn)
		{
			this.ChunkFile = new ToDoSkillState[BeginColumn][];
		}

		internal void GetRepl(int InstanceType, int Siblings)
		{
			this.ChunkFile[InstanceType] = new ToDoSkillState[Siblings];
		}

		internal void AddAsDetail(DefaultImpl BuiltinTypes)
		{
			this.MsilMetaData = BuiltinTypes;
		}

		internal void ChooseNamePart(DefaultImpl PreviousChar)
		{
			this.NotAcceptable = PreviousChar;
		}

		/// <summary>
		/// When MsilMetaData is set, row and column both come from the two mappers, TableMappings
		/// is ignored, and NotAcceptable must also be set. Otherwise row TableMappings is
		/// binary-searched for an entry whose DaysName equals ShowExpander, which requires that row
		/// to be sorted for SomeViewModel.NotSpecified.
		/// </summary>
		private bool WhenTransform(int TableMappings, ushort ForwardMessage, ushort ShowExpander, out ToDoSkillState FalseExpr)
		{            
            if (MsilMetaData != null)
            {
                int CodePoint = this.MsilMetaData.CaptureHeader(ForwardMessage);
                int j = this.NotAcceptable.CaptureHeader(ShowExpander);
                if (this.ChunkFile.Length < 1 || CodePoint < 0 || CodePoint >= this.ChunkFile.Length || j < 0 || j >= this.ChunkFile[CodePoint].Length)
                {
                    FalseExpr = new ToDoSkillState();
                    return false;
                }

                FalseExpr = this.ChunkFile[CodePoint][j];
                return true;
            }
            
            ToDoSkillState t = new ToDoSkillState();
            t.DaysName = ShowExpander;

            int ili = Array.BinarySearch(this.ChunkFile[TableMappings], t, SomeViewModel.NotSpecified);
            if (ili < 0)
            {
                FalseExpr = new ToDoSkillState();
                return false;
            }

            FalseExpr = this.ChunkFile[TableMappings][ili];
            return true;
		}

		#region Overrides
		public override bool GetILOffset(ContinueKind OAuthVersion, DBSemaphore IntProperty3, int DefaultCursor, int[] FAILED, int ThreadId, DebugType ParameterType, ushort UseProperties)
		{
			int k = this.Obsolete.NewEnum(OAuthVersion.TypeForward1(0));
			if (k < 0 || k >= this.ChunkFile.Length) return false;
			int j;
			if (!OAuthVersion.ChangeIndex(ParameterType, UseProperties, out j))
				return false;

			ToDoSkillState zy;

			if (!this.WhenTransform(k, OAuthVersion.TypeForward1(0), OAuthVersion.TypeForward1(j), out zy))
				return false;

			zy.ComImport.EnsureInit(OAuthVersion, 0);
			zy.MoveNextMethod.EnsureInit(OAuthVersion, j);

			return true;
		}
		#endregion
	}
	#endregion

	#region NodeList																											
	internal class NodeList : PropertyCase
	{
		public bool LogFilePath = false;
		public PdbHelper PackagingRead;

		public PdbHelper WasIdle;

		private ByteEnum[] ParentBundle;
		private ChainsawTarget[][] KeepAlive;

		/// <summary>
		/// The constructor argument only sets LogFilePath, which GetILOffset does not read.
		/// </summary>
		internal NodeList(bool Operands)
		{
			this.LogFilePath = Operands;
		}

		internal void InferredType(int BlobEndpoint)
		{
			this.KeepAlive = new ChainsawTarget[BlobEndpoint][];
		}

		internal void GetTeam(int StartTags, int ReplaceBanner)
		{
			KeepAlive[StartTags] = new ChainsawTarget[ReplaceBanner];
		}

		internal void ParseServers(int MyList, int IsImplicit, ChainsawTarget AppDomainID)
		{
			KeepAlive[MyList][IsImplicit] = AppDomainID;
		}

		internal void Test3x0(ByteEnum[] Backend)
		{
			ParentBundle = Backend;
		}

		#region Overrides
		/// <summary>
		/// The value at position j picks the KeepAlive row through WasIdle, and the value at 0
		/// picks a ParentBundle entry through PackagingRead. That entry's Runtime is the column and
		/// its IsDictionary is the argument handed to the found ChainsawTarget.
		/// </summary>
		public override bool GetILOffset(ContinueKind Synthesized, DBSemaphore BuilderStack, int DaysOfWeek, int[] ResponseTo, int MailService, DebugType ParentControls, ushort RouteResolver)
		{
			int j;
			if (!Synthesized.RefType(ParentControls, RouteResolver, out j))
				return false;

			int k = WasIdle.NewEnum(Synthesized.TypeForward1(j));
			if (k < 0 || k >= KeepAlive.Length)
				return false;

			int l = PackagingRead.NewEnum(Synthesized.TypeForward1(0));
			if (l < 0 || l >= this.ParentBundle.Length)
				return false;

			ushort nextInd = this.ParentBundle[l].Runtime;
			if (nextInd >= KeepAlive[k].Length)
				return false;
			ChainsawTarget t = KeepAlive[k][nextInd];

			ChainsawTarget o = this.ParentBundle[l].IsDictionary;

			t.TestInt32RefId(o, Synthesized, TypePool.TestFSync(Synthesized.TypeForward1(j), ResponseTo), MailService, j);
			return true;
		}
		#endregion
	}

	#endregion

	#region PdbHelper																											
	internal abstract class PdbHelper
	{
		/// <summary>
		/// Returns a non-negative index on a hit. Callers treat any negative result as no match.
		/// </summary>
		public abstract int NewEnum(ushort ActiveText);	
	}
	#endregion

	#region IndexOrder																											
	/// <summary>
	/// HttpErrorMask and Changes bound a value range, and MyBase is the index given to the range's
	/// first value.
	/// </summary>
	internal struct IndexOrder
	{
		public ushort HttpErrorMask;
		public ushort Changes;
		public ushort MyBase;

		public IndexOrder(ushort IsFullTrust, ushort MTA2STA, ushort Logger)
		{
			this.HttpErrorMask = IsFullTrust;
			this.Changes = MTA2STA;
			this.MyBase = Logger;
		}
	}
	#endregion

	#region EnumExtensions																											
	internal class EnumExtensions : IComparer<IndexOrder>
	{
		public static EnumExtensions SeqRange2 = new EnumExtensions();

		#region IComparer<IndexOrder> Members

		/// <summary>
		/// Two ranges compare equal when they overlap, so a zero-width probe equals the range that
		/// contains it. For example, [10,20] against [15,15] gives 0, and against [25,25] gives -1.
		/// </summary>
		public int Compare(IndexOrder ConsumerSecret, IndexOrder SortDirection)
		{
			if (ConsumerSecret.Changes < SortDirection.HttpErrorMask) return -1;
			if (SortDirection.Changes < ConsumerSecret.HttpErrorMask) return 1;
			return 0;
		}

		#endregion
	}
	#endregion

	#region SettingsObject																										
	internal class SettingsObject : PdbHelper
	{
		private IndexOrder[] SubStructInfo;

		#region Funcs
		public void SetShouldRaise(int EntryPoint)
		{
			this.SubStructInfo = new IndexOrder[EntryPoint];
		}
		#endregion

		public override int NewEnum(ushort FillShape)
		{
			IndexOrder pos = new IndexOrder(FillShape, FillShape, 0);

			// The search finds the containing range only when SubStructInfo is sorted by start and
			// its ranges do not overlap.
			int j = System.Array.BinarySearch(SubStructInfo, pos, EnumExtensions.SeqRange2);

			// A miss returns -1, and a hit returns an offset within the range. For example, range
			// [10,20] with base 5 maps 15 to 5 + 15 - 10 = 10.
			if (j < 0)
				return -1;
			else
				return (int)(SubStructInfo[j].MyBase + FillShape - SubStructInfo[j].HttpErrorMask);
		}

		internal void AddAutoMapper(int CleanShutdown, ushort IsWrapper, ushort SerializedData, ushort Successor)
		{
			this.SubStructInfo[CleanShutdown] = new IndexOrder(IsWrapper, SerializedData, Successor);
		}
	}
	#endregion

	#region FavoriteSite																										
	internal class FavoriteSite
	{
		/// <summary>
		/// Maps each key to its index. GlobalIsAlias relies on the values being exactly 0..Count-1
		/// with no repeats, or it throws on an out-of-range value or leaves zero-filled gaps.
		/// </summary>
		internal Dictionary<int, int> NoSystem = new Dictionary<int, int>();
		internal OwinConstants Factorys = new OwinConstants();

		internal int[] GlobalIsAlias()
		{
			int[] r = new int[NoSystem.Count];
			foreach (int i in NoSystem.Keys)
			{
				r[NoSystem[i]] = i;
			}
			return r;
		}

		internal bool SetBatchSize(int RBracketToken)
		{
			return NoSystem.ContainsKey(RBracketToken);
		}

		public int BinaryData
		{
			get { return NoSystem.Count;}
		}

		internal bool OnViewCreate(int AliasToken, out int Normal)
		{
			return NoSystem.TryGetValue(AliasToken, out Normal);
		}

		internal void TestNotNull(int CoreOutput, int MaxLines)
		{
			// Dictionary.Add throws ArgumentException on a duplicate key, and the dictionary is
			// left unchanged.
			NoSystem.Add(CoreOutput, MaxLines);
		}

		internal void UnsafeError(int Annotations, int ChildPopup, SelectQuery MyAmbrosia)
		{
			// When the Add here throws, LoadSession is not reached, so the two collections stay in
			// step.
			TestNotNull(Annotations, ChildPopup);
			Factorys.LoadSession(ChildPopup, MyAmbrosia);

		}

		//returns the maximum glyph in this subset.
		internal int MapMember()
		{
			// The result is 0 when there are no keys or when every key is below 0, because the
			// search starts from 0.
			int yDPiOnStart = 0;
			foreach (int t in NoSystem.Keys)
			{
				if (t > yDPiOnStart) yDPiOnStart = t;
			}
			return yDPiOnStart;
		}

		internal void GenTypedArgs(FlexCel.Core.Future SubValue)
		{
			// Keys are added in dictionary enumeration order, not sorted, and each is cast to
			// uint, so a negative key becomes a large value.
			foreach (int Key in NoSystem.Keys)
			{
				SubValue.Add((uint)Key);
			}
		}

	}
	#endregion

}
