/*
 * Defines formula tokens that are compared for equality through GetCursorPos and copied through
 * TestNoLock. InformationDto evaluates a what-if table cell. It asks the workbook for the table
 * range and its input cells, writes them into the state returned by Indexes.Redraw(), and then
 * reads the result cell with that state. The EntityType subclasses do no work of their own and
 * hand Evaluate, ReadResolution and LoadFullName back to the token list. Singletons and readonly
 * tokens return themselves from TestNoLock, Failed changes its kind in place through
 * ForController, and Commit copies its array when cloned.
 */
using FlexCel.Core;
using System.Security;
using System.Security.Cryptography;

namespace FlexCel.Core
{
	#region InformationDto
	//=================== C L A S S ==========================
    internal class InformationDto : TParsedToken
	{
        /// <summary>
        /// Both numbers are stored one below what GetWhatIfTable expects, and Evaluate adds one to
        /// each before the lookup.
        /// </summary>
        internal int FnDo16;
        internal int SyncRoot;

		#region Internal Methods
		internal InformationDto(int Converted, int Permanant)
			: base((int)PlaceholderContext.Idle)
		{
			FnDo16 = Converted;
			SyncRoot = Permanant;
		}
		#endregion

        #region Internal Properties
		internal override TParsedTokenKind TokenKind
		{
			get {return TParsedTokenKind.PftPositive;}
		}
		#endregion

		#region Private Methods
		/// <summary>
		/// Equal only when the base check passes and the other token is an InformationDto with the
		/// same two numbers.
		/// </summary>
		internal override bool GetCursorPos(TParsedToken TargetFolder)
		{
			if (!base.GetCursorPos(TargetFolder)) return false;

			InformationDto aR = TargetFolder as InformationDto;
			if (aR == null) return false;
            if (aR.FnDo16 != FnDo16 || aR.SyncRoot != SyncRoot) return false;

			return true;
		}
		#endregion

