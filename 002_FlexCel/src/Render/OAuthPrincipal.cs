/*
 * Projects a 3D point onto a plane. The constructor turns three angles in degrees into sines and
 * cosines, and turns a fourth angle into the cotangent of its half.
 */
using System;

namespace FlexCel.Render;

internal class OAuthPrincipal
{
	private readonly double Captured;
	private readonly double TheSimpleChain;
	private readonly double OpBytes;
	private readonly double LastDateTime;
	private readonly double ReadBuffer;
	private readonly double ActiveApiKeys;
	private readonly double Digits = 1;

	public OAuthPrincipal(double IsConnected, double InToken, double IsEmail, double IsNotId)
	{
		Captured = Math.Sin(IsConnected * Math.PI / 180.0);
		TheSimpleChain = Math.Cos(IsConnected * Math.PI / 180.0);
		ActiveApiKeys = Math.Sin(InToken * Math.PI / 180.0);
		Digits = Math.Cos(InToken * Math.PI / 180.0);
		OpBytes = Math.Sin(IsEmail * Math.PI / 180.0);
		LastDateTime = Math.Cos(IsEmail * Math.PI / 180.0);
		ReadBuffer = 1 / Math.Tan(IsNotId / 2.0 * Math.PI / 180.0);
	}

	/// <summary>
	/// The point is rotated by the IsEmail angle in the plane of the first two inputs, then by
	/// InToken against the third input, then by IsConnected. The last rotated component is the
	/// depth that both outputs are scaled by and divided by, so a depth of zero gives infinite or
	/// NaN outputs.
	/// </summary>
	public void TestIsNumber(double JoinVariable, double LogOnMode, double Unlucky, out double LoggerOrdinal, out double RawImage)
	{
		double ShowMaterialId = OpBytes * LogOnMode + LastDateTime * JoinVariable;
		double WithSting = Digits * ShowMaterialId - ActiveApiKeys * Unlucky;
		double ToDouble = Digits * Unlucky + ActiveApiKeys * ShowMaterialId;
		double ExportAsCsv = LastDateTime * LogOnMode - OpBytes * JoinVariable;
		double DoFileRequest = Captured * ToDouble + TheSimpleChain * ExportAsCsv;
		double SessionDownloadDir = TheSimpleChain * ToDouble - Captured * ExportAsCsv;

		LoggerOrdinal = ReadBuffer * WithSting / SessionDownloadDir;
		RawImage = ReadBuffer * DoFileRequest / SessionDownloadDir;
	}
}
