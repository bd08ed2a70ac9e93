/*
 * Assigns each distinct LevelsEffect a 1-based number in first-seen order and turns numbers into
 * names of prefix, "clip" and two-digit number. The dictionary gives a repeated key its earlier
 * number. The list keeps keys in order, so index i holds the key numbered i+1.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace FlexCel.Render
{
	internal class LongOps
	{
		string Name;
		private Dictionary<LevelsEffect, int> Eval2 = new Dictionary<LevelsEffect, int>();
		private List<LevelsEffect> FileName = new List<LevelsEffect>();


		internal LongOps(string Name)
		{
			if (Name == null)
			{
				this.Name = "";
				return;
			}

			this.Name = Name;
		}


		public string ReadBlobIndex(int FontColor)
		{
			// Format "00" pads to at least two digits: 7 gives "07", while 123 stays "123".
			return Name + "clip" + FontColor.ToString("00");
		}

		internal string TestMethod(LevelsEffect RowKey)
		{
			int i;
			if (Eval2 .TryGetValue(RowKey, out i))    
			{
				return ReadBlobIndex(i);
			}

			FileName.Add(RowKey);
			// Count after Add is the new number, so the third distinct key gets 3 and "clip03".
			Eval2[RowKey] = FileName.Count;

			return ReadBlobIndex(FileName.Count);
		}

		public int CanRemove
		{
			get
			{
				return FileName.Count;
			}
		}


		public LevelsEffect this[int index]
		{
			get
			{
				return FileName[index];
			}
		}
	}
}
