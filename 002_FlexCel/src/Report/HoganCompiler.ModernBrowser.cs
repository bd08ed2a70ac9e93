/*
 * Implements an IF tag. The factory splits the tag text into a condition and two branch values. At
 * each cell the evaluator tests the condition and picks one branch. It logs which branch was taken
 * when a log holder exists, then evaluates that branch into the same result holder. The condition
 * and both branches are built once and reused for every cell.
 */
using System;
using FlexCel.Core;


namespace FlexCel.Report
{
	#region HoganCompiler
	internal class HoganCompiler : TFormatDictionaries
	{
		//If statement or if function.
	private ContinueKind GlobalLevel;
	private string Sticky;

	private TOneCellValue BlockSize;

	private TOneCellValue AccountName;

	internal HoganCompiler(string ReadTimeout, TOneCellValue Namespaces, string IsMainAssembly, ContinueKind ResponseNonce, TOneCellValue IssuedUtc, TOneCellValue CorEval2) :
		base(ReadTimeout, TValueType.IF, -1)
		{
			GlobalLevel = ResponseNonce;
			BlockSize = IssuedUtc;
			AccountName = CorEval2;
			Sticky = IsMainAssembly;
		}

		/// <summary>
		/// Both branch values are owned here; the base cleanup runs in finally even if disposing a
		/// branch throws.
		/// </summary>
		protected override void Dispose(bool IsSuccess)
		{
			try
			{
				if (IsSuccess)
				{
					if (BlockSize != null) BlockSize.Dispose();
					if (AccountName != null) AccountName.Dispose();
				}
			}
			finally
			{
				base.Dispose(IsSuccess);
			}
		}

		internal static HoganCompiler IEnumToArray(ExcelFile IsFriend, JsonTokenType Endtime, int IsEmptyElement, LayoutParser LastStatus, FlexCelReport CounterName, TOneCellValue TooltipText, TRichString TokenLength, TRichString SelectionStart)
		{
		
			string If;
			TRichString[] L = new TRichString[3];
			// L gets at most three parts: the condition, the true value and the false value. A
			// missing or blank condition stops with ErrMissingArgs.
			ManualEncoding.ToHttpCall(TokenLength, SelectionStart, L, true); 

			if (L[0] == null ||string.IsNullOrEmpty(L[0].ToString().Trim()))
				FlxMessages.ThrowException(FlxErr.ErrMissingArgs, TokenLength.ToString());

			If = L[0].ToString();

			// Each branch gets its own copy of the start position because GetIcon may move it by
			// reference.
			int StartPos = IsEmptyElement;
			int EndPos = IsEmptyElement;
			return new HoganCompiler(TokenLength.ToString(), TooltipText, If, new ContinueKind(If, IsFriend, LastStatus, CounterName, Endtime),
				ManualEncoding.CreateBaseName(ManualEncoding.GetIcon(IsFriend, L[1], ref StartPos), IsFriend, Endtime, StartPos, LastStatus, CounterName), 
				ManualEncoding.CreateBaseName(ManualEncoding.GetIcon(IsFriend, L[2], ref EndPos), IsFriend, Endtime, EndPos, LastStatus, CounterName));
		}

		protected override void Described(int AcceptEncoding, int Projects, int BeginRegexType, int Quoting, SingletonCache WebsiteUrl)
		{
			base.Described(AcceptEncoding, Projects, BeginRegexType, Quoting, WebsiteUrl);
			
			TOneCellValue T = FindAs(AcceptEncoding, Projects, BeginRegexType, Quoting, WebsiteUrl.StartMouseXY, WebsiteUrl.LineBottom);
			if (WebsiteUrl.StartMouseXY != null)
			{
				// The second argument is true only when the true branch was chosen.
				WebsiteUrl.StartMouseXY.Asymmetric(Sticky, T == BlockSize);
			}
			T.UnclosedTest(AcceptEncoding, Projects, BeginRegexType, Quoting, WebsiteUrl);
		}

		internal override TOneCellValue FindAs(int TypeUnderTest, int ProjectContent, int ListItemValue, int LChevronToken, SafeMode UploadDate, int IsDefType)
		{
			if (GlobalLevel.EndOfWord3(TypeUnderTest, ProjectContent, ListItemValue, LChevronToken, UploadDate, IsDefType))
				return BlockSize;
			else
				return AccountName;
		}		
	}
	#endregion
}
