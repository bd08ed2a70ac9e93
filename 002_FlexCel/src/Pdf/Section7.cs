/*
 * LeafUQuad holds the three tables shared by both passes. Each pass reads tags from the buffer,
 * turns each tag into lookup indexes through CallVirt and runs that lookup's entries at every
 * buffer position. At each position the first entry that reports success stops the search.
 * QueryOperator calls GetFolderValue, while Traced calls SetRangeIL with the extra data.
 */
namespace FlexCel.Pdf
{
    internal abstract class LeafUQuad
    {
		public ReactiveObject ReloadTimer = new ReactiveObject();
		public FakeInputModel CallVirt = new FakeInputModel();
		public LabelsRange Postfix = new LabelsRange();
	}


	internal class QueryOperator : LeafUQuad
	{
		internal void EnqueuWorkItem(JsonTokenType buffer, CrudReport filter)
		{
			ParseException[] chars = buffer.w3dd710be63a24680abc6a2c7e2ebfd9c;
			if (chars == null || chars.Length == 0) return;
			for (int i = 0; i < chars.Length; i++)
			{
				ushort[] seatNo = CallVirt.SetSaveContext(chars[i]);
				if (seatNo == null) continue;
				for (int j = 0; j < seatNo.Length; j++)
				{
					AddSeats seatData = Postfix[seatNo[j]];
					// When ForUpdate holds (LineStartPos 8), positions are walked with
					// WpfDoEvents, PrepareMessage and OnLeave instead of FromYaml, GetTextArea and
					// Evaluate.
					if (seatData.ForUpdate(true))
					{
						buffer.WpfDoEvents();
						while (buffer.PrepareMessage())
						{
							for (int r = 0; r < seatData.Greater.Length; r++)
							{
								FileMetadata seat = seatData.Greater[r];
								// Entries after the first one that returns true are not tried at
								// this position.
								if (seat != null && seat.GetFolderValue(buffer,Postfix, 0, filter, seatData.LabelOutput)) break;
							}
							buffer.OnLeave();
						}
					}
					else
					{
						buffer.FromYaml();
						while (buffer.GetTextArea())
						{
							for (int r = 0; r < seatData.Greater.Length; r++)
							{
								FileMetadata seat = seatData.Greater[r];
								if (seat != null && seat.GetFolderValue(buffer,Postfix, 0, filter, seatData.LabelOutput)) break;
							}
							buffer.Evaluate();
						}
					}
				}
			}
		}
	}

	internal class Traced : LeafUQuad
	{
		internal void AddFormField(JsonTokenType buffer, int[] data, int dataIndex, CrudReport filter)
		{
			ParseException[] chars = buffer.c71a3c994780e4491be2ce632fa7a957a;
			if (chars == null || chars.Length == 0) return;
			for (int i = 0; i < chars.Length; i++)
			{
				ushort[] seatNo = CallVirt.SetSaveContext(chars[i]);
				if (seatNo == null) continue;
				for (int j = 0; j < seatNo.Length; j++)
				{
					// Each lookup index restarts the walk from FromYaml, so lookups run one after
					// another over the whole buffer.
					buffer.FromYaml();
					while (buffer.GetTextArea())
					{
						AddSeats seatData = Postfix[seatNo[j]];
						for (int r = 0; r < seatData.Greater.Length; r++)
						{
							FileMetadata seat = seatData.Greater[r];
							if (seat != null && seat.SetRangeIL(buffer, Postfix, 0, data, dataIndex, filter, seatData.LabelOutput)) break;
						}

						buffer.Evaluate(); 
					}
				}
			}
		}
}
}
