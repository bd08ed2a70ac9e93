/*
 * Explicit values cover 0 to 5 and 1000–1001, declared out of numeric order.
 */
using FlexCel.Core;


namespace FlexCel.Report
{
	internal enum SeatQuantity
	{
		Amount = 1000,
		Senders = 2,
		SkillMode = 4,
		Dinosaur = 3,
		DefaultParser = 5,
		Accents = 0,
		FixedVariable = 1,
		CommandCaches = 1001,
	}
}