		#region Internal Methods
		internal override object Evaluate(
            CommandScript AuthorName,
            TFormulaCellContext SizeLimit,
            TRangeAggregator GlobalReadLock,
            TEvalState Indexes,
            TEvaluationId ExternAlias)
		{
            // Every state change below goes to argumentPlatform. The side reads for AttemptResolve
            // and Textview still use the unchanged Indexes, and only the final read uses
            // argumentPlatform.
            TEvalState argumentPlatform = Indexes.Redraw();

            // Records the context's Emails and TestRead values, each plus one, together with its
            // sheet, in the new state.
            argumentPlatform.Events = (int)SizeLimit.Emails + 1;
            argumentPlatform.KnownInfo = (int)SizeLimit.TestRead + 1;
            argumentPlatform.WrappedCommand = SizeLimit.Sheet;

            // Without a workbook there is no table to query, so the result is #N/A, the same as
            // when GetWhatIfTable finds no range.
            if (SizeLimit.Workbook == null) return TFlxFormulaErrorValue.ErrNA;
            TCellAddress oldInputCell;
            TCellAddress oldFormulaCell;
            // FnDo16 and SyncRoot go in one-based. The call also returns the table's two input
            // cells, and either of them may be null.
            TXlsCellRange srcRange = SizeLimit.Workbook.GetWhatIfTable(SizeLimit.Sheet, FnDo16 + 1, SyncRoot + 1, out oldInputCell, out oldFormulaCell);
            if (srcRange == null) return TFlxFormulaErrorValue.ErrNA;

            // A missing input cell sets SharedCache to sheet, row and column zero, and Coral
            // follows the same pattern below.
            if (oldInputCell != null)
            {
                argumentPlatform.SharedCache.ForkedReader = SizeLimit.Sheet;
                argumentPlatform.SharedCache.PostIncrement = oldInputCell.Row;
                argumentPlatform.SharedCache.MdFamANDAssem = oldInputCell.Col;
            }
            else
            {
                argumentPlatform.SharedCache.ForkedReader = 0;
                argumentPlatform.SharedCache.PostIncrement = 0;
                argumentPlatform.SharedCache.MdFamANDAssem = 0;
            }

            if (oldFormulaCell != null)
            {
                argumentPlatform.Coral.ForkedReader = SizeLimit.Sheet;
                argumentPlatform.Coral.PostIncrement = oldFormulaCell.Row;
                argumentPlatform.Coral.MdFamANDAssem = oldFormulaCell.Col;
            }
            else
            {
                argumentPlatform.Coral.ForkedReader = 0;
                argumentPlatform.Coral.PostIncrement = 0;
                argumentPlatform.Coral.MdFamANDAssem = 0;
            }

            // Top is used minus one as the row above the range, so a top of zero or less leaves no
            // such row and gives #REF!.
            if (srcRange.Top <= 0) return TFlxFormulaErrorValue.ErrRef;
            // For example, a range with Top 5 and Left 3 gives rowOffset 4, the row just above it,
            // and colFirstOffset 2, the column just left of it.
            int rowOffset = srcRange.Top - 1;
            int colFirstOffset = srcRange.Left - 1;
            int columnIndex;
            int rowIndex;

            // When TryGetByFirst succeeds, the column read at the end is the context's TestRead
            // plus one and no side value is kept. Otherwise the column is the one left of the
            // range, and AttemptResolve holds the cell in the row above the range at the context's
            // column.
            if (argumentPlatform.SharedCache.TryGetByFirst())
            {
                rowIndex = (int)SizeLimit.TestRead + 1;
                argumentPlatform.AttemptResolve = null;
            }
            else
            {
                rowIndex = colFirstOffset;
                argumentPlatform.AttemptResolve = SizeLimit.Workbook.Adjust(SizeLimit.Sheet, rowOffset, (int)SizeLimit.TestRead + 1, -1, Indexes, ExternAlias);
            }

            // Mirrors the step above for the other axis. On success the row is the context's
            // Emails plus one. Otherwise the row is the one above the range, and Textview holds
            // the cell at the context's row in the column left of the range.
            if (argumentPlatform.Coral.TryGetByFirst())
            {
                columnIndex = (int)SizeLimit.Emails + 1;
                argumentPlatform.Textview = null;
            }
            else
            {
                columnIndex = rowOffset;
                argumentPlatform.Textview = SizeLimit.Workbook.Adjust(SizeLimit.Sheet,  (int)SizeLimit.Emails + 1, colFirstOffset, -1, Indexes, ExternAlias);
            }
            // Adjust takes the row before the column, so columnIndex supplies the row and rowIndex
            // the column. With the example and both checks failing, this reads row 4, column 2,
            // the corner cell outside the range.
            return SizeLimit.Workbook.Adjust(SizeLimit.Sheet, columnIndex, rowIndex, -1, argumentPlatform, ExternAlias);
		}

		#endregion
	}
    #endregion

	#region EntityType (abstract)
	//=================== CLASS ==========================

    internal abstract class EntityType : TParsedToken
    {
        protected EntityType(int SuggestedState)
            : base(SuggestedState)
        {
        }

        /// <summary>
        /// The token carries no value of its own, so Dependency evaluates the next token with the
        /// same context, aggregator, state and id.
        /// </summary>
        internal override object Evaluate(
            CommandScript Dependency,
            TFormulaCellContext PaddingBottom,
            TRangeAggregator ProductName,
            TEvalState IsThis,
            TEvaluationId TimeFormatDay)
            => Dependency.EvaluateNextWith(PaddingBottom, ProductName, IsThis, TimeFormatDay);

        /// <summary>
        /// Reference resolution is likewise handed to CallLocation.TestMonthShift.
        /// </summary>
        internal override object ReadResolution(
            CommandScript CallLocation,
            TFormulaCellContext ModelResult,
            TEvalState Tenant,
            TEvaluationId DebuggerCore)
            => CallLocation.TestMonthShift(ModelResult, Tenant, DebuggerCore);

        /// <summary>
        /// The answer comes from the token that Picture.RemapFunction() returns, not from this
        /// token.
        /// </summary>
        internal override bool LoadFullName(CommandScript Picture)
            => Picture.RemapFunction().LoadFullName(Picture);
    }
    #endregion

    #region General
    //=================== S I N G L E T O N  =======================
    internal class General : EntityType
    {
        /// <summary>
        /// Shared single instance. The constructor is private, so every General token in use is
        /// this object.
        /// </summary>
        internal static readonly General PrepareCount = new General();

