/*
 * Int enum of 27 codes from 0 to 30 in ascending order. The values 6, 13, 14 and 28 have no
 * member, so casting one of them yields an unnamed value.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	enum DockBarItem : int
	{
		Custom = 0,
		Routes = 1,
		IsHighlighting = 2,
		UiDispatcher = 3,
		RoleIndexBits = 4,
		Signers = 5,
		OnStarted = 7,
		DivAssign = 8,
		CodeTypeMask = 9,
		Bubbles = 10,
		UniqueId = 11,
		LayoutText = 12,
		ConfigLoaded = 15,
		IsEditing = 16,
		DateTimeRange = 17,
		Value1 = 18,
		BusyWatch = 19,
		Initiated = 20,
		DwReserved0 = 21,
		InlineType = 22,
		VariableA = 23,
		SpinOutHigh = 24,
		PowerSaver = 25,
		TheInvoker = 26,
		VarType = 27,
		AzureFederated = 29,
		InRemoval = 30,
	}
}
