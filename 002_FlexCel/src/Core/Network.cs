/*
 * Singleton GridFileInfo, built with 2, whose GetForm raises its second argument to the power of
 * its first, so GetForm(3, 2) returns Math.Pow(2, 3) = 8.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Core;

internal sealed class Network : GridFileInfo
{
	internal static readonly Network Pdbver = new Network();

	internal override CompileContext TextMarkers => CompileContext.ActiveLocation;

	private Network()
		: base(2)
	{
	}

	protected override object GetForm(double DoubleValue, double CanonicalUrl)
	{
		return Math.Pow(CanonicalUrl, DoubleValue);
	}
}
