/*
 * Pairs a VirtualDataTableState with an int value; the constructor sets both fields and the struct
 * has no logic of its own.
 */
using System.Diagnostics.CodeAnalysis;
using FlexCel.Core;

namespace FlexCel.Report
{
    internal struct BarDto
    {
        public VirtualDataTableState ViewedSegment;
        public int CurrentFrame;

        public BarDto(VirtualDataTableState aState, int aValue)
        {
            ViewedSegment = aState;
            CurrentFrame = aValue;
        }
    }
}
