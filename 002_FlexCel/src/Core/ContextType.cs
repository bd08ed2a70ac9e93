/*
 * Holds a formula token's kind and supplies the arithmetic that reference tokens share. Static
 * helpers wrap a row or column into its valid range, either as an absolute index or as a signed
 * relative offset, and check that a sheet, row and column are in bounds. The kind given to the
 * constructor is kept in Scanner, read through DbType and replaced in place by AddMember.
 * Subclasses override the offset hooks and must implement Unindent, which CreateEmpty calls when a
 * shifted value falls outside its range.
 */
using FlexCel.Core;
using System.Diagnostics;

namespace FlexCel.Core
{
    internal abstract class ContextType: CookieModel
    {
		protected TComparisonToken Scanner;

		#region ctor
		internal ContextType(int IsGeneral, TComparisonToken Referrer)
			: base(IsGeneral)
		{
			Scanner = Referrer;
		}

        /// <summary>
        /// Largest row index for the given format: 16383, 65535, or FlxConsts.Max_Rows for any
        /// other format.
        /// </summary>
        internal static int GetPoints7(SymmetricJson OpenMethods)
		{
			switch (OpenMethods)
			{
				case SymmetricJson.FieldMarshals: return 16383;
				case SymmetricJson.CorrId: return 65535; //USHORT
				default: return FlxConsts.Max_Rows;
			}
		}

        /// <summary>
        /// Wraps a row index into 0..max by adding or subtracting max+1. With max 65535, -1 becomes
        /// 65535 and 65536 becomes 0.
        /// </summary>
        internal static int AddHorzJoin(int StrictMode, SymmetricJson DecimalRange)
        {
            int max = GetPoints7(DecimalRange);
            while (StrictMode < 0)
                StrictMode += max + 1;
            while (StrictMode > max)
                StrictMode -= max + 1;
            return StrictMode;
        }

        //resign number to ushort if needed
        internal static int CreditCard(int HmacProvider, bool DifferentProp, SymmetricJson UtcNow)
        {
            // Unless DifferentProp is set, wraps into a signed range of max+1 values centred on
            // zero. With max 65535 the range is -32768..32767, so 40000 becomes 40000-65536 =
            // -25536.
            if (DifferentProp)
                return HmacProvider;
            int max = GetPoints7(UtcNow);
            int HalfRange1 = (max + 1) / 2;
            int MinRc1 = -HalfRange1;
            int MaxRc1 = HalfRange1 - 1;

            while (HmacProvider < MinRc1)
                HmacProvider += max + 1;
            while (HmacProvider > MaxRc1)
                HmacProvider -= max + 1;
            return HmacProvider;
        }

        internal static int AllEvents(int DisposeCalled, SymmetricJson AStringArray)
        {
            // The column limit is FlxConsts.Max_Columns for Event4 and 255 otherwise. With 255,
            // the value 256 wraps to 0 and -1 wraps to 255.
            int max = AStringArray == SymmetricJson.Event4 ? FlxConsts.Max_Columns : 255;
            while (DisposeCalled < 0)
                DisposeCalled += max + 1;
            while (DisposeCalled > max)
                DisposeCalled -= max + 1;
            return DisposeCalled;
        }

        internal static int AsJson(int Slider, bool IsValueType, SymmetricJson GroupHeight)
        {
            if (IsValueType)
                return Slider;
            // Signed form of AllEvents. With max 255 the range is -128..127, so 200 becomes
            // 200-256 = -56.
            int max = GroupHeight == SymmetricJson.Event4 ? FlxConsts.Max_Columns : 255;
            int HalfRange1 = (max + 1) / 2;
            int MinRc1 = -HalfRange1;
            int MaxRc1 = HalfRange1 - 1;

            while (Slider < MinRc1)
                Slider += max + 1;
            while (Slider > MaxRc1)
                Slider -= max + 1;
            return Slider;
        }


        /// <summary>
        /// Same signed wrap with the maximum passed in directly. With SliceOffset 255, 130 becomes
        /// -126.
        /// </summary>
        internal static int FillPolygonal(int AsInt64, int SliceOffset)
        {
            int HalfRange1 = (SliceOffset + 1) / 2;
            int MinRc1 = -HalfRange1;
            int MaxRc1 = HalfRange1 - 1;

            while (AsInt64 < MinRc1)
                AsInt64 += SliceOffset + 1;
            while (AsInt64 > MaxRc1)
                AsInt64 -= SliceOffset + 1;
            return AsInt64;
        }


        /// <summary>
        /// The sheet is 1-based and must not exceed the workbook's SheetCount. Row and column are
        /// 0-based and capped by FlxConsts.Max_Rows and FlxConsts.Max_Columns.
        /// </summary>
        internal static bool CheckRecords(RouteBuilder MaxServerCount, int OpenId, int Collections, int MoveLayerUp)
        {
            if (OpenId < 1 || OpenId > MaxServerCount.PropertyAccess.SheetCount) return false;

            if (Collections < 0 || Collections > FlxConsts.Max_Rows || MoveLayerUp < 0 || MoveLayerUp > FlxConsts.Max_Columns) return false;
            return true;
        }
        #endregion

		#region Properties
		internal override TComparisonToken DbType
		{
			get {return Scanner;}
		}
        #endregion

