/*
 * Builds a list of 4-byte chain entries read from a stream. InvokeCompiler reads a fixed-size
 * block of entries that ends at a header position, then follows a chain of further blocks; each
 * entry in these blocks gives a sector whose own entries are appended through ReaderRead and
 * GetMessageImpl. Every appended entry is also reported to a SYMTYPE object, whose NotifyExited
 * result becomes BlobIndex. EndOfWord5 returns the entry stored at an index and reports an error
 * for indexes in BlobIndex. EatKeyword follows links from a start index for a given number of
 * steps and caches its last walk.
 */
using System;
using System.IO;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    internal class Comment: FlexCel.Core.DatabaseOpener
    {

        UnaryPixelOps PaddingPattern;
        /// <summary>
        /// RightButton, TextName and Finder hold the step count, start and result of the last
        /// EatKeyword walk; -1 means no walk is cached yet.
        /// </summary>
        long RightButton = -1;

        long TextName = -1;
        long Finder;

        private HashSet<int> BlobIndex;


        private Comment()
        {
        }

        internal static Comment InvokeCompiler(UnaryPixelOps Extrainfo, Stream HttpMethods)
        {

            Comment s = new Comment();
            s.PaddingPattern = Extrainfo;

            if (HttpMethods != null)
            {
                // Entries per sector are 1 << Substitute11(); for example, with BlobsElement 9 the
                // shift is 7, giving 128 entries, so a FillColor of 3 gives 3 * 128 + 125 = 509 as
                // the list capacity.
                int MaxEntries = ((int)Extrainfo.FillColor << s.Substitute11()) + 109 + 16;
                SYMTYPE ObjDe = new SYMTYPE(MaxEntries, Extrainfo);
                s.Capacity = MaxEntries;

                byte[] ba = new byte[436];
                // The 436-byte block ends at PollDelay + 512, so the seek goes to its first byte.
                HttpMethods.Seek(s.PaddingPattern.PollDelay + 512 - ba.Length, SeekOrigin.Begin);
                MvxParser.TestAddition(HttpMethods, ba, 0, ba.Length, false);
                s.ReaderRead(ba, 0, (uint)ba.Length, HttpMethods, ObjDe);

                //The FAT chain
                uint nextFat = s.PaddingPattern.IsComment;
                byte[] fatSec = new byte[s.PaddingPattern.GenericTypes];
                // The loop reads exactly DuplicateLayer chained blocks; meeting the 0xFFFFFFFE
                // value before that count is reached is treated as an invalid file.
                for (uint c = 0; c < s.PaddingPattern.DuplicateLayer; c++)
                {
                    if (nextFat == 0xFFFFFFFE) throw new IOException(PersonElement.TestNotRegex(XlsErr.ErrExcelInvalid));
                    HttpMethods.Seek(s.PaddingPattern.PersistChanges(nextFat), SeekOrigin.Begin);
                    MvxParser.TestAddition(HttpMethods, fatSec, 0, fatSec.Length, false);
                    // The last 4 bytes of each block are left out of the entry range because they
                    // hold the position of the next block, read on the following line.
                    s.ReaderRead(fatSec, 0, s.PaddingPattern.GenericTypes - 4, HttpMethods, ObjDe);
                    nextFat = (uint)SpritePackage.GetFakeContext(fatSec, fatSec.Length - 4);
                }

                // BlobIndex stays null when no stream is given, and EndOfWord5 then skips the
                // index check.
                s.BlobIndex = ObjDe.NotifyExited();
            }

            return s;


        }

        internal int Substitute11()
        {
            return PaddingPattern.BlobsElement - 2;
        }

        internal long EndOfWord5(long NumPages)
        {
            if (BlobIndex != null) if (BlobIndex.Contains((int)NumPages)) PersonElement.SetWindowPos(XlsErr.ErrExcelInvalid);
            return this[(int)NumPages];
        }

        internal long EatKeyword(long IsDebugging, long TranslationKey)
        {
            long start = IsDebugging;
            long c = TranslationKey;

            // The cached walk is reused only for the same start and a count at least as large; for
            // example, after a walk of 3 steps from 5, a call asking for 7 steps from 5 resumes at
            // the cached result and walks only 4 more.
            if (TextName == IsDebugging && TranslationKey >= RightButton)
            {
                start = Finder;
                c = c - RightButton;
            }

            for (int i = 0; i < c; i++)
            {
                start = this[(int)start];
            }

            TextName = IsDebugging;
            RightButton = TranslationKey;
            Finder = start;
            return start;
        }

        void ReaderRead(byte[] LastAccessDate, uint HttpOnly, uint Attendee, Stream ClassName, SYMTYPE ReadBufferFull)
        {
            byte[] expDat = new byte[PaddingPattern.GenericTypes];

            int entsInSector = 1 << Substitute11();
            for (uint i = HttpOnly; i < Attendee; i += 4)
            {
                uint nextSec = (uint)SpritePackage.GetFakeContext(LastAccessDate, (int)i);
                // The 0xFFFFFFFE value ends the entry list early, and the remaining entries in the
                // range are ignored.
                if (nextSec == 0xFFFFFFFE) return;

                // For the 0xFFFFFFFF value no sector is read; a full sector's worth of 0xFFFFFFFF
                // entries is appended instead, so later entries keep their positions in the list.
                if (nextSec == 0xFFFFFFFF)
                {
                    for (int j = 0; j < entsInSector; j++)
                        Add(0xFFFFFFFF);
                }
                else
                {
                    ClassName.Seek(PaddingPattern.PersistChanges(nextSec), SeekOrigin.Begin);
                    MvxParser.TestAddition(ClassName, expDat, 0, expDat.Length, false);
                    GetMessageImpl(expDat, ReadBufferFull);
                }
            }
        }

        void GetMessageImpl(byte[] EmptyTemplate, SYMTYPE TypeInstance)
        {
            uint myLen = PaddingPattern.GenericTypes;

            for (int i = 0; i < (long)myLen; i += 4)
            {
                uint pos = (uint)SpritePackage.GetFakeContext(EmptyTemplate, i);
                Add(pos);
                // Each entry value is reported together with the list count right after it was
                // added.
                TypeInstance.ReadOptions(pos, Count);
            }
        }

    }
}
