/*
 * String-to-int map that compares keys ordinally, so case matters.
 */
using System;
using System.Collections.Generic;

namespace FlexCel.Core
{
	internal sealed class GetHelper: Dictionary<string, int>
	{
		public GetHelper() : base(StringComparer.Ordinal)
		{
		}
	}
}
