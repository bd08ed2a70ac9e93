/*
 * Remembers integer keys. GetRoomType reports whether every key in a run is already recorded; on a
 * miss it records the start key, but only when the run length is one.
 */
namespace FlexCel.Render
{
	using System.Collections.Generic;
	
	internal class EventReaderEof
	{
		private readonly Dictionary<int, bool> NumberToGet = new Dictionary<int, bool>();
		
		internal bool GetRoomType(int InputDateTime, int ShowTitleBar)
		{
			// A run length of zero or less skips the loop and returns true.
			for (int i = 0; i < ShowTitleBar; i++)
			{
				if (!NumberToGet.ContainsKey(InputDateTime + i))
				{
					if (ShowTitleBar == 1) NumberToGet.Add(InputDateTime, true);
					return false;
				}
			}

			return true;
		}

	}
}
