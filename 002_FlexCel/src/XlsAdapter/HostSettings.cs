/*
 * A plain holder pairing an integer field with a TFlxFont.
 */
using System;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class HostSettings
	{
		internal Int32 NullLogger;
		internal TFlxFont ImportCss;
	}
}
