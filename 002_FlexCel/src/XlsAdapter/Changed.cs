/*
 * Wraps an optional TProtection. The constructor copies its OpenPassword into Flash, or an empty
 * string when none is given. The other members forward to it, and when it is absent they return
 * null or false, or do nothing.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	#region Changed
	internal class Changed
	{
        private TProtection CallGetter;
        internal string Flash;
        internal ShellExecutor SignInButton;
        internal int ListName;

        internal Changed(TProtection RoutePattern)
        {
            CallGetter = RoutePattern;

            if (CallGetter == null) Flash = string.Empty;
            else Flash = CallGetter.OpenPassword;
        }

        /// <summary>
        /// SignInButton is assigned from outside, and while it is null the result is 0.
        /// </summary>
        internal int GetManagedCopy()
        {
            if (SignInButton == null) return 0;

            return SignInButton.UnmapSimple();
        }

		#region Properties
		public ExcelFile LocalInstance
		{
			get
			{
                if (CallGetter == null) return null;
                return CallGetter.NuSpec;
			}
		}
		#endregion

		#region Functions
		public void ReadBsonType(OnPasswordEventArgs NavigateUri)
		{
            if (CallGetter == null)
                return;
            CallGetter.TestInnerEnums(NavigateUri);
		}

		public bool SameMag()
		{
            if (CallGetter == null)
                return false;
            return CallGetter.AssignedOnPassword();
		}
		#endregion
	}
	#endregion
}
