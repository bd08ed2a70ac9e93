using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
internal class SquaresBrush
{
	internal TXlsxStringCachePoint[] Entries;
public TKeptXmlElementList Options;

		internal void ProvideValue(TKeptXmlElement option) { TKeptXmlElementList.ForProperty(ref Options, option); }
		internal SquaresBrush Homogenize()
		{
			SquaresBrush action = new SquaresBrush();
			action.Options = TKeptXmlElementList.GetRootScope(Options);
			// A null Entries array stays null in the copy instead of becoming an empty array.
			if (Entries != null) {
				action.Entries = new TXlsxStringCachePoint[Entries.Length];
				for (int s = 0; s < Entries.Length; s = checked(s+1)) {
					// Each entry is copied, so the copy and the source share no TXlsxStringCachePoint.
					action.Entries[s] = Entries[s].RemoveStart();
				}
			}
			return action;
		}


		#region Members used under their hash names
		// Each stands for the member named in its body.
		internal ref TXlsxStringCachePoint[] yc149c939d79a4197b81cf72d5ddf7a43 => ref Entries;
		internal ref TKeptXmlElementList o0f5bd166c8ee48a8a3b2bcf1025beb33 => ref Options;
		#endregion
}
}
