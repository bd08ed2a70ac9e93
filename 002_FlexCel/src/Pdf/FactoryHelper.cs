/*
 * Immutable pair of ints; ConsoleLogger fills it with its first reserved tag id and its tag count.
 */
using System;

namespace FlexCel.Pdf
{
	internal struct FactoryHelper
	{
        public readonly int ImportNothing;
        public readonly int CurrentHi;

		public FactoryHelper(int Type, int SiteSuffix) 
		{			
			this.ImportNothing = Type;
            this.CurrentHi = SiteSuffix;
		}
	}
}
