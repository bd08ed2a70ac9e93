/*
 * Pairs a ushort with a Sprite; the int constructor wraps the value in a Sprite with no extra
 * array, while the other constructor takes a ready-made Sprite.
 */
using System.Diagnostics.CodeAnalysis;
using FlexCel.Core;

#pragma warning disable 1591 

namespace FlexCel.Pdf
{
	#region RearrangeError
	internal struct FakeModule
	{
		public ushort ResolvedEvent;
		public Sprite ErrorCount;

		public FakeModule(ushort PublishedDate, int Lastname)
		{
			ResolvedEvent = PublishedDate;
			ErrorCount = new Sprite(Lastname);
		}

		public FakeModule(ushort TooltipText, Sprite ParseUseMaster)
		{
			ResolvedEvent = TooltipText;
			ErrorCount = ParseUseMaster;
		}
	}
	#endregion
}
#pragma warning restore 1591 
