/*
 * A mutable name and value pair whose name can be filled in after construction.
 */
namespace FlexCel.Core
{
	using System.Diagnostics.CodeAnalysis;

	internal struct DtoSubObject
	{
		public string WriteFloat;
		public object RequestBody;

		public DtoSubObject(string name, object value)
		{
			WriteFloat = name;
			RequestBody = value;
		}
	}
}
