/*
 * Extends FileActions with a SeatOrderLine. DetokenizeUrl returns the copy built by
 * CanConvertFrom, which copies Data through LookupToken only when Data is not null.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
internal class TypeOfField: FileActions
{
	internal SeatOrderLine Data;

		internal TypeOfField CanConvertFrom() {
			TypeOfField action = new TypeOfField();
			GenTypedArg(action);
			if (Data != null) {
				action.Data = Data.LookupToken();
			}
			return action;
		}

		internal override FileActions DetokenizeUrl() { return CanConvertFrom(); }

}
}
