/*
 * Maps integers to integers, raising an invalid-file error on absent keys and shifting values down
 * after one is removed.
 */
using System.Collections.Generic;

namespace FlexCel.XlsAdapter
{
	internal  class AdoAdapter
	{
		private readonly Dictionary<int, int> ColorDict;

		internal AdoAdapter()
		{
			ColorDict = new Dictionary<int, int>();
		}

		internal  void ForeachLine(int key, int value)
		{
			ColorDict.Add(key, value);
		}

		internal  int this[int key] 
		{get { int result; if (!ColorDict.TryGetValue(key, out result)) {XlsMessages.ThrowException(XlsErr.ErrExcelInvalid); } return result;}
		 set { ColorDict[key] = value;}}

		internal Dictionary< int,int>.KeyCollection Keys 
		{get { return ColorDict.Keys;}}

		internal  void SafeGetTypes(int removedValue)
		{
			// Keys are copied so values can be reassigned without changing the dictionary
			// mid-enumeration; values 3 and 5 with removedValue 4 become 3 and 4.
			foreach (int key in new List<int>(ColorDict.Keys))
			{
				if (ColorDict[key] > removedValue) 
					ColorDict[key] = checked(ColorDict[key] - 1);			
			}
		}
	}
}
