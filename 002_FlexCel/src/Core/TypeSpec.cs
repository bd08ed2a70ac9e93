/*
 * Keys fonts by a double, a string and a font style. SettingsObject compares and hashes all three
 * by value, and TypeSpecTable maps each key to a CustomProfile1 that owns a TUIFont and disposes
 * it.
 */
using System;
using System.Collections.Generic;

namespace FlexCel.Core
{
	internal struct SettingsObject
    {
		internal string Documents;
		internal double MdPrivateScope;
		internal TUIFontStyle HourOfDay0;

        internal SettingsObject(double Scope, string Id, TUIFontStyle Type)
		{
			MdPrivateScope = Scope;
			Documents = Id;
			HourOfDay0 = Type;
		}

        public override bool Equals(object Obj)
		{
			if (!(Obj is SettingsObject)) return false;
			// Unboxes the object and reuses operator ==, so Equals and == agree when the struct is
			// a dictionary key.
			return (SettingsObject)Obj == this;
		}

		public static bool operator ==(SettingsObject Left, SettingsObject Right)
		{
			return Left.MdPrivateScope == Right.MdPrivateScope && Left.Documents == Right.Documents && Left.HourOfDay0 == Right.HourOfDay0;
		}

		public static bool operator !=(SettingsObject Left, SettingsObject Right)
		{
			return !(Left == Right);
		}


		public override int GetHashCode()
		{
			// A null string hashes as 0, which matches ==, since two null strings compare equal.
			return HashCombiner.ExtractIconEx(MdPrivateScope.GetHashCode(), Documents == null ? 0 : Documents.GetHashCode(), ((int)HourOfDay0).GetHashCode());
		}
	}

	internal sealed class TypeSpecTable: Dictionary<SettingsObject, CustomProfile1>
	{
	}


	internal class CustomProfile1: IDisposable
	{
		internal TUIFont Arguments;
		internal int DefaultSigSize;


		#region Contructors


		internal CustomProfile1(TUIFont Font)
		{
			Arguments = Font;
		}

		#endregion

		#region IDisposable Members

		public void Dispose()
		{
            Dispose(true);
			GC.SuppressFinalize(this);
		}
		#endregion

		/// <summary>
		/// Only Dispose(true) frees the font. The field is then cleared, so a second call does
		/// nothing.
		/// </summary>
		protected virtual void Dispose(bool Disposing)
		{
			if (Disposing)
			{
				if (Arguments != null) Arguments.Dispose();
				Arguments = null;
			}
		}
	}
}
