namespace FlexCel.Core
{
	/// <summary>
	/// Like the other IsMapped wrappers, but constructed with the first flag set to true.
	/// </summary>
	internal class TypeManager : JsonReader
	{
		internal TypeManager(int theCount, Hresult guidbytes, SchemaHelper ftpsite)
			: base(theCount, guidbytes, ftpsite, 0, true, false)
		{
		}

		internal override object PrimitiveType(TimerData editLine, Product lParams, GetQuery targetParent, SettingsModule appDir, CV_SourceFile PageContext)
		{
			return IsMapped(editLine, lParams, HostArg.InputDocument, appDir, PageContext, true);
		}
	}
}
