/*
 * Keeps each item's dictionary entry pointing at a list position, moving it to another equal item
 * when its own position is dropped.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class CV_methodprop: Dictionary<EnumSpec, int>
	{
		internal void UnscheduleJob(EnumSpec ExpandedIcon, TheConstructor CancelCommand, int MINUTES)
		{
			// The key is dropped first, so it stays absent when no other equal item exists.
			Remove(ExpandedIcon);

			for (int i = 0; i < CancelCommand.Changing; i++)
				if (MINUTES != i && CancelCommand[i].Equals(ExpandedIcon))
				{
					base[CancelCommand[i]] = i;
					return;
				}
		}
	}

}
