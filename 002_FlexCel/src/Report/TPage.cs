/*
 * Holds page entries and the helpers they use. Keystore records cumulative offsets per key as
 * breakpoints in a SortedList. AdhocOutliner compiles a formula once and then evaluates it many
 * times through one reusable context. EnumSerializer is the base page entry, and SendPackage
 * writes its value type and value into a JsonScanner. ConsoleDriver and FieldsSample change the
 * AppendLabel hook, to write a fixed value or to register a format.
 */
using System;
using System.Collections.Generic;
using System.Data;
using FlexCel.Core;

#pragma warning disable 1591 // These are internal classes, so no need to document them.

namespace FlexCel.Report
{
	#region TKeyStore
	internal class Keystore 
	{
		private readonly SortedList<int, int> RoomTypeName;   //Each value is the amount added to the key. So, Key(1) = sum(Values(1..i)).
		//This structure allows fast O(lgn) WrappedLines and ParseHexNumber method calls. If using a list, it would be O(n). There are so many calls to
		//WrappedLines that this would really slow it down.

		public Keystore(int SetupState)
		{
			// The starting key begins with an offset of 0, and ToUInt32LE returns 0 for any key
			// below it.
			RoomTypeName = new SortedList<int, int>();
			RoomTypeName.Add(SetupState, 0);
		}

		/// <summary>
		/// Adds Assistant to every key from SingleEntry to InvalidEmail. First a breakpoint at
		/// InvalidEmail + 1 is made, carrying the value in effect there. Then one is made at
		/// SingleEntry, and the amount is added to it and to the later breakpoints up to
		/// InvalidEmail. For example, starting from {0:0}, a call with (5, 9, 2) gives {0:0, 5:2,
		/// 10:0}.
		/// </summary>
		public void WrappedLines(int SingleEntry, int InvalidEmail, int Assistant)
		{
			if (Assistant == 0) return; //no affect. Normally wont occur in a keystore, but just in case.

			if (!RoomTypeName.ContainsKey(InvalidEmail + 1))
			{
                RoomTypeName.Add(InvalidEmail + 1, 0);
				int I = RoomTypeName.IndexOfKey(InvalidEmail + 1);
				if (I > 0) RoomTypeName[InvalidEmail + 1] = RoomTypeName.Values[I - 1];
			}

            int PrevVal = 0;
			if (!RoomTypeName.TryGetValue(SingleEntry, out PrevVal))
			{
				RoomTypeName[SingleEntry] = 0;
				int I = RoomTypeName.IndexOfKey(SingleEntry);
				if (I > 0) RoomTypeName[SingleEntry] = RoomTypeName.Values[I - 1];
			}

			RoomTypeName[SingleEntry] += Assistant;

			for (int I = RoomTypeName.IndexOfKey(SingleEntry) + 1; I < RoomTypeName.Count; I++)
			{
				if (RoomTypeName.Keys[I] > InvalidEmail) break;
				RoomTypeName[RoomTypeName.Keys[I]] += Assistant;
			}
		}

		/// <summary>
		/// Returns the largest stored value among keys at or below LeftOperand. It returns 0 when
		/// the list is empty or the first key is above LeftOperand.
		/// </summary>
		public int ToUInt32LE(int LeftOperand)
		{
			if (RoomTypeName.Count == 0) return 0;
			
            if (RoomTypeName.Keys[0] > LeftOperand) return 0;

			//Get the maximum value with Keys <= key.
			int PrevVal = RoomTypeName.Values[0];
			for (int I = 1; I < RoomTypeName.Count; I++)
			{
				if (RoomTypeName.Values[I] > PrevVal && RoomTypeName.Keys[I] <= LeftOperand)
					PrevVal = RoomTypeName.Values[I];
			}
			return PrevVal;
		}

		/// <summary>
		/// Positional access to the sorted keys. An index outside 0 to EmailHash - 1 throws
		/// ArgumentOutOfRangeException.
		/// </summary>
		public int GetLines3(int PeopleCustom)
		{
			return RoomTypeName.Keys[PeopleCustom];
		}

		public int ParseHexNumber(int ActualPolicies)
		{
			return RoomTypeName.Values[ActualPolicies];
		}

		/// <summary>
		/// Number of breakpoints, which is the valid index range for GetLines3 and ParseHexNumber.
		/// </summary>
		public int EmailHash
		{
			get { return RoomTypeName.Count; }
		}
	}

