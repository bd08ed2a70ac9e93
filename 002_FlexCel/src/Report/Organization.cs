/*
 * An IF-type report value: UpdateRecord splits its argument text into a condition and two branch
 * expressions, and each output evaluates the condition through a Sprite to pick one branch. The
 * chosen branch then fills the same IsExpression. This happens after the base output has run and,
 * when MinLine exists, after the condition text and the branch taken have been reported to it.
 * Only the two branch values are disposed here; the Sprite is not.
 */
using FlexCel.Core;

namespace FlexCel.Report
{
	internal class Organization: CustomLanguage
	{
		#region Constructors
		internal Organization(string ImportBuilder, TOneCellValue DevModules, string ModifiersSource, Sprite CtorCounter, TOneCellValue emailFormat, TOneCellValue ItemPriceInfo): base(ImportBuilder, TValueType.IF)
		{
			TextViewImpl = CtorCounter;
			LastStatus = emailFormat;
			Containers = ItemPriceInfo;
			ChunkId = ModifiersSource;
		}

		internal static Organization UpdateRecord(ExcelFile ViewName, TextEventArgs _command, int ResultData, DataBag CurrencySymbol, FlexCelReport ImportId, TOneCellValue DefaultExpression, TRichString IfProperty, TRichString StringLength)
		{
			TRichString[] args = new TRichString[3];
			// The three slots are read as condition text, value when true and value when false.
			ToUnixTime.CreateTypeMap(IfProperty, StringLength, args);
			// Each branch gets its own copy of ResultData, because AddWidget may change it by
			// reference before WithConversion uses it.
			int pImg = ResultData;
			int falseImg = ResultData;
			return new Organization(IfProperty.ToString(), DefaultExpression, args[0].ToString(), new Sprite(args[0].ToString(), ViewName, CurrencySymbol, ImportId, _command), ToUnixTime.WithConversion(ToUnixTime.AddWidget(ViewName, args[1], ref pImg), ViewName, _command, pImg, CurrencySymbol, ImportId), ToUnixTime.WithConversion(ToUnixTime.AddWidget(ViewName, args[2], ref falseImg), ViewName, _command, falseImg, CurrencySymbol, ImportId));
		}
		
		#endregion

		protected override void Dispose(bool processContext)
		{
			try
			{
				if (processContext)
				{
					if (LastStatus != null) LastStatus.Dispose();
					if (Containers != null) Containers.Dispose();
				}
			}
			finally
			{
				base.Dispose(processContext);
			}			
		}

		protected override void OutputToJson(int UTCFileTime, int SettingsMessage, int VisioDiagram, int FromProgress, IsExpression Bookreader)
		{
			base.OutputToJson(UTCFileTime, SettingsMessage, VisioDiagram, FromProgress, Bookreader);
			TOneCellValue r = Decorated(UTCFileTime, SettingsMessage, VisioDiagram, FromProgress, Bookreader.MinLine, Bookreader.ProjectionId);
			// The boolean passed is whether the true branch was the one chosen.
			if (Bookreader.MinLine != null) Bookreader.MinLine.Method(ChunkId, (object)(r == LastStatus));
			r.MatchReference(UTCFileTime, SettingsMessage, VisioDiagram, FromProgress, Bookreader);
		}

		internal override TOneCellValue Decorated(int boardNameVAR, int cookieValue, int coFetchSize, int statementPosition, MouseDevice Substitutions, int DefaultLanguage)
		{
			// The condition is evaluated again on every call rather than cached.
			if (TextViewImpl.ReferenceClass(boardNameVAR, cookieValue, coFetchSize, statementPosition, Substitutions, DefaultLanguage)) return LastStatus;
			return Containers;
		}

		private string ChunkId;
		private Sprite TextViewImpl;
		private TOneCellValue LastStatus;
		private TOneCellValue Containers;

	}
}
