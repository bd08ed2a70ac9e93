/*
 * Keeps an array of PersonForXml entries and a cursor (Current, NextPos) so callers can walk it
 * forward or backward in a loop instead of recursively, reading or rewriting entries relative to
 * the cursor by Offset. Forward walks start with ResetNotebook and advance with ParseEquals while
 * GetIntensity holds. Backward walks start with IsValueClass and step with CreateOutput while
 * AskForName holds. BoolBasic expands one entry into several and CompareFloat collapses a run into
 * one, rebuilding Traversels and the parallel TextLocs array so positions stay aligned. Extras is
 * a separate per-entry slot array that FindIndex must create before NumberFromText or InternalDrop
 * are used.
 */
using System;
using FlexCel.Core;
using System.Diagnostics.CodeAnalysis;

namespace FlexCel.Pdf
{
    /// <summary>
    /// Contains a list of indexed traversels and provides functionality to traverse
    /// that list without using recursion.
    /// </summary>
    /// <remarks>This is used because we may be traversing very long lists and can quickly
    /// exhaust the stack if we used recursion.</remarks>
    internal class DbiHeader
    {
        /// <summary>
        /// Index of the entry being visited; every Offset-based accessor adds it, so Offset 0 is
        /// the current entry.
        /// </summary>
        private int Current;
        private PersonForXml[] Traversels;
        private readonly SortTypeFlag[] FirstFlags;
        private readonly SortTypeFlag[] SecondFlags;
        /// <summary>
        /// Null until FindIndex runs, and then sized to Traversels as it is at that moment.
        /// </summary>
        private OAuthPrincipal[] Extras;
        /// <summary>
        /// Parallel to Traversels by index and null until AddTextLocation first stores a
        /// PathSegment; Connect treats null as all-empty.
        /// </summary>
        private PathSegment[] TextLocs;

        /// <summary>
        /// Position the next ParseEquals or CreateOutput moves Current to; it is kept apart from
        /// Current so PEDump can push it past entries inserted at the cursor.
        /// </summary>
        private int NextPos = 1;

        public DbiHeader(PersonForXml[] aTraversels, SortTypeFlag[] aFirstFlags, SortTypeFlag[] aSecondFlags)
        {
            Traversels = aTraversels;
            FirstFlags = aFirstFlags;
            SecondFlags = aSecondFlags;
        }

        public bool GetIntensity()
        {
            return Current < HasMarshalInfo;
        }

        public bool AskForName()
        {
            return Current >= 0;
        }

        /// <summary>
        /// Forward step: Current 0 and NextPos 1 become Current 1 and NextPos 2.
        /// </summary>
        internal void ParseEquals()
        {
            Current = NextPos;
            NextPos++;
        }

        /// <summary>
        /// Backward step: after IsValueClass on 5 entries (Current 4, NextPos 3) this gives Current
        /// 3 and NextPos 2, and the walk ends once AskForName sees Current below 0.
        /// </summary>
        internal void CreateOutput()
        {
            Current = NextPos;
            NextPos--;
        }

        internal void ResetNotebook()
        {
            Current = 0;
            NextPos = 1;
        }

        internal void IsValueClass()
        {
            Current = Traversels.Length - 1;
            NextPos = Current - 1;
        }

        /// <summary>
        /// Moves Current one past the end, so GetIntensity turns false and a forward walk stops.
        /// </summary>
        internal void SimpleIntTest()
        {
            Current = Traversels.Length;
        }

        internal void PEDump(int Count)
        {
            // Example: Current 3, Count 2 and NextPos 4 give StartKey 5, so the next step skips
            // position 4; NextPos is never moved back here.
            int StartKey = Current + Count;
            if (StartKey > NextPos)
                NextPos = StartKey;
        }

        #region Properties

        public SortTypeFlag[] UseExplict
        {
            get { return FirstFlags; }
        }

        public SortTypeFlag[] RememberMe
        {
            get { return SecondFlags; }
        }

        /// <summary>
        /// Out-of-range offsets give an empty PathSegment; the bounds check uses Current + Offset.
        /// </summary>
        public PathSegment Connect(int Offset)
        {
            if (TextLocs == null || Offset < 0 || Current + Offset >= TextLocs.Length) return new PathSegment();
            return TextLocs[Current + Offset];
        }

        public int HasMarshalInfo
        {
            get { return Traversels.Length; }
        }

        #endregion

        /// <summary>
        /// True when Current + Offset falls outside Traversels, e.g. Current 0 with Offset -1.
        /// </summary>
        internal bool IsInvocable(int Offset)
        {
            int newPos = Current + Offset;
            return newPos < 0 || newPos >= HasMarshalInfo;
        }

        internal ushort EndUndoGroup(int Offset)
        {
            return Traversels[Current + Offset].AllVersion;
        }

        internal ProfilingLevel UpdateMany(int Offset)
        {
            return Traversels[Current + Offset].FieldBuilders;
        }

