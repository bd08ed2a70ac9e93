/*
 * Gathers the tagged content of one element before object ids exist, then emits it. TestBAsA
 * queues standalone items. StylesheetData counts entries per offset from the first NumberOfErrors
 * and requires consecutive ReadingMode values. SendDelete runs once everything is recorded: it
 * reserves ids, tags the counted entries under the OrderSeats FakeProjection when there is one,
 * tags the queued items under its Locality, and records their id range in OrderSeats.
 */
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Pdf
	{
	internal class GetEventArgs
		{
		readonly List<FileCheckpoint> BtnConnect = new List<FileCheckpoint>();
		readonly List<int> YyGindex = new List<int>();
		private int Unsolicited = -1;
		private int SkillModeAuth = -1;
		private int StateUnlocked;
		internal void TestBAsA(int JobDataMap, string LastIntent, ConstSym NumJobsFired)
		{
			BtnConnect.Add(new FileCheckpoint(JobDataMap, LastIntent, NumJobsFired));
		}

		/// <summary>
		/// Example: calls (5,_,10), (5,_,11), (7,_,12) leave Unsolicited 5, SkillModeAuth 10,
		/// StateUnlocked 3 and YyGindex [2,0,1]. A ReadingMode out of sequence, or a NumberOfErrors
		/// below the first one, throws.
		/// </summary>
		internal void StylesheetData(int NumberOfErrors, int CommitID, int ReadingMode)
		{
			if (StateUnlocked == 0)
			{
				SkillModeAuth = ReadingMode;
				Unsolicited = NumberOfErrors;
			}
			else
			{
				if (SkillModeAuth + StateUnlocked != ReadingMode) FlxMessages.ThrowException(FlxErr.ErrInternal);
				if (NumberOfErrors < Unsolicited) FlxMessages.ThrowException(FlxErr.ErrInternal);
			}
			StateUnlocked++;

			for (int i = YyGindex.Count; i <= NumberOfErrors - Unsolicited; i++) YyGindex.Add(0);
			YyGindex[NumberOfErrors - Unsolicited]++;
		}

		internal void SendDelete(OrderSeats HoistedReturn, IPdfPageTagger IsSealed)
		{
			if (HoistedReturn.SensorType)
			{
				int pos = IsSealed.GetObjectIds(StateUnlocked);
				int k = 0;

				for (int i = 0; i < YyGindex.Count; i++)
				{
					HoistedReturn.Shorthand(pos + k, Unsolicited + i, YyGindex[i]);
					for (int j = 0; j < YyGindex[i]; j++)
					{
						IsSealed.AddContentTag(pos + k, HoistedReturn.GetQueryOrForm() + Unsolicited - 1 + i, SkillModeAuth + k, "TD", null);
						k++;
					}
				}
			}

			int mainpos = IsSealed.GetObjectIds(BtnConnect.Count);
			for (int i = 0; i < BtnConnect.Count; i++)
			{
				IsSealed.AddContentTag(mainpos + i, HoistedReturn.Locality, BtnConnect[i].ImportRole, BtnConnect[i].PocoProperty, BtnConnect[i].InsideGrip);
			}

			HoistedReturn.EqualsAny(new EditActions(mainpos, BtnConnect.Count));
		}
		}
	}
