/*
 * Groups five values that the constructor sets together; the fields are not readonly, so they can
 * change later.
 */
using FlexCel.Core;

namespace FlexCel.Render
{
	internal class InvalidLogger 
	{
		internal THeaderAndFooterPos FakeIdent;
		internal string FormatId;
		internal string FileSize;
		internal bool MustContainTypes;
		internal THtmlImageFormat GetFavicon;

		/// <summary>
		/// FileSize is the last parameter here, not the third as in the field order.
		/// </summary>
		internal InvalidLogger(THeaderAndFooterPos FakeIdent, string FormatId, bool MustContainTypes, THtmlImageFormat GetFavicon, string FileSize)
		{
			this.FakeIdent = FakeIdent;
			this.FormatId = FormatId;
			this.MustContainTypes = MustContainTypes;
			this.GetFavicon = GetFavicon;
			this.FileSize = FileSize;
		}
	}
}
