/*
 * Keeps each item's dictionary entry on a list position, moving it to another equal item elsewhere
 * when that position goes away.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class SqlQueryPager: Dictionary<OsFlavor, int>
	{
		internal void SendAsset(OsFlavor NextCommandId, Projections ModifierToken, int FidOrder)
		{
			Remove(NextCommandId);

			for (int i = 0; i < ModifierToken.Changing; i++)
				if (FidOrder != i && ModifierToken[i].Equals(NextCommandId))
				{
					base[ModifierToken[i]] = i;
					return;
				}
		}
	}
}
