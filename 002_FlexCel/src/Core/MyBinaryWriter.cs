/*
 * Records character positions of three kinds within a format string, then slices the string into
 * the parts those positions bound and splits a number into a whole part and a numerator.
 * DecryptMessage, GetLocalized and OnToggle store positions, with -1 meaning not seen yet. Their
 * adjacency checks compare against position - 1, so they expect positions in a forward scan. The
 * string properties and CreateModel then read the resulting indices.
 */
using System;
namespace FlexCel.Core
{
	using System.Diagnostics.CodeAnalysis;

	internal class MyBinaryWriter
	{
		public string TheObjectDef;
		public int FoundMethods;

		public bool EpochManager;
		public int EndFinally = -1;
		public int InlineVar = -1;
		public int RBracket = -1;
		public int EventName = -1;
		public int ServiceCtor = -1;
		public double ShowHelpDescr;
		public double Synchronize;
		public double BlendMode;
		public double Personal = -1;

		public MyBinaryWriter(string format, int start)
		{
			TheObjectDef = format;
			FoundMethods = start;
		}

		public bool Closes
		{
			get
			{
				return EventName >= 0;
			}
		}

		public bool ChildrenTokens
		{
			get
			{
				return InlineVar >= 0;
			}
		}

		public bool NextMarker
		{
			get
			{
				return EndFinally >= 0;
			}
		}

		public double Resolved
		{
			get
			{
				// Counts the digits in the run from InlineVar to RBracket; two digits give 10^2 -
				// 1 = 99.
				var digits = checked(RBracket - InlineVar + 1);
				return Math.Pow(10, digits) - 1;
			}
		}

		public bool OnFound
		{
			get
			{
				return NextMarker;
			}
		}

		public string IsPositive
		{
			get
			{
				return TheObjectDef.Substring(FoundMethods, checked(EventName - FoundMethods));
			}
		}

		public string PreviousLine
		{
			get
			{
				if (EpochManager)
				{
					// Once a second group exists, the slice starts at EventName instead of
					// FoundMethods.
					return TheObjectDef.Substring(EventName, checked(EndFinally - EventName));
				}
				else
				{
					return TheObjectDef.Substring(FoundMethods, checked(EndFinally - FoundMethods));
				}
			}
		}

		public string SearchFor
		{
			get
			{
				// With a fixed denominator the text runs from just after EndFinally to just before
				// InlineVar and gets "#" appended; otherwise it runs through RBracket.
				if (InlineVar < EndFinally || InlineVar < 0)
				{
					return "";
				}

				if (PersistIfNull)
				{
					return checked(TheObjectDef.Substring(EndFinally + 1, InlineVar - EndFinally - 1)) + "#";
				}

				return checked(TheObjectDef.Substring(EndFinally + 1, RBracket - EndFinally));
			}
		}


		public string SecurePassword
		{
			get
			{
				// Everything after RBracket, or empty when RBracket is unset or past the end.
				if (RBracket < 0 || RBracket >= TheObjectDef.Length)
				{
					return "";
				}
				return TheObjectDef.Substring(checked(RBracket + 1));
			}
		}

		public string ElseBlock
		{
			get
			{
				return IsPositive.ToUpperInvariant();
			}
		}

		public string CommitId
		{
			get
			{
				return PreviousLine.ToUpperInvariant();
			}
		}

		public string ErrorReason
		{
			get
			{
				return SearchFor.ToUpperInvariant();
			}
		}

		public string ServicePoint
		{
			get
			{
				return SecurePassword.ToUpperInvariant();
			}
		}

		internal void DecryptMessage(int position)
		{
			// A position that does not directly follow the previous one (ServiceCtor) starts a
			// second group: EpochManager is set and EventName moves to it. Positions 2, 3, 5 leave
			// EventName at 5.
			if (ServiceCtor >= 0 && ServiceCtor != checked(position - 1))
			{
				EpochManager = true;
				EventName = position;
			}

			if (EventName < 0)
			{
				EventName = position;
			}
			ServiceCtor = position;
		}


		internal void GetLocalized(int position)
		{
			if (InlineVar < 0)
			{
				InlineVar = position;
			}

			// InlineVar keeps the first position, while RBracket grows only through a consecutive
			// run; positions 5, 6, 8 give InlineVar 5 and RBracket 6.
			if (RBracket < 0 || RBracket == checked(position - 1))
			{
				RBracket = position;
			}
		}

		internal void OnToggle(int position)
		{
			if (EndFinally < 0)
			{
				EndFinally = position;
			}
		}

		internal void CreateModel(double value)
		{
			// A positive Personal acts as a fixed denominator; for 2.75 over 4 with EpochManager
			// set, the whole part is 2 and the numerator is round(0.75 * 4) = 3.
			if (PersistIfNull)
			{
				BlendMode = Personal;
				if (EpochManager)
				{
					ShowHelpDescr = Math.Floor(value);
					Synchronize = Math.Round((value - ShowHelpDescr) * BlendMode);
					// A rounded numerator equal to the denominator carries into the whole part, so
					// 2.99 over 4 gives 3 and 0.
					if (Synchronize >= BlendMode)
					{
						ShowHelpDescr++;
						Synchronize -= BlendMode;
					}
				}
				else
				{
					// Without a second group the whole value goes into the numerator, so 2.75 over
					// 4 gives 11.
					Synchronize = Math.Round(value * BlendMode);
				}
			}
			else
			{
				// Otherwise XmlCodec.SchemaChanged receives Resolved (for example 99) and
				// EpochManager, and fills the numerator, denominator and whole part.
				XmlCodec.SchemaChanged(value, Resolved, EpochManager, out Synchronize, out BlendMode, out ShowHelpDescr);
			}
		}

		public bool PersistIfNull
		{
			get
			{
				return Personal > 0;
			}
		}

		public bool CallConcierge
		{
			get
			{
				return PersistIfNull && !EpochManager;
			}
		}
	}
}
