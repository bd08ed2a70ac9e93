using System;

namespace FlexCel.Core
{
	/// <summary>
	/// Standard document properties. Ids below 65535 are those of the summary information stream; the document summary ids are offset by 65535.
	/// </summary>
	public enum TPropertyId
	{
		/// <summary>
		/// Title.
		/// </summary>
		Title = 2,

		/// <summary>
		/// Subject.
		/// </summary>
		Subject = 3,

		/// <summary>
		/// Author.
		/// </summary>
		Author = 4,

		/// <summary>
		/// Keywords.
		/// </summary>
		Keywords = 5,

		/// <summary>
		/// Comments.
		/// </summary>
		Comments = 6,

		/// <summary>
		/// Template.
		/// </summary>
		Template = 7,

		/// <summary>
		/// Last saved by.
		/// </summary>
		LastSavedBy = 8,

		/// <summary>
		/// Revision number.
		/// </summary>
		RevisionNumber = 9,

		/// <summary>
		/// Total editing time.
		/// </summary>
		TotalEditingTime = 10,

		/// <summary>
		/// Last printed date.
		/// </summary>
		LastPrinted = 11,

		/// <summary>
		/// Creation date.
		/// </summary>
		CreateTimeDate = 12,

		/// <summary>
		/// Last saved date.
		/// </summary>
		LastSavedTimeDate = 13,

		/// <summary>
		/// Pages.
		/// </summary>
		NumberOfPages = 14,

		/// <summary>
		/// Words.
		/// </summary>
		NumberOfWords = 15,

		/// <summary>
		/// Characters.
		/// </summary>
		NumberOfCharacters = 16,

		/// <summary>
		/// Thumbnail.
		/// </summary>
		Thumbnail = 17,

		/// <summary>
		/// Application that created the file.
		/// </summary>
		NameOfCreatingApplication = 18,

		/// <summary>
		/// Security.
		/// </summary>
		Security = 19,

		/// <summary>
		/// Category.
		/// </summary>
		Category = 65537,

		/// <summary>
		/// Manager.
		/// </summary>
		Manager = 65549,

		/// <summary>
		/// Company.
		/// </summary>
		Company = 65550,

		/// <summary>
		/// Base of relative hyperlinks.
		/// </summary>
		LinksBase = 65555,

		/// <summary>
		/// Version of the application.
		/// </summary>
		Version = 65558,

		/// <summary>
		/// Content status.
		/// </summary>
		Status = 65562
	}
}
