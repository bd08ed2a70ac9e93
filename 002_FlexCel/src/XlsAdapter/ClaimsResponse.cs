/*
 * Pairs an optional TintFunction with a LeafVarString. EmbedFonts builds a new instance from both
 * parts using EditMode. ArrayMarshaler writes the TintFunction first, when present, then the
 * LeafVarString. OnReset sums their sizes, counting 0 for a missing TintFunction.
 */
namespace FlexCel.XlsAdapter
{
	internal class ClaimsResponse
	{
		internal TintFunction PackageLength;
		internal LeafVarString CompileLock;
	

		public ClaimsResponse()
		{
			CompileLock = new LeafVarString();
		}

		internal ClaimsResponse EmbedFonts(FileInfoHelper EditMode)
		{
			ClaimsResponse r = new ClaimsResponse();

			r.PackageLength = (TintFunction)IsAjaxRequest.Connect(PackageLength, EditMode);
			r.CompileLock.AtomHeadOfWord(this.CompileLock, EditMode);

			return r;
		}

		internal void ArrayMarshaler(TXFRecordFields AccelGroup, JsonArray HalfAnHour)
		{
			if (PackageLength != null)
			{
				PackageLength.EndChangeLease(AccelGroup, HalfAnHour, 0);
			}
			CompileLock.RemoveJob(AccelGroup, HalfAnHour, 0);
		}

		internal int OnReset()
		{
			return (PackageLength == null? 0: PackageLength.EnterStopped()) + (int)CompileLock.MinifyOutput;
		}

		internal void IsPost()
		{
		}

	}
}
