/*
 * Wraps a SuspensionHost (VolatileInt) and forwards work on it to static Foreach routines. Most
 * entry points do nothing while AutoIndexId is 0. A SkillDialog in AuthPrompt is kept between
 * calls and handed to Foreach to fill. ErrorMsg may drop it. Any ETokenException from Foreach is
 * passed to RESTCommand.GetSubSystem as ErrBadChartFormula with the exception's token.
 */
using FlexCel.Core;
using System.Security.Cryptography;
using FlexCel.XlsAdapter;

namespace FlexCel.XlsAdapter
{
    internal class LeafDimCon
    {
        public FlexCel.Core.SuspensionHost VolatileInt;
        /// <summary>
        /// Kept across calls so a later call with the same inputs can be answered by CreateStream
        /// without calling Foreach again.
        /// </summary>
        private SkillDialog AuthPrompt;

        internal LeafDimCon()
        {
        }
        
        internal LeafDimCon(FlexCel.Core.SuspensionHost SpaPackage2)
        {
            this.VolatileInt = SpaPackage2;
        }

		internal LeafDimCon GenTypedArg()
		{
			return new LeafDimCon(VolatileInt.ToDoubleWorks());
		}

        private void ReleaseChunk(TXlsCellRange MessageList, int HasFile, int SecretKey, int PrimaryKeySql, int IsSecure, MessageSender ImageFormats)
        {
            try
            {
                // The fast path needs an existing AuthPrompt and both PrimaryKeySql and IsSecure
                // at 0. When CreateStream returns true, Foreach.GetLines is skipped.
                if (AuthPrompt != null && PrimaryKeySql == 0 && IsSecure == 0)
                {
                    if (AuthPrompt.CreateStream(MessageList, ImageFormats, HasFile, SecretKey)) return;
                }

                // Without the fast path, the cache is created or reset through SetToInvalid before
                // GetLines fills it again.
                if (AuthPrompt == null) AuthPrompt = new SkillDialog();
                else AuthPrompt.SetToInvalid();

                Foreach.GetLines(VolatileInt, MessageList, -1, -1, HasFile, SecretKey, PrimaryKeySql, IsSecure, ImageFormats, false, AuthPrompt);
            }
            catch (ETokenException e)
            {
				RESTCommand.GetSubSystem(XlsErr.ErrBadChartFormula, e.Token);
            }
        }

		private void TestSerializeA(TXlsCellRange AverageRating, int ParentControl, int IsFinal, MessageSender NewImageHeight)
		{
			try
			{
				// This path has no CreateStream check, so every call resets the cache and runs
				// Foreach.ReadTimestamp.
				if (AuthPrompt == null) AuthPrompt = new SkillDialog();
				else AuthPrompt.SetToInvalid();

				Foreach.ReadTimestamp(VolatileInt, AverageRating, -1, -1, ParentControl, IsFinal, NewImageHeight, AuthPrompt);
			}
			catch (ETokenException e)
			{
				RESTCommand.GetSubSystem(XlsErr.ErrBadChartFormula, e.Token);
			}
		}


        internal void MakeByRefType(TXlsCellRange OptionKeyword, int FixedInstances, int TextLines, MessageSender IsCompound)
        {
            // Passes 0 for PrimaryKeySql and IsSecure, so these calls can use the cached fast path
            // in ReleaseChunk.
            if (VolatileInt.AutoIndexId > 0) ReleaseChunk(OptionKeyword, FixedInstances, TextLines, 0, 0, IsCompound);
        }

		internal void NtlmEmailTest(TXlsCellRange Discount, int IsWarnEnabled, int PersistIfNull, MessageSender ObjectsToParse)
		{
			if (VolatileInt.AutoIndexId > 0) TestSerializeA(Discount, IsWarnEnabled, PersistIfNull, ObjectsToParse);
		}

		internal void FolderExists(string FormatProvider, string AddressExample)
		{
			if (VolatileInt.AutoIndexId > 0) VolatileInt.CompileQuery(FormatProvider, AddressExample);
		}

        internal void IsEvaluator(MessageSender Collections)
        {
            if (VolatileInt.AutoIndexId == 0) return;
            try
            {
                Foreach.GetVariable(VolatileInt, Collections);
            }
            catch (ETokenException e)
            {
				RESTCommand.GetSubSystem(XlsErr.ErrBadChartFormula, e.Token);
            }
        }

        internal void ErrorMsg()
        {
            if (AuthPrompt != null)
            {
                // The cache is dropped only when AlphaUpper or Catalog differs from -1. When both
                // are -1 it is kept.
                if (AuthPrompt.AlphaUpper != -1 || AuthPrompt.Catalog != -1) AuthPrompt = null;
            }
        }

        internal void VisitSequence(int ViewportHeight, int OriginalItems, MessageSender MojePrezime)
        {
            // Uses the range (0,0,-1,-1) and 0 for the first two ints, so only the last two values
            // vary. Example: VisitSequence(0, 0, s) can still hit the fast path.
            if (VolatileInt.AutoIndexId > 0) ReleaseChunk(new TXlsCellRange(0,0,-1,-1), 0, 0, ViewportHeight, OriginalItems, MojePrezime);
        }

        /// <summary>
        /// Unlike the other entry points, this one does not check AutoIndexId.
        /// </summary>
        internal bool IsAsynchronous()
        {
            try
            {
                return Foreach.GetBookmark(VolatileInt, false);
            }
            catch (ETokenException e)
            {
				RESTCommand.GetSubSystem(XlsErr.ErrBadChartFormula, e.Token);
            }
            // Reached only when GetSubSystem returns after an ETokenException, so that case yields
            // false.
            return false;
        }
    }
}
