/*
 * Holds a jagged table of DefRangeSym entries, finds one entry from two ushort keys read from a
 * MailService, and calls Semicolon on two of its members. Callers size the table with RunAnimation
 * and then each row with AppendChange before any lookup. When a MethodCore is set through
 * ReadRecordType, both keys map directly to row and column indices. Otherwise the row comes from
 * Previous.EchoEntry and the column comes from a binary search on NonDBFile.
 */
using System;


using System.Security.Cryptography;
using FlexCel.Render;

namespace FlexCel.Pdf
{
	internal class TypePair : OutRec
	{
		public DefRangeSym[][] Parser;
        private MethodCore AppendLock;
        private MethodCore FauxUsername;

		internal void RunAnimation(int DbTransaction)
		{
			Parser = new DefRangeSym[DbTransaction][];
		}

		internal void AppendChange(int SpaRoom6, int ReadCallCount)
		{
			Parser[SpaRoom6] = new DefRangeSym[ReadCallCount];
		}

		internal void ReadRecordType(MethodCore ServicePath)
		{
			AppendLock = ServicePath;
		}

		internal void IllegalAsync(MethodCore Transition)
		{
			FauxUsername = Transition;
		}

		private bool TestHourShift(int NestedDocument, UInt16 NullableDouble, UInt16 AString, out DefRangeSym NamingStyle)
		{
			if (AppendLock != null)
			{
				int RemovedWaypoint = AppendLock.Serbian(NullableDouble);
				int RemovableDevices = FauxUsername.Serbian(AString);

				// Column range is checked against row 0's length only.
				if (Parser.Length < 1 || RemovedWaypoint < 0 || RemovedWaypoint >= Parser.Length || RemovableDevices < 0 || RemovableDevices >= Parser[0].Length)
				{
					NamingStyle = default(DefRangeSym);
					return false;
				}

				NamingStyle = Parser[RemovedWaypoint][RemovableDevices];
				return true;

			}

			DefRangeSym testvalue = default(DefRangeSym);
			testvalue.NonDBFile = AString;
			// The search needs each row sorted by NonDBFile under the ErrorLogger.TwitterSearch
			// comparer; a negative result means no entry matches.
			int c = Array.BinarySearch(Parser[NestedDocument], testvalue, ErrorLogger.TwitterSearch);

			if (c < 0)
			{
				NamingStyle = default(DefRangeSym);
				return false;
			}
			else
			{
				NamingStyle = Parser[NestedDocument][c];
				return true;
			}
		}

        public override bool GetJsonText(MailService ShortName, OneExtension ArchiveEvery, int RelativeUrl, int[] BaseAdress, int Guilty, CloudsEffect Factories, ushort MoveLayerUp)
        {
            int RemovedWaypoint = Previous.EchoEntry(ShortName.GetIndexer(0));
            // The row bound is checked here only without a mapper, because TestHourShift then uses
            // this index directly.
            if (RemovedWaypoint < 0 || (AppendLock == null && RemovedWaypoint >= Parser.Length)) return false;

            int Indexing;
            if (!ShortName.TriggerJob(Factories, MoveLayerUp, out Indexing)) return false;

            if (!TestHourShift(RemovedWaypoint, ShortName.GetIndexer(0), ShortName.GetIndexer(Indexing), out DefRangeSym NamingStyle)) return false;
            NamingStyle.Isvolatile.Semicolon(ShortName, 0);
            NamingStyle.FixedString.Semicolon(ShortName, Indexing);
            return true;
        }
    }
}
