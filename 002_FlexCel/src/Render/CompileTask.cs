/*
 * Holds a pair of integers as a value key, where two instances match only when both integers are
 * equal, under both Equals and the == and != operators.
 */
namespace FlexCel.Render
{
    internal struct CompileTask
    {
		private int Anchor;
		private int NameSpecified;


		public CompileTask(int SourceColumn, int ZipCode)
        {
			Anchor = SourceColumn;
			NameSpecified = ZipCode;
		}

		public override bool Equals(object ValueUser)
		{
			// A null argument, or any object that is not a boxed CompileTask, returns false before
			// the unboxing cast.
			if (!(ValueUser is CompileTask)) return false;

			CompileTask p = (CompileTask)ValueUser;
			return Anchor == p.Anchor && NameSpecified == p.NameSpecified;
		}

		public override int GetHashCode()
		{
			// Both fields feed the hash, so values that compare equal always produce the same hash
			// code.
			return FlexCel.Core.HtmlTagOutput.IsEqualTo(new int[] { Anchor, NameSpecified });
		}

		public static bool operator ==(CompileTask SourceContext, CompileTask RequestCodec)
		{
			return SourceContext.Anchor == RequestCodec.Anchor && SourceContext.NameSpecified == RequestCodec.NameSpecified;
		}

		public static bool operator !=(CompileTask SourceContext, CompileTask RequestCodec)
		{
			return !(SourceContext == RequestCodec);
		}



	}
}
