/*
 * Subclass of JProperty that passes its three constructor arguments unchanged to the base
 * constructor.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class Defines: JProperty
	{
		#region Constructors
        internal Defines(int PropertyChain, byte[] CallLocation, SQLiteCommand EmptyTemplate): base(PropertyChain, CallLocation, EmptyTemplate) {}
        #endregion
    }
}
