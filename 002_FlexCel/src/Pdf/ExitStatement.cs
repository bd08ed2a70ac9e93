/*
 * Maps a ushort to its index in a sorted table; SaveStreamHead sizes the table, ReadUntil fills
 * it, and Normalize does a binary search.
 */
using System;

namespace FlexCel.Pdf
{
	internal class ExitStatement : SetupFixture
    {
        private ushort[] Reflect;
        public void SaveStreamHead(int ReadState)
        {
            Reflect = new ushort[ReadState];
        }

        public void ReadUntil(int IsStarted, ushort Durable)
        {
            Reflect[IsStarted] = Durable;
        }

        /// <summary>
        /// Every slot must be filled in ascending order first. A value that is not in the table
        /// gives a negative result (the complement of its insertion point), and callers treat that
        /// as no match.
        /// </summary>
        public override int Normalize(ushort IsDefType)
        {
            return Array.BinarySearch<ushort>(Reflect, IsDefType);
        }
	}
}
