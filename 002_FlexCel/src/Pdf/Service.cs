/*
 * Keeps a list of annotation objects for one owner. It builds the array of their ids plus extra
 * text, and writes each one in the order it was added.
 */
using System;
using System.Collections.Generic;
using System.Text;
using FlexCel.Core;
using FlexCel.Pdf;

namespace FlexCel.Pdf
{
	internal class Service
	{
		readonly List<CInt64Id> TimerService;

		internal Service()
		{
			TimerService = new List<CInt64Id>();
		}


		private int IsDouble
		{
			get
			{
				return TimerService.Count;
			}
		}

		internal bool ReplaceTrigger(LeafFriendFcn DynInitHelper, int AnIEnumerable, int Fronttrack)
		{
			// Any stored item makes this true; with none, the answer comes from ToCommand.
			if (IsDouble > 0) return true;
			return DynInitHelper.ToCommand(AnIEnumerable, Fronttrack);
		}

		internal string VerifyArgument(CronTrigger ValueToCompare, DropModel ShowLines, LeafFriendFcn FieldHandle, int LeaseDuration, int Myself)
		{
			StringBuilder sb = new StringBuilder();

			int Count = IsDouble;
			for (int i = 0; i < Count; i++)
			{
				// Each item's ExtendInfinite gives the id listed here, and may also do its own
				// work as it is called.
				int id = TimerService[i].ExtendInfinite(ShowLines);
				if (i > 0) sb.Append(' ');
				sb.Append(FakeProducer.OnProcessExit(id));
			}

			// Extra text from FieldHandle follows the ids after a space. If both are empty the
			// result is String.Empty, not an empty array.
			string s = FieldHandle.ParseBlobEntry(ValueToCompare, ShowLines, LeaseDuration, Myself);

			if (s.Length > 0)
			{
				sb.Append(' ');
				sb.Append(s);
			}

			if (sb.Length == 0) return String.Empty;

			// For example, two ids and empty extra text give the open-array token, both ids with a
			// space between, and the close-array token.
			return TPdfTokens.GetString(TPdfToken.OpenArray) + sb.ToString() + TPdfTokens.GetString(TPdfToken.CloseArray);
		}

		internal void AddNewEntry(CronTrigger InlineResults, DropModel NotBetween, NaiveUriRouter IsAbsoluteUrl)
		{
			int Count = IsDouble;
			for (int i = 0; i < Count; i++)
			{
				// Items are written in the order AddToken added them.
				TimerService[i].IsKnownType(InlineResults, NotBetween, IsAbsoluteUrl);
			}
		}

		internal void AddToken(CInt64Id Phones)
		{
			TimerService.Add(Phones);
		}
	}
}
