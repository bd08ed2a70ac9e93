/*
 * Gathers tagged cells and items, then writes them as structure elements. Closed counts cells per
 * row, measured from the first row seen, and requires consecutive content numbers. OnNameChanged
 * writes one TD per counted cell under its row's TR when the sheet has a TreeHelper. It also
 * writes one Chart or Figure element per item under the sheet element, and hands the items' number
 * range to the sheet through Querystring.
 */
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Pdf
{
	internal class XmlFormatter
	{
		private readonly List<NancyViewData> AutomationTags = [];

		private readonly List<int> ActiveAges = [];
		private int CbFrame;
		private int IlKeywords = -1;
		private int BlendComboBox = -1;

		internal void FlushAll(int AppliedOn, string TaskPath, MockDbFactory BaseChar)
		{
			AutomationTags.Add(new(AppliedOn, TaskPath, BaseChar));
		}

		internal void Closed(int LastUsedAt, int OrderReference, int WindowIsOpen)
		{
			// The first call fixes the base content number and the base row. Later calls throw
			// ErrInternal on an out-of-sequence number or a lower row.
			if (CbFrame == 0)
			{
				IlKeywords = WindowIsOpen;
				BlendComboBox = LastUsedAt;
			}
			else
			{
				if (IlKeywords + CbFrame != WindowIsOpen) FlxMessages.ThrowException(FlxErr.ErrInternal);

				if (LastUsedAt < BlendComboBox) FlxMessages.ThrowException(FlxErr.ErrInternal);
			}

			CbFrame++;
			int Field;
			for (Field = ActiveAges.Count; Field <= LastUsedAt - BlendComboBox; Field++)
			{
				ActiveAges.Add(0);
			}

			int Toks = LastUsedAt - BlendComboBox;
			int DictLine = ActiveAges[Toks];
			ActiveAges[Toks] = DictLine + 1;
		}

		internal void OnNameChanged(ErrorUtilities FlowDetails, IPdfPageTagger MyName)
		{
			int TrefList;
			if (FlowDetails.Reverse)
			{
				int AthleteHeader = MyName.GetObjectIds(CbFrame);

				int Iperson = 0;
				for (int Role = 0; Role < ActiveAges.Count; Role++)
				{
					FlowDetails.CreateComboBox(AthleteHeader + Iperson, BlendComboBox + Role, ActiveAges[Role]);
					for (int RolePerson = 0; RolePerson < ActiveAges[Role]; RolePerson++)
					{
						// Cells in rows 5, 5 and 7 with content numbers 10 to 12 give TDs for 10
						// and 11 under row 5's TR, and a TD for 12 under row 7's TR.
						MyName.AddContentTag(AthleteHeader + Iperson, FlowDetails.WriteAclRoles() + BlendComboBox - 1 + Role, IlKeywords + Iperson, "TD", null);
						Iperson++;
					}
				}
			}
			TrefList = MyName.GetObjectIds(AutomationTags.Count);
			for (int TagIndex = 0; TagIndex < AutomationTags.Count; TagIndex++)
			{
				MyName.AddContentTag(TrefList + TagIndex, FlowDetails.ButtonAuto, AutomationTags[TagIndex].Oldest3, AutomationTags[TagIndex].LastExtent, AutomationTags[TagIndex].ProtectedField);
			}

			FlowDetails.Querystring(new(TrefList, AutomationTags.Count));
		}
	}
}
