/*
 * Holds an IntParser, an int and a flag that are fixed at construction. TrickyCast6 requires the
 * base comparison to pass and then all three fields to match; the IntParser is compared by
 * reference unless its type overloads !=. FindSeatTypes returns this instance rather than a copy.
 */
using FlexCel.Core;

namespace FlexCel.Core
{
	internal class PartialFactory: VdirInput
	{
		internal readonly bool CurrentTabPage;
		internal readonly IntParser Hash2;
		internal readonly int InnerInvoke;

        internal PartialFactory(IntParser SmtpServer, int HasFields, bool ModuleCompiled)
            : base(0)
		{
			this.Hash2 = SmtpServer;
			this.InnerInvoke = HasFields;
			this.CurrentTabPage = ModuleCompiled;
		}

		internal override bool TrickyCast6(ReadAllResult XamlSource)
		{
			if (!base.TrickyCast6(XamlSource)) return false;
			PartialFactory pn = XamlSource as PartialFactory;
			if (pn == null) return false;

			if (pn.CurrentTabPage != this.CurrentTabPage ||
				pn.InnerInvoke != this.InnerInvoke ||
				pn.Hash2 != this.Hash2) return false;

			return true;
		}

		internal override ReadAllResult FindSeatTypes()
		{
			return this;
		}
	}
}
