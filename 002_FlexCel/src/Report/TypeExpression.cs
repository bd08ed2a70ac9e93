/*
 * Holds two numbers and a flag, and clamps the first number at zero.
 */
namespace FlexCel.Report
{
	internal class TypeExpression
	{
		private double SwitchName;
		private double NamespacedType;
		private bool Bundles;

		internal TypeExpression(double Direction, double AtomicEl, bool DefaultPath)
		{
			FontColor = Direction;
			AnotherValue = AtomicEl;
			FormKey = DefaultPath;
		}

		public double FontColor
		{
			get => SwitchName;
			// Negative values become 0, and this also applies at construction because the
			// constructor uses this setter; -3 is stored as 0.
			set { if (value < 0) SwitchName = 0; else SwitchName = value;}
		}

		public double AnotherValue
		{
			get => NamespacedType;
			set => NamespacedType = value;
		}

		public bool FormKey
		{
			get => Bundles;
			set => Bundles = value;
		}
	}
}
