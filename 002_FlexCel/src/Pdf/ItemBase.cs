/*
 * Immutable per-character record of a byte array and six double metrics; the two-argument
 * constructor sets only the width and leaves the other metrics at zero.
 */
namespace FlexCel.Pdf
{
    /// <summary>
    /// Contains a Character Info struct with information about each Character
    /// </summary>
    internal struct ItemBase
    {
        public readonly byte[] AllowedSchemes;
        public readonly double IterationCount;
        public readonly double EndEventNumber;
        public readonly double Consumers;
        public readonly double Remove;
        public readonly double LogicAnd;
        public readonly double Canvas;

        public ItemBase(byte[] aData, double aWidth)
        {
            AllowedSchemes = aData;
            IterationCount = 0;
            EndEventNumber = 0;
            Consumers = aWidth;
            Remove = 0;
            LogicAnd = 0;
            Canvas = 0;
        }
        public ItemBase(byte[] aData, double aValue1, double aValue2, double aWidth, double aWidthExtra, double aHeight, double aHeightExtra)
        {
            AllowedSchemes = aData;
            IterationCount = aValue1;
            EndEventNumber = aValue2;
            Consumers = aWidth;
            Remove = aWidthExtra;
            LogicAnd = aHeight;
            Canvas = aHeightExtra;
        }

        /// <summary>
        /// Width plus its extra; e.g. Consumers 500 and Remove 20 give 520.
        /// </summary>
        public double TargetPath
        {
            get
            {
                return Consumers + Remove;
            }
        }

        /// <summary>
        /// Height plus its extra, summed the same way from LogicAnd and Canvas, so it is 0 for
        /// records made with the two-argument constructor.
        /// </summary>
        public double DefaultLayout
        {
            get
            {
                return LogicAnd + Canvas;
            }
        }
    }
}
