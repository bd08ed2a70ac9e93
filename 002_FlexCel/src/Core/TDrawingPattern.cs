namespace FlexCel.Core
{
	/// <summary>
	/// Preset patterns of a pattern fill of a drawing. The names are those the file uses.
	/// </summary>
	public enum TDrawingPattern
	{
		/// <summary>
		/// The "pct5" pattern.
		/// </summary>
		pct5 = 0,

		/// <summary>
		/// The "pct10" pattern.
		/// </summary>
		pct10 = 1,

		/// <summary>
		/// The "pct20" pattern.
		/// </summary>
		pct20 = 2,

		/// <summary>
		/// The "pct25" pattern.
		/// </summary>
		pct25 = 3,

		/// <summary>
		/// The "pct30" pattern.
		/// </summary>
		pct30 = 4,

		/// <summary>
		/// The "pct40" pattern.
		/// </summary>
		pct40 = 5,

		/// <summary>
		/// The "pct50" pattern.
		/// </summary>
		pct50 = 6,

		/// <summary>
		/// The "pct60" pattern.
		/// </summary>
		pct60 = 7,

		/// <summary>
		/// The "pct70" pattern.
		/// </summary>
		pct70 = 8,

		/// <summary>
		/// The "pct75" pattern.
		/// </summary>
		pct75 = 9,

		/// <summary>
		/// The "pct80" pattern.
		/// </summary>
		pct80 = 10,

		/// <summary>
		/// The "pct90" pattern.
		/// </summary>
		pct90 = 11,

		/// <summary>
		/// The "horz" pattern.
		/// </summary>
		horz = 12,

		/// <summary>
		/// The "vert" pattern.
		/// </summary>
		vert = 13,

		/// <summary>
		/// The "ltHorz" pattern.
		/// </summary>
		ltHorz = 14,

		/// <summary>
		/// The "ltVert" pattern.
		/// </summary>
		ltVert = 15,

		/// <summary>
		/// The "dkHorz" pattern.
		/// </summary>
		dkHorz = 16,

		/// <summary>
		/// The "dkVert" pattern.
		/// </summary>
		dkVert = 17,

		/// <summary>
		/// The "narHorz" pattern.
		/// </summary>
		narHorz = 18,

		/// <summary>
		/// The "narVert" pattern.
		/// </summary>
		narVert = 19,

		/// <summary>
		/// The "dashHorz" pattern.
		/// </summary>
		dashHorz = 20,

		/// <summary>
		/// The "dashVert" pattern.
		/// </summary>
		dashVert = 21,

		/// <summary>
		/// The "cross" pattern.
		/// </summary>
		cross = 22,

		/// <summary>
		/// The "dnDiag" pattern.
		/// </summary>
		dnDiag = 23,

		/// <summary>
		/// The "upDiag" pattern.
		/// </summary>
		upDiag = 24,

		/// <summary>
		/// The "ltDnDiag" pattern.
		/// </summary>
		ltDnDiag = 25,

		/// <summary>
		/// The "ltUpDiag" pattern.
		/// </summary>
		ltUpDiag = 26,

		/// <summary>
		/// The "dkDnDiag" pattern.
		/// </summary>
		dkDnDiag = 27,

		/// <summary>
		/// The "dkUpDiag" pattern.
		/// </summary>
		dkUpDiag = 28,

		/// <summary>
		/// The "wdDnDiag" pattern.
		/// </summary>
		wdDnDiag = 29,

		/// <summary>
		/// The "wdUpDiag" pattern.
		/// </summary>
		wdUpDiag = 30,

		/// <summary>
		/// The "dashDnDiag" pattern.
		/// </summary>
		dashDnDiag = 31,

		/// <summary>
		/// The "dashUpDiag" pattern.
		/// </summary>
		dashUpDiag = 32,

		/// <summary>
		/// The "diagCross" pattern.
		/// </summary>
		diagCross = 33,

		/// <summary>
		/// The "smCheck" pattern.
		/// </summary>
		smCheck = 34,

		/// <summary>
		/// The "lgCheck" pattern.
		/// </summary>
		lgCheck = 35,

		/// <summary>
		/// The "smGrid" pattern.
		/// </summary>
		smGrid = 36,

		/// <summary>
		/// The "lgGrid" pattern.
		/// </summary>
		lgGrid = 37,

		/// <summary>
		/// The "dotGrid" pattern.
		/// </summary>
		dotGrid = 38,

		/// <summary>
		/// The "smConfetti" pattern.
		/// </summary>
		smConfetti = 39,

		/// <summary>
		/// The "lgConfetti" pattern.
		/// </summary>
		lgConfetti = 40,

		/// <summary>
		/// The "horzBrick" pattern.
		/// </summary>
		horzBrick = 41,

		/// <summary>
		/// The "diagBrick" pattern.
		/// </summary>
		diagBrick = 42,

		/// <summary>
		/// The "solidDmnd" pattern.
		/// </summary>
		solidDmnd = 43,

		/// <summary>
		/// The "openDmnd" pattern.
		/// </summary>
		openDmnd = 44,

		/// <summary>
		/// The "dotDmnd" pattern.
		/// </summary>
		dotDmnd = 45,

		/// <summary>
		/// The "plaid" pattern.
		/// </summary>
		plaid = 46,

		/// <summary>
		/// The "sphere" pattern.
		/// </summary>
		sphere = 47,

		/// <summary>
		/// The "weave" pattern.
		/// </summary>
		weave = 48,

		/// <summary>
		/// The "divot" pattern.
		/// </summary>
		divot = 49,

		/// <summary>
		/// The "shingle" pattern.
		/// </summary>
		shingle = 50,

		/// <summary>
		/// The "wave" pattern.
		/// </summary>
		wave = 51,

		/// <summary>
		/// The "trellis" pattern.
		/// </summary>
		trellis = 52,

		/// <summary>
		/// The "zigZag" pattern.
		/// </summary>
		zigZag = 53
	}
}
