/*
 * Passes its three constructor arguments unchanged to WebApiConfig and adds no members.
 */
using System;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class TraceConfig : WebApiConfig
	{
		internal TraceConfig(Int32 InstructFile, Byte[] WebSiteName, AuthModule FciEnergy) : 
			base(InstructFile, WebSiteName, FciEnergy)
		{
		}
	}
}
