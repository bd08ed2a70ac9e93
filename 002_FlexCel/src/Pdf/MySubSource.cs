/*
 * Immutable record of one attachment: two strings, a date, its kind and the delegate that supplies
 * its data; the constructor stores Collection in ResolveLinkTos and BlargMinus2 in DivideInteger.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Pdf
{
	internal struct MySubSource 
	{
		public readonly TPdfAttachmentDataProviderDelegate InstanceSeed;
        public readonly string ResolveLinkTos;
        public readonly DateTime TopPadding;
        public readonly string DivideInteger;
        public readonly TPdfAttachmentKind InitException;

        public MySubSource(string Collection, string BlargMinus2, DateTime IsMain, TPdfAttachmentKind HandlerEnd, TPdfAttachmentDataProviderDelegate ExternAlias)
		{
			InstanceSeed = ExternAlias;
            ResolveLinkTos = Collection;
            DivideInteger = BlargMinus2;
            TopPadding = IsMain;
            InitException = HandlerEnd;
		}
	}
}
