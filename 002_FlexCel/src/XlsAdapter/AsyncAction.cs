/*
 * Record of a string, an object and a long; IsDims returns a new instance holding the same three
 * values, with LocaleProperty pointing at the same object.
 */
using FlexCel.Core;


namespace FlexCel.XlsAdapter
{
	/// <exclude/>
		internal class AsyncAction
        {
            internal string NegativeTab;
            internal object LocaleProperty;
            /// <summary>
            /// Sort key used by MvxConsoleView.
            /// </summary>
            internal long ItemsControl;

            internal AsyncAction IsDims()
            {
                AsyncAction Nyasaland = new AsyncAction();
                Nyasaland.NegativeTab = this.NegativeTab;
                Nyasaland.LocaleProperty = this.LocaleProperty;
                Nyasaland.ItemsControl = this.ItemsControl;
                return Nyasaland;
            }
        }
}