        #region Private Methods
        private General() : base((int)PlaceholderContext.Idle) { }
        #endregion

        #region Internal Properties
        internal override TParsedTokenKind TokenKind
        {
            get { return TParsedTokenKind.ExpiresToken; }
        }
        #endregion

        #region Internal Methods
        internal override TParsedToken TestNoLock()
        {
            //Immutable
            return this;
        }

        #endregion
    }
    #endregion



    #region Failed
    //=================== CLASS==========================
    internal class Failed : EntityType
    {
        /// <summary>
        /// Returned as TokenKind. ForController can replace it after construction.
        /// </summary>
        private TParsedTokenKind Parentheses;
        internal int IsClosed;

        #region Internal Methods
        internal Failed(TParsedTokenKind RouteName, int EmptyMember)
            : base((int)PlaceholderContext.Idle)
        {
            Parentheses = RouteName;
            IsClosed = EmptyMember;
        }
        #endregion

        #region Internal properties
        internal override TParsedTokenKind TokenKind
        {
            get { return Parentheses; }
        }
        #endregion

        /// <summary>
        /// Changes the kind of this same instance instead of making a new token, so every holder of
        /// the token sees the new kind. Priority is not used.
        /// </summary>
        internal override TParsedToken ForController(TParsedTokenKind MappedType, TTokenCache Priority)
        {
            Parentheses = MappedType;
            return this;
        }

        /// <summary>
        /// Two tokens match only when the other casts to Failed and has the same kind and the same
        /// IsClosed value.
        /// </summary>
        internal override bool GetCursorPos(TParsedToken Datetime)
        {
            if (!base.GetCursorPos(Datetime)) return false;

            Failed aR = Datetime as Failed;
            if (aR == null) return false;
            if (aR.Parentheses != Parentheses || IsClosed != aR.IsClosed) return false;
            return true;
        }
    }
    #endregion

    #region Commit
    //=================== CLASS==========================
    internal class Commit : Failed
    {
        internal OPWrapper2[] SeeOther;

        #region Internal Methods
        internal Commit(TParsedTokenKind Threads, OPWrapper2[] RotateCW, int IsWrapper)
            : base(Threads, IsWrapper)
        {
            SeeOther = RotateCW;
        }
        #endregion

        #region Internal Methods
        internal override TParsedToken TestNoLock()
        {
            // MemberwiseClone would leave both tokens sharing one array. Cloning SeeOther gives
            // the copy its own array, though Array.Clone is shallow, so elements of reference type
            // stay shared.
            Commit newType = (Commit)MemberwiseClone();
            newType.SeeOther = (OPWrapper2[])SeeOther.Clone();
            return newType;
        }

        internal override bool GetCursorPos(TParsedToken ParentGroup)
        {
            if (!base.GetCursorPos(ParentGroup)) return false;
            Commit aR = ParentGroup as Commit;
            if (aR == null) return false;
            // Only the array lengths are compared, not their elements.
            if (aR.SeeOther.Length != SeeOther.Length) return false;
            return true;
        }

        #endregion
    }
    #endregion

    #region TaskItem
    //=================== CLASS==========================
    internal class TaskItem : Failed
    {
        /// <summary>
        /// Adds nothing to Failed: kind, IsClosed and equality all come from the base class.
        /// </summary>
        internal TaskItem(TParsedTokenKind Strict, int Street)
            : base(Strict, Street)
        {
        }
    }
    #endregion


    #region LongParser
    //=================== CLASS==========================
    internal class LongParser : Failed
    {
        /// <summary>
        /// Like TaskItem, all behaviour comes from Failed.
        /// </summary>
        internal LongParser(TParsedTokenKind GroupKeyword, int Length)
            : base(GroupKeyword, Length)
        {
        }
    }
    #endregion

    #region GeoNearHits
    //=================== CLASS ==========================
    internal abstract class GeoNearHits : EntityType
    {
        #region Constructors
        internal GeoNearHits(int Superposition)
            : base((int)PlaceholderContext.Idle)
        {
        }
        #endregion

        #region Internal Properties
        internal override TParsedTokenKind TokenKind
        {
            // Every token derived from GeoNearHits reports Declare unless it overrides this.
            get { return TParsedTokenKind.Declare; }
        }
        #endregion
    }
    #endregion

