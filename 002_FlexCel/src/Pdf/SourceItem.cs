/*
 * Runs nested lookups named by records against the buffer, passing level + 1 so depth is tracked.
 * EnterFaulted also calls SetupFixture with position afterwards.
 */
using FlexCel.Core;

namespace FlexCel.Pdf
{
	internal class SourceItem : CloudsEffect
	{
		protected void AsOperator(WebApiConfig[] records, JsonTokenType buffer, LabelsRange lookups, int level, int position, CrudReport filter)
		{
			// Levels up to 100 proceed; anything deeper throws ErrTooManyNestedObjects, which
			// stops cyclic or runaway nesting.
			if (level > 100) FlxMessages.ThrowException(FlxErr.ErrTooManyNestedObjects);
			for (int i = 0; i < records.Length; i++)
			{
				WebApiConfig tag = records[i];
				// Records whose lookup index is past the table are ignored.
				if (tag.StartOnLoad < lookups.mc329664c3c2348eebaf266fc2942277a)
				{
					AddSeats seatData = lookups[tag.StartOnLoad];
					for (int r = 0; r < seatData.Greater.Length; r++)
					{
						FileMetadata seat = seatData.Greater[r];
						// Only the first entry that succeeds is applied for each record.
						if (seat != null && seat.GetFolderValue(buffer,lookups, level + 1, filter, seatData.LabelOutput)) break;
					}
				}
			}
		}

		protected void EnterFaulted(WebApiConfig[] records, JsonTokenType buffer, LabelsRange lookups, int level, int position, int[] data, int dataIndex, CrudReport filter)
		{
			if (level > 100) FlxMessages.ThrowException(FlxErr.ErrTooManyNestedObjects);
			for (int i = 0; i < records.Length; i++)
			{
				WebApiConfig tag = records[i];
				if (tag.StartOnLoad < lookups.mc329664c3c2348eebaf266fc2942277a)
				{
					AddSeats seatData = lookups[tag.StartOnLoad];
					for (int r = 0; r < seatData.Greater.Length; r++)
					{
						FileMetadata seat = seatData.Greater[r];
						if (seat != null && seat.SetRangeIL(buffer, lookups, level + 1, data, dataIndex, filter, seatData.LabelOutput)) break;
					}
				}
			}

			buffer.SetupFixture(position);
		}
	}
}
