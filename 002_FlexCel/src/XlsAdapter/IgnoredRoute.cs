/*
 * Record over a byte array that exposes fields read at fixed offsets. Two fields, at 0 and 4, are
 * masked to their low 24 bits. Five more are read with WithAnnotation at offsets 8 through 16, two
 * apart.
 */
using FlexCel.Core;



namespace FlexCel.XlsAdapter

{
	internal class IgnoredRoute : FlexCel.Core.PropertyNode
	{
		internal IgnoredRoute(int Preferred, byte[] AFloat): base(Preferred, AFloat)
		{
		}



		internal int ReceivedEvents
		{
			get
			{
				return (int)(MapWithRemap1(0) & 0x00ffffff); 
			}
		}



		internal int UnsafeToken
		{
			get
			{
				return (int)(MapWithRemap1(4) & 0x00ffffff); 
			}
		}






		internal int TheInt1
		{
			get {return WithAnnotation(8);}
		}

		internal int IsHoisted
		{
			get {return WithAnnotation(10);}
		}

		internal int PrefixString
		{
			get {return WithAnnotation(12);}
		}

		internal int CacheControl
		{
			get {return WithAnnotation(14);}
		}

		internal int CacheDecorator
		{
			get {return WithAnnotation(16);}
		}
	}
}
