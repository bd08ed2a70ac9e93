namespace FlexCel.Core
{
	/// <summary>
	/// Multiplies each incoming value into the running result, so the result is the product of all
	/// values seen.
	/// </summary>
	internal class SettingList: ActionOption
	{
		internal SettingList(int ptgPos, LoggerCacheKey wwAutoSort, GtkExtensions cellPos)
			: base(ptgPos, wwAutoSort, cellPos, 0, false, true)
		{
		}

		internal override object ReadUInt16(CommandScript wwTimeout, LeafMethodList primaryColor, DataReportBase wwMatchLength, PintaCore radius, Manifest wwCategory)
		{
			return base.ReadUInt16(wwTimeout, primaryColor, XshdSpan.Annotation, radius, wwCategory);
		}

		internal override void GetExtensions(double result, ref double returnText, bool xStatus, DataReportBase specificRouteName)
		{
			// When the flag is set, the value replaces the running result instead of being
			// multiplied in; values 2, 3, 4 give 24.
			if (!xStatus)	
			{
				returnText = returnText * result;
			}
			else
			{
				returnText = result;
			}
		}
	}
}