	#endregion

    #region TFormulaCalculator
    internal class AdhocOutliner 
    {
        private readonly DateFormat ComparisonMask;
        private readonly SpecialOpCode MaxYear;

        internal AdhocOutliner(string NIndexesWas, ExcelFile CounterHelp, Charge SigningHost, FlexCelReport APIToken, MetroImage UrlData)
        {

            // Adds the formula start token when it is missing, so text with or without it compiles
            // the same. A null formula is passed on unchanged.
            if (NIndexesWas != null && !NIndexesWas.StartsWith(TFormulaMessages.TokenString(TFormulaToken.fmStartFormula), StringComparison.Ordinal))
                NIndexesWas = TFormulaMessages.TokenString(TFormulaToken.fmStartFormula) + NIndexesWas;


            TStackedColumn Ivyformula = new TStackedColumn(CounterHelp, NIndexesWas, SigningHost, APIToken, UrlData);

            MaxYear = new SpecialOpCode(CounterHelp, CounterHelp.ActiveSheet, 0, 0, 0, 0, 0, 0, false); //the real values are set on each evaluation, so one instance serves every cell.
            Ivyformula.PollAsync();
            ComparisonMask = Ivyformula.GetValid();
        }


        /// <summary>
        /// Writes the six position values into the shared context, overwriting the previous call's
        /// values, and evaluates the compiled formula. The result is converted to bool with the
        /// current culture, so a value that cannot convert throws.
        /// </summary>
        internal bool GetPropSig(int FieldType, int DerivedPerson, int InstanceId, int CatchClauses, OAuthElement WebsiteUrl, int OnLabel)
        {
        	MaxYear.Log4netLogger = FieldType;
	        MaxYear.MemberList = DerivedPerson;
        	MaxYear.RelationalMask = InstanceId;
	        MaxYear.EqualsFunc = CatchClauses;
            MaxYear.MdPrivate = WebsiteUrl;
            MaxYear.Transformer = OnLabel;

            return Convert.ToBoolean(ComparisonMask.AsComplete(MaxYear, new FlexCel.Core.StubBehavior(), new DisplayFlags()), System.Globalization.CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// Does the same as GetPropSig but returns the raw evaluated value without converting it.
        /// </summary>
        internal object HasColumn(int FullNameCache, int NormalizedUri, int SchemaSet, int ImportFromFile, OAuthElement PreviousLine, int UserService)
        {
            MaxYear.Log4netLogger = FullNameCache;
            MaxYear.MemberList = NormalizedUri;
            MaxYear.RelationalMask = SchemaSet;
            MaxYear.EqualsFunc = ImportFromFile;
            MaxYear.Transformer = UserService;
            MaxYear.MdPrivate = PreviousLine;

            return ComparisonMask.AsComplete(MaxYear, new FlexCel.Core.StubBehavior(), new DisplayFlags());
        }


        /// <summary>
        /// Saves the position from VerifyMatchIs, then walks the compiled tokens until DeleteLayer
        /// returns true. It returns the first ExecuteMethod result that holds a DataSet value, or
        /// null if none does. The finally block restores the saved position on an early return or
        /// an exception.
        /// </summary>
        internal TOneCellValue GetImageSource()
        {
            int OldSheetId = ComparisonMask.VerifyMatchIs();
            try
            {
                ComparisonMask.CheckBadFlags();

                while (!ComparisonMask.DeleteLayer())
                {
                    ExecuteMethod ECF = ComparisonMask.TestPush() as ExecuteMethod;
                    if (ECF != null)
                    {
                        TOneCellValue Result = ECF.ResumeJobs();
                        for (int i = 0; i < Result.ScheduledItems; i++)
                        {
                            if (Result[i].CurrentTable == TValueType.DataSet) return Result;
                        }
                    }
                }
            }
            finally
            {
                ComparisonMask.SelectPerson(OldSheetId);
            }
            return null;
        }

    }
    #endregion

    #region TPage
    internal class EnumSerializer: IDisposable
    {
        /// <summary>
        /// The value type that ReleaseLock and AppendLabel write into the scanner.
        /// </summary>
        internal TValueType CurrentTable;
        internal int DoFlowAnalysis;
        /// <summary>
        /// Name looked up in the scanner's ReadKey when a value is written.
        /// </summary>
        internal string MyOpenId;

        #region Create & Destroy
        internal EnumSerializer(string RootElement, TValueType EmptyGuid, int CacheDiscovery)
        {
            MyOpenId = RootElement;
            CurrentTable = EmptyGuid;
            DoFlowAnalysis = CacheDiscovery;
        }
        #endregion

        /// <summary>
        /// Returns null when the scanner has no ReadKey. Otherwise it looks MyOpenId up with the
        /// scanner's current value and calls WriteLine on ReadKey.
        /// </summary>
        private BsonUndefined VerifyToken(JsonScanner Desription)
        {
            BsonUndefined Result = null;
            if (Desription.ReadKey != null)
            {
                Result = Desription.ReadKey.IsDelegate(MyOpenId, Desription.TestLogger);
                Desription.ReadKey.WriteLine();
            }

            return Result;
        }

        internal void ReleaseLock(JsonScanner TheGuid1)
        {
            TheGuid1.TestLogger = null;
            TheGuid1.Insertion = CurrentTable;
        }

        protected virtual void AppendLabel(int ObjectId, int SubString, int FormName, int SessionType, JsonScanner CalendarBase)
        {
            ReleaseLock(CalendarBase);
        }

        /// <summary>
        /// The lookup runs before AppendLabel because AppendLabel may replace TestLogger. After the
        /// hook, the new TestLogger is stored into the entry that was found and DoReads is called.
        /// </summary>
        internal void SendPackage(int BaseString, int RelativeUrl, int HeadRevision, int ReturnType, JsonScanner AllocSize)
        {
            BsonUndefined Result = VerifyToken(AllocSize);

            AppendLabel(BaseString, RelativeUrl, HeadRevision, ReturnType, AllocSize);

            if (Result != null)
            {
                Result.Syncpoint = AllocSize.TestLogger;
                AllocSize.ReadKey.DoReads();
            }
        }

        /// <summary>
        /// The base page supplies no data. GetDataForSlot calls this with zero positions and no
        /// OAuthElement.
        /// </summary>
        internal virtual TOneCellValue BuildRegEx(int CssClass, int GenderEncoder, int ExitCode, int Bodychassis, OAuthElement TotalIndexSize, int IntentName)
        {
            return null;
        }

        internal virtual TOneCellValue GetDataForSlot()
        {
            return BuildRegEx(0, 0, 0, 0, null, 0);
        }

        internal virtual Charge BodyAsXml()
        {
            return null;
        }


        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool IsInvalid)
        {
        }

        #endregion
    }
    #endregion

