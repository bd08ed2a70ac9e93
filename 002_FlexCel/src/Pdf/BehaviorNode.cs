/*
 * Collects a numeric width for each character and renders them as a bracketed PDF array of sorted
 * character codes. A run of two or more keys with equal width is written as first code, last code
 * and width, and is dropped when that width equals the 1000 default. Every other key goes into a
 * "code [w w ...]" group, and consecutive keys share one group.
 */
using System;
using System.Collections.Generic;
using System.Text;
using FlexCel.Core;
using FlexCel.Pdf;

namespace FlexCel.Pdf
{
	internal class BehaviorNode
	{
		private Dictionary<char, double> NamesToDests;
		private int defaultValue = 1000;

		public BehaviorNode()
		{
			NamesToDests = new Dictionary<char,double>();
		}

		public void MediaFeatures(char key, double value)
		{

			// The first value stored for a key wins, and later calls with the same key are
			// ignored.
			if (NamesToDests.ContainsKey(key)) return;
			
			NamesToDests[key] = value;
		}

		public int Splice()
		{
			return defaultValue;
		}

		public string UnloadClass()
		{
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			sb.Append(HttpParameter.TestEqual(TPdfToken.OpenArray));

			SByteEnum keys = new SByteEnum(NamesToDests.Keys);
			keys.Sort();

			if (keys.Count <= 0)
			{
				sb.Append(HttpParameter.TestEqual(TPdfToken.CloseArray));
				return sb.ToString();
			}

			int currentW = Convert.ToInt32(NamesToDests[keys[0]], System.Globalization.CultureInfo.InvariantCulture);
			int firstkey = 0;
			int prevKey = Convert.ToInt32(keys[0]);
			bool previousConsecutive = false;
			bool inGroup = false;

			// The loop runs one step past the last key so the final run is flushed, and at i ==
			// Count the key repeats the last one. For example, with A=500, B=500 and C=600,
			// reaching C emits the range 65 66 500, and the end emits 67 [600].
			for(int i = 1; i <= keys.Count; i++)
			{
				char key = (i == keys.Count) ? keys[i - 1]: keys[i];
				int w = Convert.ToInt32(NamesToDests[key]);

				if (w != currentW || i == keys.Count)
				{
					if (firstkey + 1 < i)
					{
						if (inGroup) sb.Append(HttpParameter.TestEqual(TPdfToken.CloseArray) + HttpParameter.PostValue);
						inGroup = false;
						if (currentW != defaultValue)
						{
							int offset = 1;
							if (i == keys.Count) offset = 0;

							sb.Append(SspiPackage.CompileFormat(prevKey) + " "+ SspiPackage.CompileFormat(Convert.ToInt32(key - offset) + " "));
							sb.Append(currentW + HttpParameter.PostValue);
						}

					}
					else
					{
						if (!previousConsecutive)
						{
							if (inGroup) sb.Append(HttpParameter.TestEqual(TPdfToken.CloseArray) + HttpParameter.PostValue);
							inGroup = false;
							sb.Append(prevKey.ToString() + " "+ HttpParameter.TestEqual(TPdfToken.OpenArray));
							inGroup = true;
						}
						else sb.Append(" ");
						sb.Append(currentW);
					}


					previousConsecutive = prevKey + 1 == key;
					prevKey = key;
					firstkey = i;
					currentW = w;
				}
			}		

			if (inGroup) sb.Append(HttpParameter.TestEqual(TPdfToken.CloseArray) + HttpParameter.PostValue);
			sb.Append(HttpParameter.TestEqual(TPdfToken.CloseArray));
			return sb.ToString();

		}

	}
}
