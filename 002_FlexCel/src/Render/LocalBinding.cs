/*
 * Lets a caller supply, as a delegate, the bytes that SpecialsBag.FromUnixTime writes;
 * AppendTypeName invokes the delegate with the open stream.
 */
using System;
using System.Drawing.Imaging;
using System.IO;
using FlexCel.Core;

namespace FlexCel.Render
{
	#region LocalBinding
	internal class LocalBinding : SpecialsBag
	{
		private readonly Action<Stream> _saveBag;
		
		internal LocalBinding(Action<Stream> saveBag)
		{
			_saveBag = saveBag;
		}

		protected override void AppendTypeName(Stream s)
		{
            _saveBag(s);
		}

	}
	#endregion
}
