/*
 * Writes the document information dictionary and a DocMDP object, each derived from TypeDefTable.
 * TimeOfDay.HasRules also builds the producer string that the XMP metadata reuses, so the info
 * dictionary and the XMP record the same producer.
 */
using System;
using FlexCel.Render;
using System.Text;
using FlexCel.Core;
namespace FlexCel.Pdf
{
	class TimeOfDay : TypeDefTable
	{
		internal int Squirrel;

		/// <summary>
		/// The object number is taken from PeekUpperChar and kept in Squirrel, so it stays
		/// available after this call. Each text property is written only when it is not empty,
		/// while CreationDate is always written.
		/// </summary>
		internal void GetContexts(BaseSource RatingsCount, AnyActionMatch HasChanged, TPdfProperties ByteProperty, DateTime WarningAssert)
		{
			Squirrel = HasChanged.PeekUpperChar();

			TagController.UploadTextFile(HasChanged, RatingsCount, Squirrel);

			RunAsPrompt(RatingsCount);
			if (!string.IsNullOrEmpty(ByteProperty.Title)) { TypeDefField(RatingsCount, TPdfToken.TitleName, ByteProperty.Title); BoxedDateTime.SetProcedures(RatingsCount, ""); }
			if (!string.IsNullOrEmpty(ByteProperty.Author)) { TypeDefField(RatingsCount, TPdfToken.AuthorName, ByteProperty.Author); BoxedDateTime.SetProcedures(RatingsCount, ""); }
			if (!string.IsNullOrEmpty(ByteProperty.Subject)) { TypeDefField(RatingsCount, TPdfToken.SubjectName, ByteProperty.Subject); BoxedDateTime.SetProcedures(RatingsCount, ""); }
			if (!string.IsNullOrEmpty(ByteProperty.Keywords)) { TypeDefField(RatingsCount, TPdfToken.KeywordsName, ByteProperty.Keywords); BoxedDateTime.SetProcedures(RatingsCount, ""); }
			if (!string.IsNullOrEmpty(ByteProperty.Creator)) { TypeDefField(RatingsCount, TPdfToken.CreatorName, ByteProperty.Creator); BoxedDateTime.SetProcedures(RatingsCount, ""); }
			string Producer = HasRules();
			if (!string.IsNullOrEmpty(Producer)) { TypeDefField(RatingsCount, TPdfToken.ProducerName, Producer); BoxedDateTime.SetProcedures(RatingsCount, ""); }

			StopService(RatingsCount, TPdfToken.CreationDateName, AuthModule.GetDefault(WarningAssert));
			IsNegative(RatingsCount);
			TagController.IsInvocable(RatingsCount);
		}

		/// <summary>
		/// Appends the FlexCel assembly version straight after the Producer token string with no
		/// separator. Any space between the two has to come from the token text.
		/// </summary>
		public static string HasRules()
		{
			string Ret = TPdfTokens.GetString(TPdfToken.Producer);
			Ret += Core.AssemblyHelper.GetFlexCelAssembly().GetName().Version.ToString();

			return Ret;
		}
	}

	/// <summary>
	/// Offset starts at -1, meaning no object number has been reserved yet. Overflow reserves the
	/// number once, and every later call returns the same number.
	/// </summary>
	class EnumSpec : TypeDefTable
	{
		private int Offset = -1;

		/// <summary>
		/// Does nothing when AddMethod is negative. Otherwise it writes object Offset as a
		/// dictionary whose DocMDP entry refers to AddMethod.
		/// </summary>
		internal void HexValue(BaseSource ProfileName, AnyActionMatch ReferenceCount, int AddMethod)
		{
			if (Overflow(ProfileName, ReferenceCount, AddMethod) < 0) return;
			if (AddMethod < 0) return;

			TagController.UploadTextFile(ReferenceCount, ProfileName, Offset);
			RunAsPrompt(ProfileName);

			StopService(ProfileName, TPdfToken.DocMDPName, TagController.SwitchOverBool(AddMethod));

			IsNegative(ProfileName);
			TagController.IsInvocable(ProfileName);
		}

		/// <summary>
		/// A negative GroupType returns -1 without reserving a number. The first non-negative call
		/// takes a number from PeekUpperChar, and every later call reuses it.
		/// </summary>
		internal int Overflow(BaseSource Telescope, AnyActionMatch Mechanism, int GroupType)
		{
			if (GroupType < 0) return -1;
			if (Offset < 0) Offset = Mechanism.PeekUpperChar();
			return Offset;
		}
	}
}
