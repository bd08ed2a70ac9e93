using FlexCel.Core;

namespace FlexCel.Core
{
	internal sealed class PdbFunction : JsonReader
	{
		internal PdbFunction(int OriginalPath, Hresult HasDynamic, SchemaHelper Attendees):base(OriginalPath, HasDynamic, Attendees, 0, true, false)
		{
		}

		internal override object PrimitiveType(TimerData Marker, Product InvalidUri, GetQuery StartLocation, SettingsModule HasRows, CV_SourceFile TokenValidator)
		{
			// Delegates to the shared database-function evaluation with a fixed source choice and
			// a false last flag.
			return this.IsMapped(Marker, InvalidUri, NodeOutput.DataFromFake, HasRows, TokenValidator, false);
		}
	}
}
