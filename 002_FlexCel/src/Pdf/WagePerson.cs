/*
 * Base for the entries kept by ExpectedMail; each reserves its number lazily on the first
 * non-definition CmdWhere call and reuses it afterwards.
 */
namespace FlexCel.Pdf
{
	internal abstract class WagePerson: ForceParse
	{
        private int LeftThumb = -1;

		internal WagePerson()
		{
		}
		

		internal virtual int CmdWhere(AddNoiseEffect pdf, StringPair tm, bool isDefinition)
		{
			if (isDefinition) return -1;
            if (LeftThumb < 0) LeftThumb = tm.ConvertTime();
            return LeftThumb;		
		}
		
		protected void ArraySByte(AddNoiseEffect pdf, StringPair tm)
		{
			// Uses LeftThumb as the object number, which is still -1 until CmdWhere has reserved
			// it.
			MvxTraceLevel.FindAnyProject(tm, pdf, LeftThumb);

			ForceParse.SetVisible(pdf);
		}

		protected static void InitEdge(AddNoiseEffect pdf, StringPair tm)
		{
			ForceParse.GetTargetName(pdf);
			MvxTraceLevel.TestDivideInt(pdf);
		}

        internal abstract void GetNext(AddNoiseEffect pdf, StringPair tm, SparkleConfig id);

        internal virtual void AllJobs(AddNoiseEffect pdf)
        {
        }
	}
}
