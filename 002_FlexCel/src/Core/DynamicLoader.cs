/*
 * Value type with three optional parts, offering an emptiness check, a copy, and value equality
 * and hashing over all three fields.
 */
using System;
using FlexCel.XlsAdapter;

#pragma warning disable 1591

namespace FlexCel.Core
{
	internal struct DynamicLoader
	{
		internal BundlePipeline WrappedCommand;
		internal string InternalField;
		internal TDrawingRichString YDisplayOffset;

		internal bool InitConnect()
		{
			// Empty only when both references are null and the string is null or empty; here an
			// empty string counts the same as null.
			return WrappedCommand == null && string.IsNullOrEmpty(InternalField) && YDisplayOffset == null;
		}

		/// <summary>
		/// WrappedCommand is duplicated through its TestIPv6 method, while YDisplayOffset and
		/// InternalField are assigned as they are.
		/// </summary>
		internal DynamicLoader WriteNull()
		{
			DynamicLoader Result;

			Result.YDisplayOffset = YDisplayOffset;

			if (WrappedCommand != null) Result.WrappedCommand = WrappedCommand.TestIPv6();
			else Result.WrappedCommand = null;

			Result.InternalField = InternalField;
			return Result;
		}


		public static bool operator == (DynamicLoader UnsavedValue, DynamicLoader PoolCount)
		{
			// object.Equals makes two null fields match and uses each type's own Equals otherwise;
			// string == treats null and "" as different, unlike InitConnect.
			return object.Equals(UnsavedValue.WrappedCommand, PoolCount.WrappedCommand) && UnsavedValue.InternalField == PoolCount.InternalField  && object.Equals(UnsavedValue.YDisplayOffset, PoolCount.YDisplayOffset);
		}

		public static bool operator != (DynamicLoader UnsavedValue, DynamicLoader PoolCount)
		{
			return !(UnsavedValue == PoolCount);
		}

		public override bool Equals(object BindableWidth)
		{
			if (!(BindableWidth is DynamicLoader)) return false;
			return (DynamicLoader)BindableWidth == this;
		}

		public override int GetHashCode()
		{
			// Hashes the same three fields that == compares, so equal values hash alike.
			return AudienceScope.NDCTest1(new object[] { WrappedCommand, InternalField, YDisplayOffset });
		}

	}
}
