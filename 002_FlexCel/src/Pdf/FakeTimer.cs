/*
 * Base class giving derived classes three lookup objects, each allocated when the instance is
 * constructed.
 */
namespace FlexCel.Pdf
{
internal abstract class FakeTimer
    {
        public Shoppers PathButton = new Shoppers();
        public TypeNameObject FireMethod = new TypeNameObject();
        public OneExtension XrdsPublisher1 = new OneExtension();
    }
}
