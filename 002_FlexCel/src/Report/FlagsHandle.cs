using System;
using System.Collections.Generic;
#if (MONOTOUCH || MONODROID)
using FlxColType = FlexCel.Core.TClassicColDictionary;
#else
using FlexCel.XlsAdapter;
#endif
using FlexCel.Core;
using System.Security.Cryptography;

namespace FlexCel.Report 
{
	internal static class FlagsHandle
	{
		internal static string[] Insert(string NullTwo, string MapFunction)
		{
			if (NullTwo == null || MapFunction == null || MapFunction.Length == 0) return new string[0];

			List<string> Result = new List<string>();
			int i = 0;

			do
			{
				int i2 = NullTwo.IndexOf(MapFunction, i, StringComparison.Ordinal);
				if (i2 < 0) i2 = NullTwo.Length;

				Result.Add(NullTwo.Substring(i, i2 - i));
				i = i2 + MapFunction.Length;
			}
			while (i < NullTwo.Length);

			return Result.ToArray();
		}
	}
}