    #region Comment
    //=================== S I N G L E T O N  =======================
    internal sealed class QnAMakerResult : GeoNearHits
    {
        /// <summary>
        /// Single shared instance, reachable only through this field because the constructor is
        /// private.
        /// </summary>
        internal static readonly QnAMakerResult QuoteArray = new QnAMakerResult();

        #region Private Methods
        private QnAMakerResult()
            : base((int)PlaceholderContext.Idle)
        {
        }
        #endregion

        #region Internal Methods
        internal override TParsedToken TestNoLock()
        {
            //immutable
            return this;
        }
        #endregion
    }

    #endregion

    #region DockBarItem
    //=================== CLASS ==========================
    internal class DockBarItem : GeoNearHits
    {
        /// <summary>
        /// All three fields are readonly and set once, which is why TestNoLock can hand out this
        /// same instance.
        /// </summary>
        internal readonly bool Participants;
        internal readonly FakeScheduler ViewData;
        internal readonly int OAKLEY1024;

        #region Constructors
        internal DockBarItem(FakeScheduler AssemblyList, int FontWeight, bool RegexValidator)
            : base((int)PlaceholderContext.Idle)
        {
            ViewData = AssemblyList;
            OAKLEY1024 = FontWeight;
            Participants = RegexValidator;
        }
        #endregion

        #region Private Methods
        internal override bool GetCursorPos(TParsedToken CompleteCalled)
        {
            if (!base.GetCursorPos(CompleteCalled)) return false;

            DockBarItem aR = CompleteCalled as DockBarItem;
            if (aR == null) return false;
            // After the base check, all three fields must match for the tokens to count as equal.
            if (aR.Participants != Participants || aR.OAKLEY1024 != OAKLEY1024 || aR.ViewData != ViewData) return false;

            return true;
        }
        #endregion

        #region Internal Methods
        internal override TParsedToken TestNoLock()
        {
            //immutable
            return this;
        }
        #endregion
    }

    #endregion

    #region PrintTime
    //=================== CLASS ==========================
    internal class PrintTime : GeoNearHits
    {
        /// <summary>
        /// The only data this token carries. GetCursorPos compares it, and subclasses such as
        /// RouterNode inherit that check.
        /// </summary>
        internal int CompletedEvent;

        #region Constructors
        internal PrintTime(int ReadWindow)
            : base((int)PlaceholderContext.Idle)
        {
            CompletedEvent = ReadWindow;
        }

        #endregion

        #region Private Methods
        internal override bool GetCursorPos(TParsedToken ConnectTimeout)
        {
            if (!base.GetCursorPos(ConnectTimeout)) return false;

            PrintTime aR = ConnectTimeout as PrintTime;
            if (aR == null) return false;
            if (aR.CompletedEvent != CompletedEvent) return false;

            return true;
        }
        #endregion
    }

    #endregion

    #region RouterNode
    /// <summary>
    /// Adds nothing to PrintTime, which stores and compares the number.
    /// </summary>
    internal class RouterNode : PrintTime
    {
        internal RouterNode(int HasNestedTypes)
            : base(HasNestedTypes) { }
    }

    #endregion

    #region DepObjFixture
    //=================== S I N G L E T O N  =======================
    internal class DepObjFixture : NewImageDialog
    {
        /// <summary>
        /// Shared instance built with 1, kind Declare and a function entry for
        /// SpecialType.AreNotEqual whose second value is null.
        /// </summary>
        internal static readonly DepObjFixture DaysOfWeek = new DepObjFixture();

        #region Private Methods
        private DepObjFixture() : base(1, TParsedTokenKind.Declare, new TFunctionAndCache(SpecialType.AreNotEqual, null)) { }
        #endregion

        #region Internal Methods
        /// <summary>
        /// Unlike Failed.ForController, the requested kind is ignored and the shared instance is
        /// returned unchanged, so the singleton is never altered.
        /// </summary>
        internal override TParsedToken ForController(TParsedTokenKind HasPath, TTokenCache Unvalidated)
        {
            //Immutable type
            return this;
        }
        #endregion

    }
    #endregion
}
