/*
 * Holds an image that Dispose releases only when the constructor flag was true; the reference is
 * cleared either way, so repeated Dispose calls do nothing more.
 */
using System;

#pragma warning disable 1591
// ReSharper disable UnusedMember.Global

namespace FlexCel.Render
{
	internal class RuntimeDispose : IDisposable
	{
		private readonly bool EqualsArray;
		internal FlexCel.Core.TUIImage PermuteLookup;

		internal RuntimeDispose(FlexCel.Core.TUIImage Artist, bool FooDependency)
		{
            PermuteLookup = Artist;
            EqualsArray = FooDependency;
        }

		#region IDisposable Members

		public void Dispose()
		{
			if (EqualsArray && PermuteLookup != null) PermuteLookup.Dispose(); 
			PermuteLookup = null;
			GC.SuppressFinalize(this);
		}

		#endregion
	}
}
