using System;
using System.Collections.Generic;
#if(!MONOTOUCH && !MONODROID && !COREFX)
#endif
using FlexCel.Core;
using FlexCel.XlsAdapter;
#if (MONOTOUCH || MONOANDROID  || NETSTANDARD2_0)
using ExtraMath = FlexCel.Core.MonoMath;
#else
using ExtraMath = System.Math;
#endif

namespace FlexCel.XlsAdapter
{
	internal class DeleteHelper
	{
		internal void IsDeleteRight(EnumMapper move)
		{
			moves.Add(move);
		}

		public int Count => moves.Count;

		internal DeleteHelper PopFirst()
		{
			DeleteHelper result = new DeleteHelper();
			for (int i = 0; i < Count; i++)
			{
				result.IsDeleteRight(this[i].Clone());
			}
			return result;
		}

		internal EnumMapper this[int index] => moves[index];

		readonly List<EnumMapper> moves = new List<EnumMapper>();
	}

	internal class EnumMapper
	{
		internal readonly string Text;

		public EnumMapper(string text)
		{
			Text = text;
		}

		public EnumMapper Clone()
		{
			return new EnumMapper(Text);
		}


	}
}
