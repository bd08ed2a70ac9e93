namespace FlexCel.Core
{
	/// <summary>
	/// Minimum: the first value is always taken, and after that only smaller ones replace it.
	/// </summary>
	internal sealed class UnixUtils : JsonReader
	{

		internal UnixUtils(int theCount, Hresult guidbytes, SchemaHelper ftpsite)
			: base(theCount, guidbytes, ftpsite, 0, false, false)
		{
		}

		internal override void StartAttaching(double d, ref double res, bool first, GetQuery culture)
		{
			// The first flag matters because res can start out smaller than any real value, such
			// as 0.
			if (first || d < res)
			{
				res = d;
			}
		}

		internal override object PrimitiveType(TimerData editLine, Product lParams, GetQuery targetParent, SettingsModule appDir, CV_SourceFile PageContext)
		{
			return base.PrimitiveType(editLine, lParams, (GetQuery)SaveAssembly.ExpiresToken, appDir, PageContext);
		}
	}
}
