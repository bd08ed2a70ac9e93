/*
 * Pairs a two-dimensional grid of SourceRecorder values with one DummyTypes value.
 */
using System.Drawing.Drawing2D;
using FlexCel.Pdf;


namespace FlexCel.Core
{
	internal struct OwinConstants
	{
        public SourceRecorder[,] AllValidators;
        public DummyTypes InitIntegrity;
	}
}
