/*
 * Single shared Checked token, WrappedBusMock, built through a private constructor. AverageColor
 * reports Connection.MinHistory, and GetUsername returns the instance itself.
 */
namespace FlexCel.Core
{
    internal class HomeController : Checked
    {
        internal static readonly HomeController WrappedBusMock = new HomeController();

        private HomeController()
            : base(0)
        {
        }

		internal override Connection AverageColor
        {
            get
            {
                return Connection.MinHistory;
            }
        }

		internal override Client3 GetUsername()
        {
            return this;
        }
    }
}
