/*
 * Plain data holder with two public long fields and no behavior.
 */
namespace FlexCel.Render
{
	#region AttributeValue
	internal class AttributeValue
	{
        public long NewType;

        public long GroupHasItems;
    }
	#endregion
}
