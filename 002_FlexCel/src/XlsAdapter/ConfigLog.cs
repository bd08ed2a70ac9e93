/*
 * A StopCore record that only one instance may occupy in its EnumScope at a time: construction and
 * OnExpanding both call ReadCol, which claims EnumScope.Lexeme, and ArrayFor frees it. The
 * Startpoint buffer keeps one value at offset 0 and one at offset 4. Offset 4 is written from
 * constructor arguments, from QuoteName.PasswordHash on expansion, or by TestVersion.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class ConfigLog: StopCore
	{
        internal ConfigLog(OAuthToken DomainWildcard, NewDelegate Asserted, FileMetadata SpaRoom1, ServiceRemoved ValidationData)
            : base(DomainWildcard, Asserted, SpaRoom1, ValidationData)
		{
			ReadCol();
		}

		/// <summary>
		/// Claims EnumScope.Lexeme for this instance. If any other instance already holds it,
		/// ErrDgDuplicated is thrown, and the slot stays taken until that holder's ArrayFor runs.
		/// </summary>
		void ReadCol()
		{
			if (this.EnumScope.Lexeme == null)
			{
				EnumScope.Lexeme = this;
			}
			else
				XlsMessages.ThrowException(XlsErr.ErrDgDuplicated);
		}


		internal ConfigLog(long CodeValue1, int Attendees, long AcceptTypes, NewDelegate IsReplicaSet, FileMetadata ExplicitWidth, ServiceRemoved CanPage)
            : base(new OAuthToken(Attendees << 4, 
				0xF008, 
				8), IsReplicaSet, ExplicitWidth, CanPage)
		{
			ReadCol();
            // Offset 4 gets AcceptTypes plus one, computed checked, so long.MaxValue throws
            // OverflowException instead of wrapping.
            MergeResult.DeleteStream(Startpoint, 0, CodeValue1);
			MergeResult.DeleteStream(Startpoint, 4, checked(AcceptTypes + 1));
			this.DefaultAccept = this.StartVC;
		}

		internal override void ArrayFor()
		{
			this.QuoteName.PasswordHash.AddLocal(this.SomeAction());
			base.ArrayFor();
            // Freeing the slot lets a later ConfigLog in the same EnumScope get past ReadCol.
            this.EnumScope.Lexeme = null;
		}

		protected override VenuePage OnExpanding(int Instagram, int SelectedThread, FileMetadata Succeeded, NewDelegate DesiredValue, HorzJoinRec EndpointFilter)
		{
			ConfigLog c = (ConfigLog)base.OnExpanding(Instagram, SelectedThread, Succeeded, DesiredValue, EndpointFilter);
			// The copy claims its EnumScope slot too, so this throws if that scope already holds a
			// ConfigLog.
			c.ReadCol();
            MergeResult.DeleteStream(c.Startpoint, 0, 0);

			int MyBit; long GrandparentGuidOffset;
			// The copy takes fresh values from PasswordHash, not the source's. For example, MyBit
			// 3 and offset 10 give IsInCallback 48 and store 11 at offset 4.
			c.QuoteName.PasswordHash.GetNextRVA(out MyBit, out GrandparentGuidOffset);
			c.IsInCallback = MyBit << 4;
			
			MergeResult.DeleteStream(c.Startpoint, 4, GrandparentGuidOffset + 1);
			return c;
		}

		internal long TestVersion()
		{
            // This is paired with the -1 call on the same offset in VisitSelect.
            MergeResult.FindParents(this.Startpoint, 0, 1);
            long DuplicateCallbackQueryStringPoistion = MergeResult.FindValueIndex(this.Startpoint, 4);
            // The offset-4 value goes through VisitDocument, and the result both replaces it and
            // is returned.
            long NewDuplicateCallbackQueryStringPoistion = this.QuoteName.PasswordHash.VisitDocument(this.SomeAction(), DuplicateCallbackQueryStringPoistion);
            MergeResult.DeleteStream(this.Startpoint, 4, NewDuplicateCallbackQueryStringPoistion);
            return NewDuplicateCallbackQueryStringPoistion;
		}

		internal void VisitSelect()
		{
            MergeResult.FindParents(this.Startpoint, 0, -1);
            this.QuoteName.PasswordHash.UpsertMany(this.SomeAction());
		}

	}
}
