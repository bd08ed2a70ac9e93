/*
 * Record type whose IgnoreFile copies OrderPlaced into the target's Fingerprint, plus two static
 * writers that emit code 85 followed by a value clamped to 0..255.
 */
using FlexCel.Core;



namespace FlexCel.XlsAdapter

{
	internal class OpenIdSelector : TypeRankPair
	{
		internal OpenIdSelector(int RealMethodName, byte[] IfToken)
			: base(IfToken)
		{

		}

		internal override void IgnoreFile(DebuggerTarget FullyTrusted, Activity Pipeline, RuntimeOS HandlerStart, ref LeafAlias MarkerBrush)
		{
			FullyTrusted.UsingString.Fingerprint = OrderPlaced; 
		}


		internal static void IsValidLambda(TXFRecordFields DateTimeN, int ResourceFiles)
		{
			if (ResourceFiles > 255) ResourceFiles = 255;
			if (ResourceFiles < 0) ResourceFiles = 0;

			DateTimeN.TestManyPoints(85, 2);
			DateTimeN.GetLong((ushort)ResourceFiles);
		}

		internal static void Decode(UninstallHost WriteLineImpl, int WatermarkColor)
		{
			WriteLineImpl.GetExpectedSet(85);
			WriteLineImpl.OnInsert(0);
			if (WatermarkColor > 255) WatermarkColor = 255;
			if (WatermarkColor < 0) WatermarkColor = 0;
			// The clamped value goes in the high byte: 300 clamps to 255 and is written as 0xFF00,
			// between two zero writes.
			WriteLineImpl.OnInsert((ushort)(WatermarkColor << 8));
			WriteLineImpl.OnInsert(0);
		}

	}
}
