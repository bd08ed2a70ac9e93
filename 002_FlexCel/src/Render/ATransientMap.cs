/*
 * Picks a size factor and a divisor from the subscript or superscript flags, then divides a
 * measured text height by that divisor.
 */
using FlexCel.Core;

namespace FlexCel.Render
{
	internal struct ATransientMap
	{
		internal double WriteRoles;
		internal double PerfServer;

		internal ATransientMap(TFlxFontStyles SenderName)
		{
			// Subscript is tested first, so it wins when both flags are set.
			if ((SenderName & TFlxFontStyles.Subscript) != 0)
			{
				WriteRoles = 2.0 / 3.0;
				PerfServer = 8;
			}
			else if ((SenderName & TFlxFontStyles.Superscript) != 0)
			{
				WriteRoles = 2.0 / 3.0;
				PerfServer = -1.5;
			}
			else
			{
				WriteRoles = 1;
				PerfServer = 0;
			}
		}

		internal double AddInstance(GroupBy Values3, TUIFont CartSuppliers)
		{
			if (PerfServer != 0)
			{
				// A height of 12 gives 1.5 for subscript and -8 for superscript.
				return Values3.EditableRoot(FragmentData.TextSearch, CartSuppliers, null).Height / PerfServer;
			}
			else
				return 0;
		}
	}
}