        internal void ToTimeStamp(int Offset, ushort Value)
        {
            Traversels[Current + Offset].AllVersion = Value;
        }

        /// <summary>
        /// Replaces the entry at Current + Offset with one entry per NewValues item, growing the
        /// array by NewValues.Length - 1; e.g. length 5, Current 1, Offset 1 and three values give
        /// length 7, with old entries 3 and 4 moved to 5 and 6.
        /// </summary>
        internal void BoolBasic(int Offset, ushort[] NewValues)
        {
            // Runs before the array changes, moving NextPos to at least Current +
            // NewValues.Length.
            PEDump(NewValues.Length);

            PersonForXml[] NewTraversels = new PersonForXml[Traversels.Length + NewValues.Length - 1];

            Array.Copy(Traversels, 0, NewTraversels, 0, Current + Offset);

            PersonForXml FTrav = Traversels[Current + Offset];
            // The old entry's data is split across the new entries only when its AutoLoggerName
            // equals the number of new values; otherwise every new entry gets 0.
            bool FetchInfo = FTrav.FieldBuilders.AutoLoggerName == NewValues.Length;
            for (int i = 0; i < NewValues.Length; i++)
            {
                if (FetchInfo)
                    NewTraversels[Current + Offset + i] = new PersonForXml(NewValues[i], FTrav.FieldBuilders.OnCanceled(i));
                else
                    NewTraversels[Current + Offset + i] = new PersonForXml(NewValues[i], 0);
            }
            Array.Copy(Traversels, Current + Offset + 1, NewTraversels, Current + Offset + NewValues.Length, Traversels.Length - (Current + Offset) - 1);

            Traversels = NewTraversels;

            // Each new slot repeats the replaced entry's location, keeping TextLocs the same
            // length as Traversels.
            if (TextLocs != null)
            {
                PathSegment[] NewTextLocs = new PathSegment[TextLocs.Length + NewValues.Length - 1];

                Array.Copy(TextLocs, 0, NewTextLocs, 0, Current + Offset);
                for (int i = 0; i < NewValues.Length; i++)
                    NewTextLocs[Current + Offset + i] = TextLocs[Current + Offset];
                Array.Copy(TextLocs, Current + Offset + 1, NewTextLocs, Current + Offset + NewValues.Length, TextLocs.Length- (Current + Offset) - 1);

                TextLocs = NewTextLocs;
            }
        }

        /// <summary>
        /// Collapses OldCount entries from Current + Offset: the first becomes one entry holding
        /// NewValue and the joined data of the entries Rule.VisitRule rejects, accepted entries are
        /// kept in order, and the array shrinks by NewCount - 1. For the closing copy to end
        /// exactly at the end of NewTraversels, LCount must finish at OldCount - NewCount + 1.
        /// </summary>
        internal void CompareFloat(int Offset, int OldCount, int NewCount, ushort NewValue, VenueResponse Rule, ushort Key)
        {
            PersonForXml[] NewTraversels = new PersonForXml[Traversels.Length - NewCount + 1];

            int index = Current + Offset;

            Array.Copy(Traversels, 0, NewTraversels, 0, index);

            int LCount = 1;
            int RemovedMatches = 0;
            // Holds the value of the most recently dropped entry, starting with the first one, and
            // is passed to AddTextLocation with the number of drops so far.
            ushort FirstToDelete = Traversels[index].AllVersion;

            NewTraversels[index] = new PersonForXml(NewValue, JoinContents(Traversels, index, OldCount, Rule, Key));

            #region If you delete
            if (OldCount > NewCount)
            {
                for (int i = 1; i < OldCount; i++)
                {
                    ushort CurrentVal = Traversels[index + i].AllVersion;
                    if (Rule.VisitRule(CurrentVal, Key))
                    {
                        // Accepted entries keep their data and move up to close the gap left by
                        // the dropped ones.
                        NewTraversels[index + LCount] = Traversels[index + i];
                        AddTextLocation(OldCount, NewCount, Rule, NewTraversels, index, LCount, RemovedMatches, FirstToDelete, CurrentVal);
                        LCount++;
                    }
                    else
                    {
                        RemovedMatches++;
                        FirstToDelete = CurrentVal;
                    }
                }

                if (TextLocs != null)
                    ResizeTextLocs(index, NewTraversels.Length, OldCount, NewCount);

            }
            #endregion
            #region If you insert
            else
            {
                // Only when an entry follows the run does its value get a text location, at index
                // + 1, recording NewCount - 1 removals.
                if (index + OldCount < Traversels.Length)
                {
                    ushort ValBeforeLastMatch = Traversels[index + OldCount].AllVersion;
                    AddTextLocation(OldCount, NewCount, Rule, NewTraversels, index, 1, NewCount - 1, FirstToDelete, ValBeforeLastMatch);
                }

                if (TextLocs != null)
                    ResizeTextLocs(index, NewTraversels.Length, OldCount, NewCount);
            }
            #endregion

            // Copies everything after the run to just past the last entry written.
            Array.Copy(Traversels, index + OldCount, NewTraversels, index + LCount, Traversels.Length - index - OldCount);

            Traversels = NewTraversels;
        }

