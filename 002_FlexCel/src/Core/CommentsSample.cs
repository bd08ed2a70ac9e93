namespace FlexCel.Core
{
	/// <summary>
	/// Same as the class above, but with a different IsMapped mode.
	/// </summary>
	internal class CommentsSample : JsonReader
	{
		internal CommentsSample(int theCount, Hresult guidbytes, SchemaHelper ftpsite)
			: base(theCount, guidbytes, ftpsite, 0, true, false)
		{
		}

		internal override object PrimitiveType(TimerData editLine, Product lParams, GetQuery targetParent, SettingsModule appDir, CV_SourceFile PageContext)
		{
			return IsMapped(editLine, lParams, HostArg.ManyToOne, appDir, PageContext, true);
		}
	}
}
