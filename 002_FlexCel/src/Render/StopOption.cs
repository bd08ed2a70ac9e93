/*
 * Routes an integer value to one of three static handlers chosen by the record type.
 */
using FlexCel.Core;

namespace FlexCel.Render
{
	internal class StopOption
	{
		public void WithNode(byte[] data, IFlxGraphics g)
		{
		}

		private static void WriteTypeID(UsageProcessor recordType, long position, int value)
		{
			// Record types other than these three match no case, so nothing is called for them.
			switch (recordType)
			{
				case UsageProcessor.Profiles:
					Decode(value);
					break;

				case UsageProcessor.InternalId:
					OnCommit(value);
					break;

				case UsageProcessor.ParentHwnd:
					AddChildren(value);
					break;
			}
		}

		private static void Decode(int value)
		{
		}

		private static void OnCommit(int value)
		{
		}

		private static void AddChildren(int value)
		{
		}
	}
}
