/*
 * Holds three public integer fields and has no behaviour of its own.
 */
using FlexCel.Core;
using FlexCel.XlsAdapter;
using FlexCel.Render;
using System.Diagnostics.CodeAnalysis;

namespace FlexCel.XlsAdapter
{
#pragma warning disable 1591

	internal class PUTAttribute
	{  
		public int Prepare2;
		public int ClusterDnsJson;
        public int Undefined;

	}
#pragma warning restore 1591
}
