/*
 * Writes a signature dictionary through an ExpectedMail store. The store holds one BsonType entry
 * when a TPdfSignature is given and none otherwise; with an empty store nothing is written and
 * MarkLine returns -1.
 */
using FlexCel.Core;

namespace FlexCel.Pdf
{
	internal class WhenFooFilter : ForceParse
	{
		[Borrower]
		private readonly TPdfSignature AllNodes;
		int BinaryNull; //Must explicitly use -1 to mean uninitialized.
		readonly int AuthOffset;
		
		readonly ExpectedMail InternalStore;

		public WhenFooFilter(TPdfSignature cert) 
		{
			BinaryNull = -1;
			AuthOffset = 0;
			InternalStore = new ExpectedMail();

			AllNodes = cert;

			if (AllNodes != null)
			{
				InternalStore.FormatLocation(new BsonType(AllNodes));
				// SigFlags is written as 3 only when a signature exists and stays 0 otherwise.
				AuthOffset = 3;
			}
		}


        internal int MarkLine(StringPair sizes)
        {
            if (InternalStore.LastDocument <= 0) return -1;
            if (BinaryNull < 0) BinaryNull = sizes.ConvertTime();
            return BinaryNull;
        }

        /// <summary>
        /// Reserves the number first, writes the Fields array and SigFlags, then lets each store
        /// entry write its own objects.
        /// </summary>
        internal void SimpleCast(AddNoiseEffect pdf, StringPair tm, SparkleConfig docHashtable)
		{
			if (InternalStore.LastDocument <= 0) return;
			MarkLine(tm); 

			MvxTraceLevel.FindAnyProject(tm, pdf, BinaryNull);
			ForceParse.SetVisible(pdf);
			ForceParse.IsNumericType(pdf, TPdfToken.FieldsName, InternalStore.AddDocument(pdf, tm, false));
			ForceParse.IsMetastream(pdf, TPdfToken.SigFlagsName, AuthOffset);
			ForceParse.GetTargetName(pdf);
			MvxTraceLevel.TestDivideInt(pdf);

			InternalStore.AppRelative(pdf, tm, docHashtable);
		}

        /// <summary>
        /// Turns a visible signature's one-based Page into a zero-based index, using 0 for other
        /// signatures. Out-of-range results move to the last page: Page 0 with 5 pages gives 4, and
        /// Page 3 gives 2.
        /// </summary>
        internal static int TestMinutes(TPdfSignature cert, int MaximumAgeSet)
        {
            int passedPage = 0;

            TPdfVisibleSignature visCert = cert as TPdfVisibleSignature;
            if (visCert != null) passedPage = visCert.Page - 1;

            if (passedPage < 0 || passedPage >= MaximumAgeSet) passedPage = MaximumAgeSet - 1;
            return passedPage;
        }

        /// <summary>
        /// Returns the entries' definition text only for the signature's page and an empty string
        /// for any other.
        /// </summary>
        internal string TestBadInsert(AddNoiseEffect pdf, StringPair tm, int value, int MaximumAge)
		{
			if (TestMinutes(AllNodes, MaximumAge) != value) return string.Empty;
			return InternalStore.AddDocument(pdf, tm, true);
		}

        internal bool ApplyCondition(int value, int count)
		{
			if (TestMinutes(AllNodes, count) != value) return false;
			return InternalStore.DrawGradient();
		}

        internal int InsertComments(AddNoiseEffect pdf, StringPair tm)
        {
            return InternalStore.TestVersion12(pdf, tm);
        }

        internal void RemoveItemAt(AddNoiseEffect doc)
        {
            InternalStore.OnDomainUnload(doc);
        }
	}
}
