/*
 * Several formula tokens. HashSetHelper and Provider only fix constructor settings for their base
 * classes, and HashSetHelper evaluates through ResumeTrigger with an empty aggregator. NonRequest
 * returns a random number on each evaluation. Grandchild resolves a name reference through the
 * workbook to a value, an error, or a token list that the caller goes on to evaluate.
 * LaunchpadBase computes a one-sided test value from a range, a test value and an optional
 * standard deviation, and reads the range twice when it must estimate the deviation.
 */
namespace FlexCel.Core
{
	#region using
	#endregion


	#region HashSetHelper
	internal sealed class HashSetHelper : DatabaseInfo
	{
		internal HashSetHelper(int Inputs, TParsedTokenKind Bounds, TFunctionAndCache GrandParent)
			: base(Inputs, Bounds, GrandParent, 0, false, false)
		{
		}

	    #region Methods
		internal override object Evaluate(TParsedTokenList Friends, TFormulaCellContext InnerBehavior, TRangeAggregator HasWidget, TEvalState Assistant, TEvaluationId Guilty)
		{
			return ResumeTrigger(Friends, InnerBehavior, ForwardedModel.EmptyNode, Assistant, Guilty, false);
		}

	    #endregion

	}
	#endregion

	#region NonRequest
	internal sealed class NonRequest : TFunctionToken
	{
        #region Variables (1)

        ///<summary>To make sure we initialize the system.random only once</summary>
        internal readonly System.Random GroupNames = new System.Random();

        #endregion


        #region Constructors (1)

		internal NonRequest(TParsedTokenKind UploadScript, TFunctionAndCache ItemsAdded):
			base(0, UploadScript, ItemsAdded)
		{}

        #endregion

		#region Methods

		internal override object Evaluate(TParsedTokenList CryptoKeyStore, TFormulaCellContext CurrentSchemas, TRangeAggregator Notnull, TEvalState Offset, TEvaluationId MemberProvider)
		{
			// NextDouble gives a value in [0, 1); every evaluation of this token draws from the
			// same Random, so successive results continue one sequence.
			return GroupNames.NextDouble();
		}
		#endregion
	}
	#endregion


	#region Grandchild
	internal class Grandchild : AboutEndpoint
	{
		#region Variables (1)

		internal int NotRole;

		#endregion


		#region Constructors (1)

		internal Grandchild(TParsedTokenKind HasLayoutInfo, int IsExplicit, int Layout):
			base(HasLayoutInfo, Layout)
		{
			NotRole = IsExplicit;
		}

        #endregion

		#region Properties (1)

		internal override int OnKeyword
		{
			get 
			{
				return NotRole;
			}
			set
			{
				NotRole = value;
			}
		}

		#endregion

		#region Methods

		/// <summary>
		/// Returns true only in the last case, where DefaultModel is true and Valuefff holds the
		/// name's tokens for the caller to evaluate. Every other path returns false, with the final
		/// result or error already in DefaultModel.
		/// </summary>
		protected override bool GetPercentile(TParsedTokenList PrefixString, TFormulaCellContext Direction, TRangeAggregator InnerSelector, out object DefaultModel, out TParsedTokenList Valuefff, TEvalState HttpResponse, TEvaluationId IntendedFiles)
		{
			string Server; string SheetIndexFromCode; int IndexInList; bool FileArrayIndex; bool FileSections;
			Valuefff = Direction.Workbook.DropIndex(NotRole, OtherCount, out Server, out SheetIndexFromCode, out IndexInList, out FileArrayIndex, out FileSections);

			if (FileSections)
			{
				DefaultModel = TFlxFormulaErrorValue.ErrNA;
				return false;
			}

			// A non-null SheetIndexFromCode means the name points elsewhere: to a function name
			// when FileArrayIndex is set, otherwise to a name in the workbook that Server
			// identifies.
			if (SheetIndexFromCode != null)
			{
				if (FileArrayIndex)
				{
					if (!Direction.Workbook.IsDefinedFunction(SheetIndexFromCode))
					{
						DefaultModel = CreateForSpan(Direction, TUnsupportedFormulaErrorType.MissingFunction, SheetIndexFromCode);
						return false;
					}

					DefaultModel = SheetIndexFromCode;
					return false;
				}

				ExcelFile xls = Direction.Workbook.AddAwaiter(Server);
				if (xls != null)
				{
					int SupportsHTMLPlaceholders = xls.FindNamedRange(SheetIndexFromCode, IndexInList);
					// A named range that can't be found clears Server, which leads to ErrRef just
					// below.
					if (SupportsHTMLPlaceholders < 0) 
					{
						Server = null;
						IndexInList = -1;
					}

					if (Server == null)
					{
						DefaultModel = TFlxFormulaErrorValue.ErrRef;
						return false;
					}

					// The external name is evaluated in a second context pointed at the other
					// workbook, not in Direction. If that workbook can't be set, the result is
					// ErrRef.
					TFormulaCellContext PanelBackColor2 = Direction.TestMinusOne();
					PanelBackColor2.CheckIndex(Direction.Workbook.AddAwaiter(Server));

					if (PanelBackColor2.Workbook == null) 
					{
						DefaultModel = TFlxFormulaErrorValue.ErrRef;
						return false;
					}

					DefaultModel = PanelBackColor2.Workbook.FontLoader(SupportsHTMLPlaceholders, IndexInList, InnerSelector, HttpResponse, IntendedFiles); //Can't do a resume next because we could go out of scope of the context.
					return false;
				}
				// When no workbook is loaded for Server, the result is an unsupported-formula
				// error that names the external reference.
				DefaultModel = CreateForSpan(Direction, TUnsupportedFormulaErrorType.ExternalReference, Server);
				return false;

			}


			// A name with no tokens, or one whose list reports IsPublic, evaluates to ErrName.
			if (Valuefff == null || Valuefff.IsPublic) 
			{
				DefaultModel = TFlxFormulaErrorValue.ErrName;
				return false;
			}

			DefaultModel = true;
			return true;
		}

		
		#endregion

