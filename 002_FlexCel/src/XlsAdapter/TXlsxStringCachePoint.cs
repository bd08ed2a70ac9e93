/*
 * Pairs a name with a numeric Id. RemoveStart creates a separate instance with both fields copied,
 * and the level and brush copies call it for each entry.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
internal class TXlsxStringCachePoint
{
	internal string Name;
	internal long Id;


		internal TXlsxStringCachePoint RemoveStart() {
			TXlsxStringCachePoint action = new TXlsxStringCachePoint();
			action.Name = Name;
			action.Id = Id;
			return action;
		}


	#region Members used under their hash names
	// Each stands for the member named in its body.
	internal ref string c1a0415904c2f458087b748c7568a0a4d => ref Name;
	internal ref long t0cc9cecfbc0d4ed28a049dbc762f6001 => ref Id;
	#endregion
}
}
