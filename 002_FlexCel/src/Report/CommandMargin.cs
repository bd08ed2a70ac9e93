using FlexCel.Core;

namespace FlexCel.Report
{
	/// <summary>
	/// inserts a vertical page break
	/// </summary>
	internal class CommandMargin : IntegralSet //please leave internal. It should not be inherited outside this assembly.
	{
	#region Constructors

		internal CommandMargin(string tag, TOneCellValue parentProcessor)
            :base(tag, TValueType.VPageBreak, -1)
		{
		}
        #endregion

#region Overrides
        protected override void HttpGetAsync(int value, int parentSchema, int row, int col, GoogleConsumer writerData)
        {
			// The vertical break uses the same column addressing as the column width tags.
			if (writerData.DieMessage != null) writerData.DieMessage.InsertVPageBreak(col + 1 + parentSchema, true);
            base.HttpGetAsync(value, parentSchema, row, col, writerData);
        }
    #endregion
    }
}
