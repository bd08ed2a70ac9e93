/*
 * Mutable holder of a TFlxAnchorType and four longs, each exposed as a get/set property.
 * GetHttpHandler returns a shallow copy made with MemberwiseClone.
 */
using System;

namespace FlexCel.Core
{
	internal class WriteCommit
	{
        TFlxAnchorType EolMarker;
		long Locals;
		long ClientSecret;
		long AuthFailed;
		long ConditionalOr;

		/// <summary>
		/// The third parameter sets BindableWidth and the fourth sets RemoveDevices.
		/// </summary>
		public WriteCommit(TFlxAnchorType HandlerDef, long Descriptor, long SecretLength, long PropertyA, long ClassSize)
		{
            EolMarker = HandlerDef;
			Locals = Descriptor;
			AuthFailed = SecretLength;
			ClientSecret = PropertyA;
			ConditionalOr = ClassSize;
		}

        public TFlxAnchorType CommitStampEnd
		{
            get { return EolMarker; }
            set { EolMarker = value; }
		}

        public long LBraceToken
        {
            get { return Locals; }
            set { Locals = value; }
        }

		public long BindableWidth  
		{
			get {return AuthFailed;}
			set {AuthFailed = value;}
		}

        public long RemoveDevices
		{
			get { return ClientSecret; }
			set { ClientSecret = value; }
		}

        public long AllLanguages  
		{
			get {return ConditionalOr;}
			set {ConditionalOr = value;}
		}

        public Object GetHttpHandler()
        {
            return base.MemberwiseClone();
        }
	}
}
