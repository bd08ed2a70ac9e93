/*
 * Holds four ints and formats them as text, each scaled by 1000 over a divisor.
 */
using System.Globalization;

namespace FlexCel.Pdf
{
	internal struct MethodAction
	{
        #region Variables
        internal int ShowHelpDescr;
        internal int Projector;
        internal int EmptyTypes;
        internal int MediaTypeKey;
        #endregion

        #region Constructors
        internal MethodAction(int first, int second, int third, int fourth)
        {
            this.ShowHelpDescr = first;
            EmptyTypes = third;
            this.Projector = second;
            this.MediaTypeKey = fourth;
        }
        #endregion

        #region Methods

        internal string EditableRoot(int divisor)
        {
            // Integer math multiplies before dividing and truncates toward zero, so 512 with
            // divisor 2048 gives 250 and -3 gives -1. A zero divisor throws DivideByZeroException,
            // and values above int.MaxValue / 1000 overflow.
            return (ShowHelpDescr * 1000/ divisor).ToString(CultureInfo.InvariantCulture) + " " +
                   (Projector * 1000/ divisor).ToString(CultureInfo.InvariantCulture)
                   + " " +
                   (EmptyTypes * 1000/ divisor).ToString(CultureInfo.InvariantCulture) + " " +
                   (MediaTypeKey * 1000/ divisor).ToString(CultureInfo.InvariantCulture);
        }
        #endregion

    }
}