		#region Other
		internal override bool GetCursorPos(TParsedToken FlipHorizontal)
		{

			if (!base.GetCursorPos(FlipHorizontal)) return false;

			Grandchild k = FlipHorizontal as Grandchild;
			if (k == null) return false;

			if (k.NotRole != NotRole) return false;
			return true;
		}

		#endregion
	}
	#endregion


	#region LaunchpadBase
	internal sealed class LaunchpadBase : ElementRule
	{
	    #region Constructors (1)

		internal LaunchpadBase(int UnitPrice, TParsedTokenKind ImageSource, TFunctionAndCache Counter5):
			base(UnitPrice, ImageSource, Counter5)
		{}

        #endregion


		#region Methods

		internal override object Evaluate(TParsedTokenList GrandChild, TFormulaCellContext OpenTime, TRangeAggregator JustADouble, TEvalState Comment, TEvaluationId AggregateType)
		{
			// A value of -1 marks the deviation as not given. A supplied deviation must be above
			// zero or the result is ErrNum, so the check below fires only when the argument was
			// omitted.
			double ErrorDisplayMode = -1;
			if (FArgCount > 2)
			{
				object UseExternalSource = GrandChild.EvaluateNext(OpenTime, Comment, AggregateType);
				if (UseExternalSource is TFlxFormulaErrorValue) return UseExternalSource;

				if (!TParsedToken.Whitespace(UseExternalSource, out ErrorDisplayMode, OpenTime.Dates1904)) return TFlxFormulaErrorValue.ErrValue;
				if (ErrorDisplayMode <= 0) return TFlxFormulaErrorValue.ErrNum;
			}

			object EmptySystem = GrandChild.EvaluateNext(OpenTime, Comment, AggregateType);
			if (EmptySystem is TFlxFormulaErrorValue) return EmptySystem;

			double UnitType;
			if (!TParsedToken.Whitespace(EmptySystem, out UnitType, OpenTime.Dates1904)) return TFlxFormulaErrorValue.ErrValue;

			// The position recorded here is handed to AsWrite before the second pass, so the same
			// range argument is read again with another aggregator.
			int DefaultReference = GrandChild.OutputXml();

			object EatEventItem = GrandChild.EvaluateNextWith(OpenTime, ForwardedModel.EmptyNode, Comment, AggregateType);
			if (EatEventItem is TFlxFormulaErrorValue) return EatEventItem;

			MemberType Funcs = EatEventItem as MemberType;
			if (Funcs == null) return TFlxFormulaErrorValue.ErrValue;
			if (Funcs.ReplicaSet) return Funcs.DoneEvent;
			if (Funcs.Count == 0) return TFlxFormulaErrorValue.ErrNA;

			// Mean of the range: values 2, 4 and 6 give a sum of 12 over Count 3, so 4.
			double FileUtil = Funcs.ContentControl / Funcs.Count;

			if (ErrorDisplayMode < 0) //So the user could skip pre-computing the standard deviation.
			{
				GrandChild.AsWrite(DefaultReference);
				object JustTwoElement = GrandChild.EvaluateNextWith(OpenTime, new Column(FileUtil, false), Comment, AggregateType);
				if (JustTwoElement is TFlxFormulaErrorValue) return JustTwoElement;

				MemberType LaunchReview = JustTwoElement as MemberType;
				if (LaunchReview == null) return TFlxFormulaErrorValue.ErrValue;
				if (LaunchReview.ReplicaSet) return LaunchReview.DoneEvent;
				if (LaunchReview.Count <= 1) return TFlxFormulaErrorValue.ErrDiv0;

				// The second pass's ContentControl divided by Count-1 is taken as the variance,
				// and its square root as the deviation. A single value or a zero variance gives
				// ErrDiv0.
				double SpAndLocal = LaunchReview.ContentControl / (LaunchReview.Count - 1);
				if (SpAndLocal <= 0) return TFlxFormulaErrorValue.ErrDiv0;
				ErrorDisplayMode = System.Math.Sqrt(SpAndLocal);
				if (ErrorDisplayMode <= 0) return TFlxFormulaErrorValue.ErrDiv0;
			}

			double StringData = Funcs.Count;
			// With the values above, a test value of 3 and a given deviation of 2, BadCodec
			// receives (4-3)/2*sqrt(3), about 0.866.
			return 1 - ElementRule.BadCodec((FileUtil - UnitType) / ErrorDisplayMode * System.Math.Sqrt(StringData));

		}
		#endregion
	}
	#endregion

	#region Provider
	internal sealed class Provider : DerivedType
	{
		#region Constructors (1)

		internal Provider(int InfoMessages, TParsedTokenKind EpochPosition, TFunctionAndCache IsUnpausing):
			base(InfoMessages, EpochPosition, IsUnpausing, 0, true)
		{}

        #endregion
	}
	#endregion
}
