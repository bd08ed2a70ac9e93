/*
 * A formula node built from two strings that never evaluates to a value: TryGetType returns ErrNA,
 * IsNotId reports DefinesEnv, and ValuePlusTwo and Geography both report MultiThread. ProcessItems
 * rebuilds text from the two stored strings.
 */
namespace FlexCel.Core
{
    #region OrderConfirmed
    internal sealed class OrderConfirmed : NotFound
    {
        private readonly string CurrentLo;
        private readonly string UsingString;

		public OrderConfirmed(string OpenImpl, string DependencyType)
			: base(0)
		{
			CurrentLo = OpenImpl;
			UsingString = DependencyType;
		}
        internal override OAuthProvider IsNotId
        {
            get
            {
                return OAuthProvider.DefinesEnv;
            }
        }

        internal override object TryGetType(ChangePassword IsApproved, DoubleOps Property3, MisfireHandler PreRequestHook, TEvalState Stylizer, CodeTimer RatingCount)
        {
            return TFlxFormulaErrorValue.ErrNA;
        }

        internal override OAuthProvider ValuePlusTwo
        {
            get
            {
                return OAuthProvider.MultiThread;
            }
        }
        internal override OAuthProvider Geography
        {
            get
            {
                return OAuthProvider.MultiThread;
            }
        }

        /// <summary>
        /// Joins the strings as first[second], so "x" and "y" give "x[y]"; a null part adds
        /// nothing.
        /// </summary>
        public string ProcessItems()
        {
            return CurrentLo + "[" + UsingString + "]";
        }

    }

   #endregion
}
