/*
 * Base for writers of structure element objects, sharing the output writer, the xref list and an
 * InsightWindow. GenAccess writes one element dictionary and lets a callback add type-specific
 * entries before the object is closed.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Pdf
{
	internal class CommonSteps
	{
		protected CatchClause EventId1;
		protected ComponentDTO ForPattern;
		protected InsightWindow RepeatPattern;
		protected CommonSteps(ComponentDTO NavPage3, CatchClause AbsolutePath, InsightWindow GlobalReadLock)
		{
			ForPattern = NavPage3;
			EventId1 = AbsolutePath;
			RepeatPattern = GlobalReadLock;
		}

		protected void GenAccess(int NumberOfErrors, int EncodedName, string Unfold, string RegisterUrl, Action ILRange)
		{
			// A non-positive EncodedName means no explicit value: RepeatPattern is given the
			// number first and then supplies the value for the P entry.
			if (EncodedName <= 0) RepeatPattern.Donate(NumberOfErrors);
			GeneralDTO.Test0x0x0(EventId1, ForPattern, NumberOfErrors);
            AQueryClause.RegisterLocal(ForPattern);
			AQueryClause.IsComAttribute(ForPattern, TPdfToken.TypeName, TPdfToken.StructElemName);
			int diff = EncodedName <= 0 ? RepeatPattern.WriteJson(EventId1) : EncodedName;
			AQueryClause.IntersectWith(ForPattern, TPdfToken.PName, GeneralDTO.GetKeyNames(diff));
            AQueryClause.IntersectWith(ForPattern, TPdfToken.SName, "/" + Unfold);

			if (!string.IsNullOrEmpty(RegisterUrl)) AQueryClause.RemoveHandlers(ForPattern, TPdfToken.AltName, RegisterUrl);
			// Runs inside the open dictionary, so extra entries land before it is closed.
			ILRange.Invoke();

			AQueryClause.FindMembers(ForPattern);
            GeneralDTO.CreatePointer(ForPattern);
		}

		public int GetObjectIds(int JumpList)
		{
			return EventId1.RouteWhatever(JumpList);
		}

		public void AddStructTag(int SendCallbacks, int Geolocation, IEnumerable<int> Business, string TypeRequested, string OptionName)
		{
			GenAccess(SendCallbacks, Geolocation, TypeRequested, OptionName, () => InsightWindow.TestCast(ForPattern, Business));
		}
	}
}
