/*
 * Value struct holding two Scanbeam fields; assigning it copies the whole struct.
 */
using FlexCel.Core;
using FlexCel.Render;


namespace FlexCel.Pdf
{
	internal struct AFunctionMeta
	{
		public Scanbeam HttpStatusCode;
		public Scanbeam Screen;
	}


}
