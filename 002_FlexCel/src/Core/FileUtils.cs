/*
 * Base for nodes that carry an OAuthProvider value and an int; the constructor always passes 0 to
 * ManyRegSym2.
 */
namespace FlexCel.Core
{
	internal class FileUtils: ManyRegSym2
	{
		private OAuthProvider ReadTime;
		internal int Mappers;

		internal FileUtils(OAuthProvider aOp, int aExternSheet)
			:base(0)
		{
			ReadTime = aOp;
			Mappers = aExternSheet;
		}

		internal override OAuthProvider IsNotId { get { return ReadTime; } }

		/// <summary>
		/// Replaces the stored value in place and returns this instance, not a new node.
		/// </summary>
		internal override NotFound Test3655Case3(OAuthProvider aOp, TextMap aContext)
		{
			ReadTime = aOp;
			return this;
		}

		/// <summary>
		/// Equal only when the base check passes and both the stored OAuthProvider and Mappers
		/// match.
		/// </summary>
		internal override bool MyExCommand(NotFound obj)
		{
			if (!base.MyExCommand(obj)) return false;

			FileUtils? antr = obj as FileUtils;
			if (antr == null) return false;

			if (antr.ReadTime != ReadTime || Mappers != antr.Mappers) return false;

			return true;
		}
	}
}
