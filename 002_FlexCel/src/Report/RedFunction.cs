/*
 * Handles the automatic page-break tag. HasLineInfo splits the tag's parameters into at most two
 * texts, and the constructor turns them into a percent and a page scale. Each evaluation then
 * copies both values into the DataApi result after the base evaluation.
 */
namespace FlexCel.Report
{
	 internal class RedFunction: SystemTime
	{
        private readonly int PageScale;
        private readonly int Percent;

        internal RedFunction(string TagText, TOneCellValue Value, string PercentText, string PageScaleText):
			base(TagText, TValueType.AutoPageBreaks, -1)
		{
            Percent = ParsePercent(PercentText, 20, FlexCel.Core.FlxErr.ErrInvalidAutoPageBreaksPercent);
            PageScale = ParsePercent(PageScaleText, 95, FlexCel.Core.FlxErr.ErrInvalidAutoPageBreaksPageScale);
        }

        /// <summary>
        /// Empty or null text gives DefaultValue. Otherwise the number is truncated by the int
        /// cast, so "33.9" yields 33, and non-numeric text or a value outside 0..100 raises Err
        /// with the text.
        /// </summary>
        static private int ParsePercent(string Text, int DefaultValue, FlexCel.Core.FlxErr Err)
        {
            int Result = -1;
            
            if (Text == null || Text.Length == 0) Result = DefaultValue;
			else
			{
				double d;
				if (FlexCel.Core.DoubleClass.TestYearChange(Text, System.Globalization.CultureInfo.InvariantCulture, out d))
				{
					Result = (int)d;
				}
				else
				{
                    FlexCel.Core.FlxMessages.ThrowException(Err, Text);
				}
			}

            if (Result < 0 || Result > 100) FlexCel.Core.FlxMessages.ThrowException(Err, Text);
            return Result;
        }

        static internal RedFunction HasLineInfo(FlexCel.Core.TRichString TagText, TOneCellValue Value,  FlexCel.Core.TRichString ParamText)
		{
            System.Collections.Generic.List<FlexCel.Core.TRichString> Args = new System.Collections.Generic.List<FlexCel.Core.TRichString>();
			ClassMapBase.OnSwitchMode(TagText, ParamText, Args);
			if (Args.Count > 2) FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrTooMuchArgs, TagText);
			// Missing arguments become empty strings, so ParsePercent falls back to its defaults
			// of 20 and 95.
			string a = Args.Count < 1? "": FlexCel.Core.CustomLanguage.GetSecondaries(Args[0]);
			string b = Args.Count < 2? "": FlexCel.Core.CustomLanguage.GetSecondaries(Args[1]);

			return new RedFunction(TagText.ToString(), Value, a, b);
		}		

        protected override void Dictionary1(int Row, int Col, int RowOffset, int ColOffset, DataApi Values)
		{
			base.Dictionary1(Row, Col, RowOffset, ColOffset, Values);

			// These are written after base.Dictionary1, so the base evaluation cannot overwrite
			// them.
			Values.LogRecord = Percent;
			Values.SiteUrl = PageScale;
		}
	}
}
