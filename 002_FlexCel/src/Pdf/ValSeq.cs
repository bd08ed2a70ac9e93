/*
 * Abstract base that forwards an id and block token to ContentFolder.
 */
using FlexCel.Core;

namespace FlexCel.Pdf
	{
	internal abstract class ValSeq : ContentFolder
		{
		protected ValSeq(int aId, TPdfToken aBlockTypeCode): base(aId, aBlockTypeCode)   
			{
			}
		}
	}
