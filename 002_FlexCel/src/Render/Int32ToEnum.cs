/*
 * Mutable value holding an integer id and the double array passed in.
 */
namespace FlexCel.Render
{
    internal struct Int32ToEnum
    {
        public Int32ToEnum(int id_, double[] args_)
        {
            this.id = id_;
            this.args = args_;
        }

        public int id;
        public double[] args;
    }
}
