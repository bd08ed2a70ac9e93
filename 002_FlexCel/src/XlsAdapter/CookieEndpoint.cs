using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
internal class CookieEndpoint
{
	internal string Name;
	internal long Id;


		/// <summary>
		/// Returns a separate object with the same Name and Id.
		/// </summary>
		internal CookieEndpoint RemoveStart() {
			CookieEndpoint action = new CookieEndpoint();
			action.Name = Name;
			action.Id = Id;
			return action;
		}

}
}
