/*
 * Holds an array of DelayBehaviors. JoinTest sizes it and fills every slot with a new instance,
 * and the indexer reads the slots.
 */
namespace FlexCel.Pdf
{
    internal class HeightTreeNode
    {
        private DelayBehaviors[] StreamRevision;

		internal void JoinTest(int NullableInt)
		{
			StreamRevision = new DelayBehaviors[NullableInt];
			for (int i = 0; i < StreamRevision.Length; i++)
			{
				StreamRevision[i] = new DelayBehaviors();
			}
		}

		public DelayBehaviors this[int DocumentLength] => StreamRevision[DocumentLength];
    }
}
