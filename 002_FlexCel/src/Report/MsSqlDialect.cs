/*
 * Array value. AllColumns splits the tag into any number of expressions through PercentEncode and
 * parses each one. ProcessStream evaluates them in order into an object array, which it stores on
 * the node with the Array tag.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Report
{
	internal class MsSqlDialect : Model3
	{
		internal TOneCellValue[] SavedProcesses;

		internal MsSqlDialect(string Reputation, TOneCellValue CommitStampEnd, TOneCellValue[] ItemsRemoved)
            : base(Reputation, TValueType.Array, - 1)
		{
			SavedProcesses = ItemsRemoved;
		}

		internal static MsSqlDialect AllColumns(ExcelFile WhileToken, UnquoteReader Column, People AsRegex, FlexCelReport TheGuid2, TOneCellValue EventLog, TRichString IsoDateLocal, TRichString FailCounter)
		{
			List<TRichString> expressions = new List<TRichString>();
			// One position variable is shared by reference across every SkipWhitespace call, so
			// each expression is parsed from where the previous one stopped.
			int i = -1;
			AddFilesTo7Zip.PercentEncode(IsoDateLocal, FailCounter, expressions);

			TOneCellValue[] Values = new TOneCellValue[expressions.Count];

			for (int j = 0; j < Values.Length; j++)
			{
				Values[j] = AddFilesTo7Zip.TestLengthTwo(AddFilesTo7Zip.SkipWhitespace(WhileToken, expressions[j], ref i), WhileToken, Column, i, AsRegex, TheGuid2);
			}
			return new MsSqlDialect(IsoDateLocal.ToString(), EventLog, Values);
		}
		protected override void ProcessStream(int PurgingStore, int EndTimeOfDay, int TestContext, int StateReason, FieldRVATable ItemType)
		{
			object[] obs = new object[SavedProcesses.Length];

			FieldRVATable arrayNode = new FieldRVATable();
			for (int i = 0; i < obs.Length; i++)
			{
				// A single scratch node is reused. LoadLayouts runs on it before each element,
				// DefaultGen is copied from the caller, and Initobj is read out right after
				// evaluation.
				arrayNode.LoadLayouts();
				arrayNode.DefaultGen = ItemType.DefaultGen;

				SavedProcesses[i].SetProperties(PurgingStore, EndTimeOfDay, TestContext, StateReason, arrayNode);
				obs[i] = arrayNode.Initobj;
			}
			ItemType.Initobj = obs;
			ItemType.ParentFactory = CacheEntries;
		}

	}
}
