/*
 * Turns stored bytes into text, either as UTF-16 or through a supplied encoding, chosen by
 * RouteDialog's flag. LoadMaps pairs that text with PersistLogs to build an LRUItem.
 */
using System;
using System.Text;


namespace FlexCel.XlsAdapter
{
	#region FunctionNodeHeader

	internal class FunctionNode
	{
		internal FlexCel.Core.LRUItem LoadMaps(FlexCel.Core.EndpointModel encoding)
		{
			return new FlexCel.Core.LRUItem(PersistLogs, ShortTypeName.DryRunTypeMap(encoding));
		}

		internal UInt32 PersistLogs;

		internal RouteDialog ShortTypeName;
	}
	#endregion

	#region FunctionNode
	internal class RouteDialog
	{
		internal byte[] FHasSEH;
		internal bool Combobox;

		internal RouteDialog(byte[] fromIds, bool p)
		{
			FHasSEH = fromIds;
			Combobox = p;
		}

		internal string DryRunTypeMap(FlexCel.Core.EndpointModel encoding)
		{
			if (Combobox)
			{
				int len = FHasSEH.Length;
				while (len > 1 && (FHasSEH[len - 1] == 0 && FHasSEH[len - 2] == 0)) len -= 2;
				if (len == 0) return string.Empty;
				return Encoding.Unicode.GetString(FHasSEH, 0, len);
			}
			else
			{
				int len = FHasSEH.Length;
				while (len > 0 && FHasSEH[len - 1] == 0) len--;
				if (len == 0) return string.Empty;
				return encoding.JoinScopes(FHasSEH, len);
			}

		}
	}
	#endregion
}
