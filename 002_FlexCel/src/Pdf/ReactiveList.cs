namespace FlexCel.Pdf
{
	internal class ReactiveList
	{
        public string ApiLogger;
        internal ToDoSkill PipeBusy;

		internal System.Text.StringBuilder Exclude;

        public ReactiveList(string Sprites, System.Text.StringBuilder FileSuffix)
		{
			ApiLogger = Sprites;
			// Stores the caller's builder itself, so text appended through either reference shows
			// in both.
			Exclude = FileSuffix;
		}
	}
}
