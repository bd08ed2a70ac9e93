/*
 * Holds a converted text run's pieces: either an empty list filled piece by piece, or a single
 * piece with its bytes and width.
 */
using System.Collections.Generic;

namespace FlexCel.Pdf
{
    internal class ProductType
    {
        public readonly List<TAnchor> Install;
        public ProductType()
        {
            Install = new List<TAnchor>();
        }

        public ProductType(byte[] IsBuffering, double SkillIds)
        {
            Install = new List<TAnchor>(1);
            Install.Add(new TAnchor(IsBuffering, SkillIds));
        }
    }
}
