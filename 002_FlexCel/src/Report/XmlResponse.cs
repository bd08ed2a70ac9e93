/*
 * Holds two numbers and a flag, and keeps the first number from going below zero.
 */
namespace FlexCel.Report
{
	internal class XmlResponse
	{
		private double PublicKeyWrite;
		private double Navigator;
		private bool IsLocalTarget;

		/// <summary>
		/// The constructor assigns through the properties so the clamp applies: -2 becomes 0.
		/// </summary>
		internal XmlResponse(double IsInternalValue, double NormalizeValue, bool ParsedOperatorValue)
		{
			IsInternal = IsInternalValue;
			Normalize = NormalizeValue;
			ParsedOperator = ParsedOperatorValue;
		}

		public double IsInternal
		{
			get { return PublicKeyWrite; }
			set 
			{
				if (value < 0) 
					PublicKeyWrite = 0;
				else
					PublicKeyWrite = value; 
			}
		}

		public double Normalize
		{
			get { return Navigator; }
			set { Navigator = value; }
		}

		public bool ParsedOperator { get { return IsLocalTarget; } set { IsLocalTarget = value; } }

	}
} //namespace
