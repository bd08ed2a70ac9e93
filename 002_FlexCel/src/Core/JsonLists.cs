/*
 * Node holding the two ints given to its constructor, with IsNotId fixed to
 * OAuthProvider.AssemblyOS; equality requires the base check plus both ints to match.
 */
namespace FlexCel.Core
{
	internal class JsonLists: ManyRegSym2
	{
		internal int ClaimedXri;
		internal int CurrentSection;

		internal JsonLists(int aRw, int aCol)
			:base(0)
		{
			ClaimedXri = aRw;
			CurrentSection = aCol;
		}

		internal override OAuthProvider IsNotId { get { return OAuthProvider.AssemblyOS; } }

        internal override bool MyExCommand(NotFound obj)
		{
			if (!base.MyExCommand(obj)) return false;

            JsonLists? antr = obj as JsonLists;
			if (antr == null) return false;

			if (antr.ClaimedXri != ClaimedXri || antr.CurrentSection != CurrentSection) return false;

			return true;
		}
	}
}
