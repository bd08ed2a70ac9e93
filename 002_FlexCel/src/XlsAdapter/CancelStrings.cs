/*
 * Holds a name, an array of GivenCodeThen items and kept XML options. PushMode builds a separate
 * copy of the object and copies each item through that item's own MockMethod.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
internal class CancelStrings
{
	internal string Name;
	internal GivenCodeThen[] Items;
public TKeptXmlElementList Options;

		internal void AddDefine(TKeptXmlElement option) { TKeptXmlElementList.ForProperty(ref Options, option); }
		/// <summary>
		/// If Items is null, the copy's Items also stays null. Otherwise each slot gets a new
		/// GivenCodeThen.
		/// </summary>
		internal CancelStrings PushMode()
		{
			CancelStrings action = new CancelStrings();
			action.Name = Name;
			action.Options = TKeptXmlElementList.GetRootScope(Options);
			if (Items != null) {
				action.Items = new GivenCodeThen[Items.Length];
				for (int s = 0; s < Items.Length; s = checked(s+1)) {
					action.Items[s] = Items[s].MockMethod();
				}
			}
			return action;
		}


		#region Members used under their hash names
		// Each stands for the member named in its body.
		internal ref string e7e26051ee2b8473082b69172f007cc70 => ref Name;
		internal ref GivenCodeThen[] vfbb1ebbdac2e42f0a64a634372cbd3d7 => ref Items;
		internal ref TKeptXmlElementList e18b2519cfef94f539bd14c03af426183 => ref Options;
		#endregion
}
}
