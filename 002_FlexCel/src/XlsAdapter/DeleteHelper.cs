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

		/// <summary>The number of parts (<see cref="Count"/>), under the name the xlsx writer reads it by.</summary>
		internal int r25381ebea0594fa3a4d004c0a372f6bf => Count;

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

		/// <summary>The XML of the part (<see cref="Text"/>), under the name the xlsx writer reads it by.</summary>
		internal string z31e899d8d5c04094a0e32a75cce7ed6d => Text;

		public EnumMapper Clone()
		{
			return new EnumMapper(Text);
		}


	}
}
