/*
 * A BsonJavaScript subtype with three string fields. They start empty and are reset to empty after
 * the base SetAssigned runs with the given value.
 */
namespace FlexCel.Core
{
	internal class AddressOne : BsonJavaScript
	{
		public string EventDeleted;
		public string StepComplete;
        public string Directories;

		public AddressOne()
		{
			EventDeleted = "";
			StepComplete = "";
            Directories = "";
		}

        public override void SetAssigned(string RecreateState)
        {
            base.SetAssigned(RecreateState);
            EventDeleted = "";
            StepComplete = "";
            Directories = "";
        }
	}
}
