using System;

namespace FlexCel.Core
{
	/// <summary>
	/// Preset patterns of pattern fills of drawings, with their DrawingML names.
	/// </summary>
	public enum TDrawingPattern
	{
		pct5 = 0,

		pct10 = 1,

		pct20 = 2,

		pct25 = 3,

		pct30 = 4,

		pct40 = 5,

		pct50 = 6,

		pct60 = 7,

		pct70 = 8,

		pct75 = 9,

		pct80 = 10,

		pct90 = 11,

		horz = 12,

		vert = 13,

		ltHorz = 14,

		ltVert = 15,

		dkHorz = 16,

		dkVert = 17,

		narHorz = 18,

		narVert = 19,

		dashHorz = 20,

		dashVert = 21,

		cross = 22,

		dnDiag = 23,

		upDiag = 24,

		ltDnDiag = 25,

		ltUpDiag = 26,

		dkDnDiag = 27,

		dkUpDiag = 28,

		wdDnDiag = 29,

		wdUpDiag = 30,

		dashDnDiag = 31,

		dashUpDiag = 32,

		diagCross = 33,

		smCheck = 34,

		lgCheck = 35,

		smGrid = 36,

		lgGrid = 37,

		dotGrid = 38,

		smConfetti = 39,

		lgConfetti = 40,

		horzBrick = 41,

		diagBrick = 42,

		solidDmnd = 43,

		openDmnd = 44,

		dotDmnd = 45,

		plaid = 46,

		sphere = 47,

		weave = 48,

		divot = 49,

		shingle = 50,

		wave = 51,

		trellis = 52,

		zigZag = 53
	}
}
