using FlexCel.Core;

namespace FlexCel.Core
{
    sealed internal class ModuleReader: GeneralAdorner
    {
		internal ModuleReader(int fnKind, XmlDocRenderer loc, HintAttribute current):base(fnKind, loc, current, 0, false, false) {}

        internal override object LayerPush(EchoModule args, JsonCodec stack, RouteAttribute errorValue, PlacedSurface evaluate, PdbSource address)
        {
			// Passes BlockingQueue.Unresolved where errorValue would go, so the caller's
			// errorValue never reaches the shared evaluation.
			return DrawGradient(args, stack, BlockingQueue.Unresolved, evaluate, address, false);
        }
    }
}