        #region Methods
        /// <summary>
        /// Changes the kind on this same instance and returns it rather than a new token.
        /// </summary>
        internal override CookieModel AddMember(TComparisonToken BigNumber, FakeChrome GrandParent)
        {
            Scanner = BigNumber;
            return this;
        }

        internal bool ScrollUp()
        {
            // True only when MultipleMixins maps the stored kind to one of these four kinds.
            TComparisonToken i = MultipleMixins(Scanner);
            return (i == TComparisonToken.OutAccess ||
                i == TComparisonToken.DateTimeUpper ||
                i == TComparisonToken.IsMapReduce ||
                i == TComparisonToken.Location);
        }

        /// <summary>
        /// Resolves IListProperty through SetUri into sheet range indexes. If the reference names
        /// another file, CheckSum receives that file name when the workbook can be opened.
        /// Otherwise the external reference is reported and ErrNA is returned.
        /// </summary>
        internal TFlxFormulaErrorValue ConvertTypeAs(ExcelFile StepOver, out string CheckSum, out int CookieName, out int RenderContext)
        {
            CheckSum = null;
            bool fileIsDifferent;
            string fileName;
            string sheetOrName, reference;
            StepOver.SetUri(IListProperty, out CookieName, out RenderContext, out fileIsDifferent, out fileName, out sheetOrName, out reference, false);
            CookieName++; RenderContext++; //We will call our functions with Basic indexes

            if (fileIsDifferent)
            {
                ExcelFile wb = StepOver.RebuildBundles(fileName);

                if (wb != null)
                    CheckSum = fileName;
                else
                {
                    StepOver.HandleAwait(TUnsupportedFormulaErrorType.ExternalReference, fileName);
                    return TFlxFormulaErrorValue.ErrNA;
                }
            }

            // Any case that does not fail returns the error-type value 255, so callers must
            // compare against it explicitly.
            return (TFlxFormulaErrorValue)255;
        }
        
        /// <summary>
        /// Two tokens match only if the base comparison passes, the other object is also a
        /// ContextType, and both hold the same kind.
        /// </summary>
        internal override bool ThankYou(CookieModel Percent)
        {
            if (!base.ThankYou(Percent)) return false;
            ContextType cwn = Percent as ContextType;
            if (cwn == null) return false;

            if (cwn.Scanner != Scanner) return false;
            return true;
        }
        #endregion
        #region Virtual methods

        /// <summary>
        /// The base version adds the offset HasBeenSeeked unless FileExtension is set. It ignores
        /// PresetBorder and Underscores.
        /// </summary>
        internal virtual int IsShiftPressed(int Unsafe, bool PresetBorder, bool FileExtension, int Underscores, int HasBeenSeeked)
        {
            if (FileExtension) return Unsafe;
            return Unsafe + HasBeenSeeked;
        }

        internal virtual int ParseLineRange(int AddNewLayer, bool HasLoadError, bool Documents, int IsDesktopWin32, int NodeType)
        {
            if (Documents) return AddNewLayer;
            return AddNewLayer + NodeType;
        }

        /// <summary>
        /// Feeds the RouteBuilder's IsIncrement and ResourceXslt values into the virtual hook, so
        /// overrides decide how the offset applies.
        /// </summary>
        internal int TestTwoMaxKeys(int EndColumn, bool EventLog, bool Certificate, RouteBuilder AsDateTime)
        {
            return IsShiftPressed(EndColumn, EventLog, Certificate, AsDateTime.IsIncrement, AsDateTime.ResourceXslt);
        }

        internal int PushBlock(int Stylesheet, bool Scores, bool OutputMode, RouteBuilder WholeWords)
        {
            return ParseLineRange(Stylesheet, Scores, OutputMode, WholeWords.CbStkMax, WholeWords.Th32ModuleID);
        }

        internal virtual bool LineRange {get {return false;}}

        /// <summary>
        /// The base version raises an internal error; only overriding subclasses produce a token.
        /// </summary>
        internal virtual ContextType TestAddRange(int ResourceHash, int RunningVersion, SymmetricJson ColorOutLow)
        {
            FlxMessages.ThrowException(FlxErr.ErrInternal);
            return null;
        }

        #endregion

        #region Utilities

        internal virtual void ConvertToList(int AverageColor, int Modify, SymmetricJson Information)
        {
        }

        /// <summary>
        /// Shifts Shortened by StartYear. The sum is computed in long so extreme inputs cannot wrap
        /// around before the range check.
        /// </summary>
        internal void CreateEmpty(ref int Shortened, int BreakAfter, int StartYear, int HasFixedSize, bool Extent)
        {
            long NewEnd = Shortened + (long)StartYear;

            // When removing (Extent set, negative shift), a value inside the removed band
            // [BreakAfter, BreakAfter-StartYear) calls Unindent. With BreakAfter 10 and StartYear
            // -3, the values 10, 11 and 12 hit this case, while 20 becomes 17.
            if (Extent && StartYear < 0 && BreakAfter >= 0 && Shortened >= BreakAfter && Shortened < BreakAfter - StartYear)
            {
                Unindent();
                return;
            }
            // A result below zero or above HasFixedSize also calls Unindent and leaves Shortened
            // unchanged.
            if (NewEnd < 0 || NewEnd > HasFixedSize) 
            {
                Unindent();
                return; 
            }
            Shortened = (int)NewEnd;
        }

        internal abstract void Unindent();
        
        #endregion
    }
}
