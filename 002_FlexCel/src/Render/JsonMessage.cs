/*
 * Describes SVG definition elements as value types and gives out numbered clip names. JsonMessage
 * gives each distinct WackyPerson key one name, built from a prefix, "clip" and its 1-based
 * position, and keeps the keys in first-seen order. JConstructor holds one SVG attribute: a kind
 * plus a color, number or string payload, and can render its name, namespace and text.
 * SpriteWriter is an element name with an attribute array. Router1 pairs one SpriteWriter with an
 * array of others. All three structs compare by content, so equal instances hash alike and can act
 * as dictionary keys.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Render
{
	internal class JsonMessage
	{
		/// <summary>
		/// Name prefix; a null prefix passed to the constructor is stored as "", so names never
		/// start with "null".
		/// </summary>
		string Convention;
		/// <summary>
		/// Maps each key to its 1-based number; it stays in step with BlogUrlBox, where that key
		/// sits at index number minus one.
		/// </summary>
		Dictionary<WackyPerson, int> SignalReset = new Dictionary<WackyPerson, int>();
		List<WackyPerson> BlogUrlBox = new List<WackyPerson>();

		internal JsonMessage(string TypeHandle)
		{
			if (TypeHandle == null) Convention = "";
			else Convention = TypeHandle;
		}

		/// <summary>
		/// Returns the existing name for a key seen before; otherwise registers it. With prefix
		/// "p", keys A, B, A give "pclip01", "pclip02", "pclip01".
		/// </summary>
		internal string NotEmptyGuid(WackyPerson IsSorted)
		{
			int i;
			if (SignalReset.TryGetValue(IsSorted, out i))
			{
				return Wildcards(i);
			}

			BlogUrlBox.Add(IsSorted);
			// The key is added to the list before Count is read, so the first key gets 1, not 0.
			SignalReset[IsSorted] = BlogUrlBox.Count;
			return Wildcards(BlogUrlBox.Count);
		}

		public string Wildcards(int StartDate)
		{
			// "00" pads to at least two digits: 7 gives "clip07", while 123 gives "clip123".
			return Convention + "clip" + StartDate.ToString("00");
		}

		public int MTA2STA { get { return BlogUrlBox.Count; } }
		/// <summary>
		/// Indexes from 0, unlike the 1-based numbers inside the names, so this[0] is the key named
		/// "clip01".
		/// </summary>
		public WackyPerson this[int AuthorAge] { get { return BlogUrlBox[AuthorAge]; } }
	}

	internal struct Router1
	{
		internal SpriteWriter InvalidRange;
        internal SpriteWriter[] TokenSecret;

		/// <summary>
		/// Two values are equal when their InvalidRange matches and their arrays match element by
		/// element in order. Both TokenSecret arrays must be non-null.
		/// </summary>
		public static bool operator ==(Router1 VerifiedEmail, Router1 ItemChanging)
		{
            if (VerifiedEmail.InvalidRange != ItemChanging.InvalidRange) return false;
            if (VerifiedEmail.TokenSecret.Length != ItemChanging.TokenSecret.Length) return false;
            for (int j = 0; j < VerifiedEmail.TokenSecret.Length; j++)
            {
                if (VerifiedEmail.TokenSecret[j] != ItemChanging.TokenSecret[j]) return false;
            }

            return true;
		}

		public static bool operator !=(Router1 VerifiedEmail, Router1 ItemChanging)
		{
			return !(VerifiedEmail == ItemChanging);
		}

		public override bool Equals(object Sprites)
		{
			if (!(Sprites is Router1)) return false;

            return (Router1)Sprites == this;
		}

		public override int GetHashCode()
		{
			// The struct array is boxed into an object array so that each element can go to
			// InstanceOption.PopToken, whose result is then combined with InvalidRange's hash.
			object[] hashItems = new object[TokenSecret.Length];
			System.Array.Copy(TokenSecret, hashItems, TokenSecret.Length);
			return InstanceOption.EvaluateTest(InvalidRange.GetHashCode(), InstanceOption.PopToken(hashItems));
		}
	}


	/// <summary>
	/// An attribute kind and its value. Each constructor fills one payload and leaves the others at
	/// their empty defaults, so equality and hashing can compare all four fields safely.
	/// </summary>
	internal struct JConstructor
	{
		internal readonly WriterWorkItem HasUnread;
		internal readonly TUIColor AllowMutiple;
		internal readonly double FakeDnsDefault;
		internal readonly string HasValue;

		internal JConstructor(WriterWorkItem ViewState, TUIColor ReturnType)
		{
			this.HasUnread = ViewState;
			this.AllowMutiple = ReturnType;
			this.FakeDnsDefault = 0f;
			this.HasValue = null;
		}

		internal JConstructor(WriterWorkItem ActiveDocument, double VimData)
		{
			this.HasUnread = ActiveDocument;
			this.AllowMutiple = TUIColor.Empty;
			this.FakeDnsDefault = VimData;
			this.HasValue = null;
		}

		internal JConstructor(WriterWorkItem HandlerEnd, string Producers)
		{
			this.HasUnread = HandlerEnd;
			this.AllowMutiple = TUIColor.Empty;
			this.FakeDnsDefault = 0f;
			this.HasValue = Producers;
		}

		public static bool operator ==(JConstructor AttemptedValue, JConstructor InvalidUri)
		{
			// All four fields take part, including the unused ones, so a number attribute equals
			// another only if both also carry TUIColor.Empty and a null string.
			return AttemptedValue.HasUnread == InvalidUri.HasUnread && AttemptedValue.AllowMutiple == InvalidUri.AllowMutiple && AttemptedValue.FakeDnsDefault == InvalidUri.FakeDnsDefault && AttemptedValue.HasValue == InvalidUri.HasValue;
		}

		public static bool operator !=(JConstructor AttemptedValue, JConstructor InvalidUri)
		{
			return !(AttemptedValue == InvalidUri);
		}

		public override bool Equals(object ShippingCode)
		{
			if (!(ShippingCode is JConstructor)) return false;

			return (JConstructor) ShippingCode == this;
		}

		public override int GetHashCode()
		{
			// A null string hashes as 0, because the third constructor may get null.
			int s4 = HasValue==null ? 0 : HasValue.GetHashCode();
			return InstanceOption.EvaluateTest(HasUnread.GetHashCode(), AllowMutiple.GetHashCode(), FakeDnsDefault.GetHashCode(), s4);
		}

		/// <summary>
		/// Maps the kind to its SVG attribute name. Kinds not listed raise an internal error; the
		/// return null only satisfies the compiler.
		/// </summary>
		internal string ParseFloat()
		{
			switch (HasUnread)
			{
				case WriterWorkItem.Assocs:
					return "offset";
				case WriterWorkItem.EmptyObject:
					return "stop-color";
				case WriterWorkItem.Function:
					return "stop-opacity";
				case WriterWorkItem.RemoveLast:
					return "x";
				case WriterWorkItem.Roles:
					return "y";
				case WriterWorkItem.DeltaBackoff:
					return "x1";
				case WriterWorkItem.Localloc:
					return "y1";
				case WriterWorkItem.Value3:
					return "x2";
				case WriterWorkItem.ByReference:
					return "y2";
				case WriterWorkItem.SupportedFlags:
					return "gradientTransform";
				case WriterWorkItem.Applicables:
					return "gradientUnits";
				case WriterWorkItem.NoResponse:
					return "patternTransform";
				case WriterWorkItem.CallSetter:
					return "width";
				case WriterWorkItem.FooBar:
					return "height";
				case WriterWorkItem.DbPathEnv:
					return "patternUnits";
				case WriterWorkItem.LPTStr:
					return "href";
				case WriterWorkItem.SiteIndex:
					return "fill";
				case WriterWorkItem.WriteEncoding:
					return "fill-opacity";
				case WriterWorkItem.Distance:
					return "stroke-width";
				case WriterWorkItem.HttpStatusCode:
					return "stroke";
				case WriterWorkItem.ListenPrefixes:
					return "stroke-opacity";

				default:
					FlxMessages.ThrowException(FlxErr.ErrInternal);
					return null;
			}
		}

		/// <summary>
		/// Only href needs a namespace, the XLink one. Callers get null for every other kind and
		/// write the attribute without a prefix.
		/// </summary>
		internal string LookupMethod()
		{
			switch (HasUnread)
			{
				case WriterWorkItem.LPTStr:
					return @"http://www.w3.org/1999/xlink";

				default:
					return null;
			}
		}

		/// <summary>
		/// Renders the value from the payload that matches the kind. Numeric kinds format
		/// FakeDnsDefault, color kinds format AllowMutiple, and transform, units and href kinds
		/// return the stored string unchanged.
		/// </summary>
		internal string IsInPartial()
		{
			switch (HasUnread)
			{
				case WriterWorkItem.Assocs:
				case WriterWorkItem.Function:
				case WriterWorkItem.RemoveLast:
				case WriterWorkItem.Roles:
				case WriterWorkItem.DeltaBackoff:
				case WriterWorkItem.Localloc:
				case WriterWorkItem.Value3:
				case WriterWorkItem.ByReference:
				case WriterWorkItem.CallSetter:
				case WriterWorkItem.FooBar:
				case WriterWorkItem.WriteEncoding:
				case WriterWorkItem.Distance:
				case WriterWorkItem.ListenPrefixes:
					return Shortie.WaitForPause(FakeDnsDefault);

				case WriterWorkItem.EmptyObject:
				case WriterWorkItem.SiteIndex:
				case WriterWorkItem.HttpStatusCode:
					return Shortie.EmitEquality(AllowMutiple);

				case WriterWorkItem.SupportedFlags:
				case WriterWorkItem.Applicables:
				case WriterWorkItem.NoResponse:
				case WriterWorkItem.DbPathEnv:
				case WriterWorkItem.LPTStr:
					return HasValue;

				default:
					FlxMessages.ThrowException(FlxErr.ErrInternal);
					return null;
			}
		}
	}

	internal struct SpriteWriter
	{
		/// <summary>
		/// Compared by string content. TypeArgs must be non-null because GetHashCode calls it
		/// directly.
		/// </summary>
		internal string TypeArgs;
		internal JConstructor[] NotHandled;

        public static bool operator ==(SpriteWriter FoldersPath, SpriteWriter Keyslots)
        {
            if (FoldersPath.TypeArgs != Keyslots.TypeArgs) return false; //String comparison applies here.
            if (FoldersPath.NotHandled.Length != Keyslots.NotHandled.Length) return false;
            for (int j = 0; j < FoldersPath.NotHandled.Length; j++)
            {
                if (FoldersPath.NotHandled[j] != Keyslots.NotHandled[j]) return false;
            }

            return true;
        }

        public static bool operator !=(SpriteWriter FoldersPath, SpriteWriter Keyslots)
        {
            return !(FoldersPath == Keyslots);
        }

        public override bool Equals(object Messaging)
        {
            if (!(Messaging is SpriteWriter)) return false;

            return (SpriteWriter)Messaging == this;
        }

        public override int GetHashCode()
        {
            // Same boxing as in Router1, so attribute arrays with the same content hash alike.
            object[] hashItems = new object[NotHandled.Length];
            System.Array.Copy(NotHandled, hashItems, NotHandled.Length);
            return InstanceOption.EvaluateTest(TypeArgs.GetHashCode(), InstanceOption.PopToken(hashItems));
        }

	}
}
