/*
 * Holds a byte array, two strings and a transform list, which are read-only after construction.
 * The constructor copies the array with Clone and calls Clone on a non-null list, so later changes
 * to the caller's array do not reach this instance; TestJavaScript reuses the constructor to
 * produce a copy.
 */
using FlexCel.Core;
using System;

namespace FlexCel.Core
{
	internal class TypeParser
	{
		internal readonly byte[] CFileName;
		internal readonly String BaseDtos;
		internal readonly String EventTypes;
		internal readonly TBlipTransformList AllTypeMaps;

		public TypeParser(byte[] Value2fff, string InnerFormat, string Conversation, TBlipTransformList CartIdPrompt)
		{
			BaseDtos = InnerFormat;
			EventTypes = Conversation;

			if (Value2fff != null) CFileName = (byte[])Value2fff.Clone();
			else CFileName = null;

			AllTypeMaps = null;
			if (CartIdPrompt != null) AllTypeMaps = CartIdPrompt.Clone();
		}

		internal TypeParser TestJavaScript()
		{
			return new TypeParser(CFileName, BaseDtos, EventTypes, AllTypeMaps);
		}
	}
}
