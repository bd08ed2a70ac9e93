/*
 * Lays items out row by row for SparkleConfig, starting a new row after a fixed width.
 */
namespace FlexCel.Core
{
	sealed class ProcessOutput : SparkleConfig
	{
		#region Constructor
		internal ProcessOutput(int AttributeCount, TParsedTokenKind LastLineNumber, TFunctionAndCache ZipCodePrompt) :
			base(AttributeCount, LastLineNumber, ZipCodePrompt) {}
		#endregion

		protected override object[,] Rebuild(int Compilation, int FixedValue)
		{
			int ThumbsDown = FixedValue;
			// The row count rounds up: 7 items at width 3 give (7 - 1) / 3 + 1 = 3 rows of 3
			// slots.
			return new object[checked((Compilation - 1)/FixedValue + 1), ThumbsDown];
		}

		protected override void AddCandidate(object[,] Descendants, object Dialogs, int Dependency, int CurrentOS)
		{
			Descendants[Dependency, CurrentOS] = Dialogs;
		}
	}
}
