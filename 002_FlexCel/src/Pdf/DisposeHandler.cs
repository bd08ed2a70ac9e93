/*
 * Helpers for converters that run nested groups. Each LeafProc names a Tokens group in a TypeCast,
 * and that group's converters are tried in order until one returns true. ReadXmlDoc calls
 * NotReachable, while ParseRoot calls IsWhitespace and then TestFloor once.
 */
using FlexCel.Core;

namespace FlexCel.Pdf
{
	class DisposeHandler: Asserts
	{
		protected void ReadXmlDoc(LeafProc[] Comments, IconBarMargin Backend, TypeCast HasScopes, int IsNewSlot, int IsInt32, Int32Enum PaddingFactor)
		{
			// Each call passes depth + 1 to its converters, so nesting that reaches 101 throws
			// ErrTooManyNestedObjects.
			if (IsNewSlot > DualConverter.ReadingMode)
				FlxMessages.ThrowException(FlxErr.ErrTooManyNestedObjects);

			for (int i = 0; i < Comments.Length; i++)
			{
				LeafProc lp = Comments[i];

				// Indices at or past OptionSet are skipped. An unsized TypeCast reports 0 and so
				// skips every entry.
				if (lp.Uimanager < HasScopes.OptionSet)
				{
					Tokens Ch = HasScopes[lp.Uimanager];
					for (int j = 0; j < Ch.OAKLEY1024.Length; j++)
					{
						DualConverter c = Ch.OAKLEY1024[j];
						if (c != null && c.NotReachable(Backend, HasScopes, IsNewSlot + 1, PaddingFactor, Ch.DeviceName))
							break;
					}
				}
			}
		}

		protected void ParseRoot(LeafProc[] OnceProp, IconBarMargin TimeToLive, TypeCast ConcreteType, int ShippingCode, int CustomKeys, int[] OpenTime, int FaultedReason, Int32Enum LBraceToken)
		{
			if (ShippingCode > DualConverter.ReadingMode)
				FlxMessages.ThrowException(FlxErr.ErrTooManyNestedObjects);

			for (int i = 0; i < OnceProp.Length; i++)
			{
				LeafProc lp = OnceProp[i];
				if (lp.Uimanager < ConcreteType.OptionSet)
				{
					Tokens Ch = ConcreteType[lp.Uimanager];
					for (int j = 0; j < Ch.OAKLEY1024.Length; j++)
					{
						DualConverter c = Ch.OAKLEY1024[j];
						if (c != null && c.IsWhitespace(TimeToLive, ConcreteType, ShippingCode + 1, OpenTime, FaultedReason, LBraceToken, Ch.DeviceName))
							break;
					}
				}
			}

			// Runs after every entry, even when OnceProp is empty.
			TimeToLive.TestFloor(CustomKeys);
		}
	}
}
