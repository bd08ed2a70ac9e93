/*
 * Orders cell ranges by their top-left corner: by Top, then Left, or by Left first when the
 * constructor flag is true. Right and Bottom are ignored, so two ranges with the same corner
 * compare equal.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;


namespace FlexCel.Render
{
	internal class RequestSpec : IComparer<TXlsCellRange>
	{
		private bool HiddenForm;

		public RequestSpec(bool ClientMode)
		{
			HiddenForm = ClientMode;
		}

		public int Compare(TXlsCellRange PreField, TXlsCellRange TryBlock)
		{
			int a;

			if (HiddenForm)
			{
				a = PreField.Left.CompareTo(TryBlock.Left);
				if (a != 0) return a;
			}

			a = PreField.Top.CompareTo(TryBlock.Top);
			if (a != 0) return a;

			return PreField.Left.CompareTo(TryBlock.Left);
		}

	}
}
