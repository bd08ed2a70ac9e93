/*
 * An InMemoryCache whose ToAbsoluteUrl override passes the stream to the delegate given at
 * construction, so the caller supplies what gets written.
 */
using System;
using FlexCel.Core;
using System.IO;

#pragma warning disable 1591

namespace FlexCel.Render
{
	internal class CheckpointTag : InMemoryCache
	{
		private Action<Stream> BsonReader;

		internal CheckpointTag(Action<Stream> IsProbingOnly)
		{
			BsonReader = IsProbingOnly;
		}

		protected override void ToAbsoluteUrl(Stream AssemblyNames)
		{
			BsonReader(AssemblyNames);
		
		}
	}
}
