using System;


#nullable disable
namespace FlexCel.Core;

/// <summary>
/// Part of a table that a table style formats. Values are the codes stored in the file.
/// </summary>
public enum TTableStyleType
{
	/// <summary>
	/// The whole table.
	/// </summary>
	WholeTable = 0,

	/// <summary>
	/// The header row.
	/// </summary>
	HeaderRow = 1,

	/// <summary>
	/// The total row.
	/// </summary>
	TotalRow = 2,

	/// <summary>
	/// The first column.
	/// </summary>
	FirstColumn = 3,

	/// <summary>
	/// The last column.
	/// </summary>
	LastColumn = 4,

	/// <summary>
	/// The first row stripe.
	/// </summary>
	FirstRowStripe = 5,

	/// <summary>
	/// The second row stripe.
	/// </summary>
	SecondRowStripe = 6,

	/// <summary>
	/// The first column stripe.
	/// </summary>
	FirstColumnStripe = 7,

	/// <summary>
	/// The second column stripe.
	/// </summary>
	SecondColumnStripe = 8,

	/// <summary>
	/// The first header cell.
	/// </summary>
	FirstHeaderCell = 9,

	/// <summary>
	/// The last header cell.
	/// </summary>
	LastHeaderCell = 10,

	/// <summary>
	/// The first total cell.
	/// </summary>
	FirstTotalCell = 11,

	/// <summary>
	/// The last total cell.
	/// </summary>
	LastTotalCell = 12,

	/// <summary>
	/// The first subtotal column.
	/// </summary>
	FirstSubtotalColumn = 13,

	/// <summary>
	/// The second subtotal column.
	/// </summary>
	SecondSubtotalColumn = 14,

	/// <summary>
	/// The third subtotal column.
	/// </summary>
	ThirdSubtotalColumn = 15,

	/// <summary>
	/// The first subtotal row.
	/// </summary>
	FirstSubtotalRow = 16,

	/// <summary>
	/// The second subtotal row.
	/// </summary>
	SecondSubtotalRow = 17,

	/// <summary>
	/// The third subtotal row.
	/// </summary>
	ThirdSubtotalRow = 18,

	/// <summary>
	/// The blank row (pivot tables).
	/// </summary>
	BlankRow = 19,

	/// <summary>
	/// The first column subheading.
	/// </summary>
	FirstColumnSubheading = 20,

	/// <summary>
	/// The second column subheading.
	/// </summary>
	SecondColumnSubheading = 21,

	/// <summary>
	/// The third column subheading.
	/// </summary>
	ThirdColumnSubheading = 22,

	/// <summary>
	/// The first row subheading.
	/// </summary>
	FirstRowSubheading = 23,

	/// <summary>
	/// The second row subheading.
	/// </summary>
	SecondRowSubheading = 24,

	/// <summary>
	/// The third row subheading.
	/// </summary>
	ThirdRowSubheading = 25,

	/// <summary>
	/// The page field labels.
	/// </summary>
	PageFieldLabels = 26,

	/// <summary>
	/// The page field values.
	/// </summary>
	PageFieldValues = 27,
}
