using System;

namespace FlexCel.Core
{
	/// <summary>
	/// Paper sizes of the printer (the paper codes of the page setup).
	/// </summary>
	public enum TPaperSize
	{
		/// <summary>
		/// Not set.
		/// </summary>
		Undefined = 0,

		/// <summary>
		/// Letter, 8.5 x 11 in.
		/// </summary>
		Letter = 1,

		/// <summary>
		/// Letter small.
		/// </summary>
		Lettersmall = 2,

		/// <summary>
		/// Tabloid, 11 x 17 in.
		/// </summary>
		Tabloid = 3,

		/// <summary>
		/// Ledger, 17 x 11 in.
		/// </summary>
		Ledger = 4,

		/// <summary>
		/// Legal, 8.5 x 14 in.
		/// </summary>
		Legal = 5,

		/// <summary>
		/// Statement, 5.5 x 8.5 in.
		/// </summary>
		Statement = 6,

		/// <summary>
		/// Executive, 7.25 x 10.5 in.
		/// </summary>
		Executive = 7,

		/// <summary>
		/// A3, 297 x 420 mm.
		/// </summary>
		A3 = 8,

		/// <summary>
		/// A4, 210 x 297 mm.
		/// </summary>
		A4 = 9,

		/// <summary>
		/// A4 small.
		/// </summary>
		A4small = 10,

		/// <summary>
		/// A5, 148 x 210 mm.
		/// </summary>
		A5 = 11,

		/// <summary>
		/// B4, 250 x 354 mm.
		/// </summary>
		B4 = 12,

		/// <summary>
		/// B5, 182 x 257 mm.
		/// </summary>
		B5 = 13,

		/// <summary>
		/// Folio, 8.5 x 13 in.
		/// </summary>
		Folio = 14,

		/// <summary>
		/// Quarto, 215 x 275 mm.
		/// </summary>
		Quarto = 15,

		/// <summary>
		/// 10 x 14 in.
		/// </summary>
		s10x14 = 16,

		/// <summary>
		/// 11 x 17 in.
		/// </summary>
		s11x17 = 17,

		/// <summary>
		/// Note, 8.5 x 11 in.
		/// </summary>
		Note = 18,

		/// <summary>
		/// Envelope #9.
		/// </summary>
		Envelope9 = 19,

		/// <summary>
		/// Envelope #10.
		/// </summary>
		Envelope10 = 20,

		/// <summary>
		/// Envelope #11.
		/// </summary>
		Envelope11 = 21,

		/// <summary>
		/// Envelope #12.
		/// </summary>
		Envelope12 = 22,

		/// <summary>
		/// Envelope #14.
		/// </summary>
		Envelope14 = 23,

		/// <summary>
		/// C size sheet.
		/// </summary>
		C = 24,

		/// <summary>
		/// D size sheet.
		/// </summary>
		D = 25,

		/// <summary>
		/// E size sheet.
		/// </summary>
		E = 26,

		/// <summary>
		/// Envelope DL.
		/// </summary>
		EnvelopeDL = 27,

		/// <summary>
		/// Envelope C5.
		/// </summary>
		EnvelopeC5 = 28,

		/// <summary>
		/// Envelope C3.
		/// </summary>
		EnvelopeC3 = 29,

		/// <summary>
		/// Envelope C4.
		/// </summary>
		EnvelopeC4 = 30,

		/// <summary>
		/// Envelope C6.
		/// </summary>
		EnvelopeC6 = 31,

		/// <summary>
		/// Envelope C65.
		/// </summary>
		EnvelopeC65 = 32,

		/// <summary>
		/// Envelope B4.
		/// </summary>
		EnvelopeB4 = 33,

		/// <summary>
		/// Envelope B5.
		/// </summary>
		EnvelopeB5 = 34,

		/// <summary>
		/// Envelope B6.
		/// </summary>
		EnvelopeB6 = 35,

		/// <summary>
		/// Italian envelope.
		/// </summary>
		EnvelopeItaly = 36,

		/// <summary>
		/// Envelope Monarch.
		/// </summary>
		EnvelopeMonarch = 37,

		/// <summary>
		/// 6 3/4 envelope.
		/// </summary>
		Envelope = 38
	}
}
