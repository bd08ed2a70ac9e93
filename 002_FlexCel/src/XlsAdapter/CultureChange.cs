/*
 * Keeps a byte buffer of CurPos bytes next to the base step's data. Copies are given their own
 * buffer. The buffer is written out in chunks that fit the space reported at each step, compared
 * byte by byte when the base comparison ties, and can be zeroed in place.
 */
using System;

namespace FlexCel.XlsAdapter
{
    internal class CultureChange : MvxSourceStep
	{
        protected byte[] ThrowOnStop;

		internal CultureChange(ClassWithGuid UriToNameData, KayakRegistry CanonicalUrl, DatabaseSchema IsForwardRef, OpenImagesPad OpenMethods) :
            base(UriToNameData, CanonicalUrl, IsForwardRef, OpenMethods)
		{
            // CurPos is read after the base constructor has run, so the buffer matches the size
            // set there.
            ThrowOnStop = new byte[CurPos];
		}

		protected override MvxSourceStep RemapNormal(int StartDateTime, int IntegralSets, DatabaseSchema IncludeLinks, KayakRegistry AuthorName, CoreTick MessageId)
		{
            CultureChange Ret = (CultureChange)base.RemapNormal(StartDateTime, IntegralSets, IncludeLinks, AuthorName, MessageId);

			// Cloning gives the copy its own array, so changing one step's bytes leaves the
			// other's alone.
			if (ThrowOnStop != null) Ret.ThrowOnStop = (byte[])ThrowOnStop.Clone();

            return Ret;
		}

		internal override byte[] ClearHandlers()
		{
			return ThrowOnStop;
		}


		internal override void GetExtension(byte[] RequestToken)
		{
			return;
		}

        internal override void GetUnixTime(MongoUtils EolMarker, CV_PMFR32_NVMA TextSnapshot, UpdateReason TypeUnderTest)
		{
            base.GetUnixTime(EolMarker, TextSnapshot, TypeUnderTest);
            if (CurPos > 0)
			{
				int WriteCount = CurPos;
				// Each pass writes as many bytes as WriteSpecials() minus MemberContext allows,
				// calling TestSkip first. With CurPos 10 and room for 4, it writes 4 bytes at
				// offset 0 and 4 at offset 4, then the last 2 at offset 8.
				while (WriteCount > TypeUnderTest.WriteSpecials() - EolMarker.MemberContext)
				{
					int StepSize = (int)(TypeUnderTest.WriteSpecials() - EolMarker.MemberContext);
                    TestSkip(EolMarker, TextSnapshot, TypeUnderTest);
					EolMarker.CalculateSize(ThrowOnStop, CurPos - WriteCount, StepSize);
					WriteCount -= StepSize;
				}
                TestSkip(EolMarker, TextSnapshot, TypeUnderTest);
				EolMarker.CalculateSize(ThrowOnStop, CurPos - WriteCount, WriteCount);
			}
		}

		internal override long  Route2()
		{
			// The size grows by one byte per buffer entry.
			return base.Route2() + CurPos;
		}

		internal override void EndRenewLease(FlexCel.Core.ExcelFile  IncrementValue, ref int LOGOUT, ref int RecurMismatch, ref int RotatorParent, UpdateReason Printer,
			int AsBsonValue, int Decimal2)
		{
			base.EndRenewLease  (IncrementValue, ref LOGOUT, ref RecurMismatch, ref RotatorParent, Printer, AsBsonValue, Decimal2);
            MvxSourceStep.ReadContents(ref LOGOUT, (int)(Route2() - 8), ref RecurMismatch, Printer, AsBsonValue, Decimal2);
		}

        internal override int LeftBalance(MvxSourceStep HasVariables)
        {
            int Ret = base.LeftBalance(HasVariables);
            // The bytes only break ties. The other step is cast to CultureChange, and the first
            // CurPos bytes of each are compared.
            if (Ret == 0 && ThrowOnStop != null)
            {
                for (int i =0; i < CurPos; i++)
                {
                    Ret = ThrowOnStop[i].CompareTo( ((CultureChange)HasVariables).ThrowOnStop[i]);
                    if (Ret != 0) return Ret;
                }
            }
            return Ret;
        }

		internal void BeginScope()
		{ 
			// A null buffer stays null. Otherwise its length stays the same and only its contents
			// are zeroed.
			if (ThrowOnStop == null) return;
			Array.Clear(ThrowOnStop, 0, ThrowOnStop.Length);
       }
	}
}
