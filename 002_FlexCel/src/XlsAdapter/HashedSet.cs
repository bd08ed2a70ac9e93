/*
 * Holds consolidation settings: an autoPage flag, an optional pages value and a list of range-set
 * items. BuildScript writes them as a consolidation element, and EmitStatement reads them back
 * from the same element names; the remaining methods pass their arguments on to every item.
 */
using FlexCel.Core;
using System;
using System.Collections.Generic;

namespace FlexCel.XlsAdapter
{
	internal class HashedSet
	{
		private string NewPos;
		private readonly List<TriggerEchoJob> Objmodel;
		private bool PhrasePosition;

		public HashedSet()
		{
			Objmodel = new List<TriggerEchoJob>();
		}

		/// <summary>
		/// Each OnBeginRequest is closed by a GetRedirect; the rangeSets block, with its count
		/// attribute, is written only when there is at least one item.
		/// </summary>
		internal void BuildScript(MasterWithList LastListType)
		{
			LastListType.OnBeginRequest("consolidation");
			LastListType.FindOneAs("autoPage", PhrasePosition);
			if (!string.IsNullOrEmpty(NewPos)) LastListType.TryMongo(NewPos);
			if (Objmodel.Count > 0)
			{
				LastListType.OnBeginRequest("rangeSets");
				LastListType.ReadLeb128("count", Objmodel.Count);
				foreach (TriggerEchoJob rf in Objmodel)
				{
					rf.NoHeadersTest(LastListType);
				}
				LastListType.GetRedirect();
			}

			LastListType.GetRedirect();
		}

		/// <summary>
		/// For an empty element, only the flag is read. Otherwise the element's name is kept, and
		/// child elements are handled until SetStrictMode reports the end of that element; unknown
		/// children are consumed with WindowClosed so reading moves on.
		/// </summary>
		internal void EmitStatement(PortableServer JoinExpression)
		{
			PhrasePosition = JoinExpression.ExecuteGit("autoPage", false);
			if (JoinExpression.EncodeMessage)
			{
				JoinExpression.GetBlobImpl();
				return;
			}
			string FullName = JoinExpression.RunUpdate();

			if (!JoinExpression.GetBlobImpl()) return;
			do
			{

				switch (JoinExpression.ExpectNode())
				{
					case "pages":
						NewPos = JoinExpression.WindowClosed();
						break;

					case "rangeSets":
						FindSegment(JoinExpression);
						break;

					default:
						JoinExpression.WindowClosed();
						break;
				}

			}
			while (!JoinExpression.SetStrictMode(FullName));

		}

		/// <summary>
		/// Same reading pattern one level down: each rangeSet child becomes a new item appended to
		/// the list.
		/// </summary>
		private void FindSegment(PortableServer AccessCode)
		{
			if (AccessCode.EncodeMessage)
			{
				AccessCode.GetBlobImpl();
				return;
			}
			string FullName = AccessCode.RunUpdate();

			if (!AccessCode.GetBlobImpl()) return;
			do
			{

				switch (AccessCode.ExpectNode())
				{
					case "rangeSet":
						Objmodel.Add(TriggerEchoJob.LoadVimRc3(AccessCode));
						break;

					default:
						AccessCode.WindowClosed();
						break;
				}

			}
			while (!AccessCode.SetStrictMode(FullName));
		}

		internal void RotateImage180(TXlsCellRange OtherGuid, int LastPoint, int EndKey, YamlParseUtil LoginCommand)
		{
			foreach (TriggerEchoJob rf in Objmodel)
			{
				rf.StartStopwatch(OtherGuid, LastPoint, EndKey, LoginCommand);
			}
		}

		internal void ApplyToHelper(TXlsCellRange AsBsonSymbol, int MockTaskItems, int ItemBox, YamlParseUtil FalseBool)
		{
			foreach (TriggerEchoJob rf in Objmodel)
			{
				rf.LogonUser(AsBsonSymbol, MockTaskItems, ItemBox, FalseBool);
			}
		}

		internal void VerifyRange(string LowerDashes, string QBitCount)
		{
			foreach (TriggerEchoJob rf in Objmodel)
			{
				rf.SendHelpPage(LowerDashes, QBitCount);
			}
		}

	}
}