        /// <summary>
        /// Stores a PathSegment of the removed count and last removed value at Index + Position,
        /// but only for values Rule.DryRunTypeMap accepts; TextLocs is first created or resized to
        /// the new Traversels length.
        /// </summary>
        private void AddTextLocation(int OldCount, int NewCount, VenueResponse Rule, PersonForXml[] NewTraversels, int Index, int Position, int Removed, ushort LastRemoved, ushort Value)
        {
            if (Rule.DryRunTypeMap(Value))
            {
                if (TextLocs == null)
                    TextLocs = new PathSegment[NewTraversels.Length];
                else
                    ResizeTextLocs(Index, NewTraversels.Length, OldCount, NewCount);

                TextLocs[Index + Position] = new PathSegment(Removed, LastRemoved);
            }
        }

        private void ResizeTextLocs(int Index, int NewLength, int OldCount, int NewCount)
        {
            // Returns early once the length matches, so repeated calls during one CompareFloat
            // resize at most once.
            if (TextLocs.Length == NewLength) return;

            PathSegment[] NewPositions = new PathSegment[NewLength];

            Array.Copy(TextLocs, 0, NewPositions, 0, Index);
            // Moves the tail after the old run so it starts just past the kept entries; the slots
            // between Index and there stay default PathSegment values for AddTextLocation to fill.
            Array.Copy(TextLocs, Index + OldCount, NewPositions, Index + OldCount - NewCount + 1, TextLocs.Length - (Index + OldCount));

            TextLocs = NewPositions;
        }

        /// <summary>
        /// Builds the joined data for entries Rule.VisitRule rejects: Source[Index]'s Aliases
        /// becomes the head, and FCont gets the first entry's FullSize values, then for each later
        /// rejected entry its Aliases followed by its FullSize values. The buffer is the summed
        /// AutoLoggerName counts minus one; e.g. counts 1 and 2, with the second holding one
        /// FullSize value, give two slots filled with that entry's Aliases and its value.
        /// </summary>
        private ProfilingLevel JoinContents(PersonForXml[] Source, int Index, int Count, VenueResponse Rule, ushort Key)
        {
            int FContLength = 0;
            for (int i = 0; i < Count; i++)
            {
                if (!Rule.VisitRule(Source[Index + i].AllVersion, Key))
                {
                    FContLength += Source[Index + i].FieldBuilders.AutoLoggerName;
                }
            }

            int[] FCont = new int[FContLength - 1];
            int j = 0;
            for (int i = 0; i < Count; i++)
            {
                if (!Rule.VisitRule(Source[Index + i].AllVersion, Key))
                {
                    if (i > 0)
                    {
                        FCont[j] = Source[Index + i].FieldBuilders.Aliases;
                        j++;
                    }
                    int[] ca = Source[Index + i].FieldBuilders.FullSize;
                    if (ca != null)
                    {
                        for (int k = 0; k < ca.Length; k++)
                        {
                            FCont[j] = ca[k];
                            j++;
                        }
                    }
                }
            }
            return new ProfilingLevel(Source[Index].FieldBuilders.Aliases, FCont);
        }

        internal void FindIndex()
        {
            Extras = new OAuthPrincipal[Traversels.Length];
        }

        /// <summary>
        /// Extras must have been created by FindIndex before this and InternalDrop are called.
        /// </summary>
        internal OAuthPrincipal NumberFromText(int Offset)
        {
            return Extras[Current + Offset];
        }

        internal void InternalDrop(int Offset, OAuthPrincipal Value)
        {
            Extras[Current + Offset] = Value;
        }

        /// <summary>
        /// Scans backward from the cursor past entries Rule.VisitRule accepts, returning true with
        /// Offset at the first rejected one, or false once the start is passed; e.g. Current 5 with
        /// entries 4 and 3 accepted and 2 rejected gives Offset -3.
        /// </summary>
        public bool AddPartial(VenueResponse Rule, ushort Key, out int Offset)
        {
            Offset = 0;
            do
            {
                Offset--;
                if (IsInvocable(Offset)) return false;
            } while (Rule.VisitRule(EndUndoGroup(Offset), Key));
            return true;
        }


        /// <summary>
        /// Same scan moving forward, returning false once it passes the last entry.
        /// </summary>
        public bool ArrayByte(VenueResponse Rule, ushort Key, out int Offset)
        {
            Offset = 0;
            do
            {
                Offset++;
                if (IsInvocable(Offset)) return false;
            } while (Rule.VisitRule(EndUndoGroup(Offset), Key));
            return true;
        }
    }
}