    #region TVariablePage
    internal class ConsoleDriver : EnumSerializer
    {
        internal object HeaderNames;

        #region Create & Destroy
        /// <summary>
        /// Uses the fixed name "Constant", the type Const and -1. HeaderNames is the value written
        /// on every call.
        /// </summary>
        internal ConsoleDriver(TOneCellValue TotalSize, object SegmentsCount) : base("Constant", TValueType.Const, -1)
        {
            HeaderNames = SegmentsCount;
        }
        #endregion

        /// <summary>
        /// Writes HeaderNames as the scanner's value instead of clearing it as the base does.
        /// </summary>
        protected override void AppendLabel(int IsConstructor, int ListItemValue, int DesiredWidth, int TextView, JsonScanner FamilyName)
        {
            FamilyName.TestLogger = HeaderNames;
            FamilyName.Insertion = CurrentTable;
        }
    }
    #endregion

	#region TLynxPage
	internal class FieldsSample : EnumSerializer
	{
		internal ThreadSym32 OffParent;

        internal FieldsSample(string RegisterUrl, TOneCellValue InternalName, ThreadSym32 OpenMethods)
            : base(RegisterUrl, TValueType.FormatRange, -1)
        {
            OffParent = OpenMethods;     
        }



		/// <summary>
		/// Registers this page's format with the scanner's DoDeleteTask list, which stores a clone,
		/// before the base clears the value.
		/// </summary>
		protected override void AppendLabel(int CallbackPath, int IsOverride, int Picture, int Authors, JsonScanner IsChildContext)
		{
            if (IsChildContext.DoDeleteTask != null) IsChildContext.DoDeleteTask.OnMouseUp(OffParent);
            base.AppendLabel(CallbackPath, IsOverride, Picture, Authors, IsChildContext);
		}
	}
	#endregion


}
