/*
 * Holds a set of values plus an InputMessage. TestEnumName produces a copy, and WriteOutput adds a
 * WhereChildA to the message through InputMessage.AddStatement.
 */
using FlexCel.Core;
using System.Diagnostics.CodeAnalysis;
using FlexCel.Render;

#pragma warning disable 1591

namespace FlexCel.XlsAdapter
{
	internal class MergeEntity
	{
		internal long SavedHomePath;
		internal bool CharacterData;
		internal LeafBClass RadiusInt;
		internal bool ImportRole;
		internal long? Idempotent;
		internal FlexCel.Core.TObjectProperties NicknameRow;
		internal XmlBamlReader StateInEquals;
		public InputMessage VoidMethod;

		/// <summary>
		/// Value fields are assigned directly. RadiusInt, NicknameRow and StateInEquals go through
		/// their own copy methods, and each stays null when it is null here.
		/// </summary>
		internal MergeEntity				TestEnumName()
		{
			MergeEntity r = new MergeEntity();
			r.SavedHomePath = this.SavedHomePath;
			r.CharacterData = this.CharacterData;
			if (this.RadiusInt != null) r.RadiusInt = this.RadiusInt.AppendMethod();
			r.ImportRole = this.ImportRole;
			r.Idempotent = this.Idempotent;
			if (this.NicknameRow != null) r.NicknameRow = (FlexCel.Core.TObjectProperties)this.NicknameRow.Clone();
			if (this.StateInEquals != null) r.StateInEquals = this.StateInEquals.GetSchema();
			// This is called even when VoidMethod is null.
			r.VoidMethod = InputMessage.TestDecimal(this.VoidMethod);
			return r;
		}

		internal void WriteOutput(WhereChildA RecentData)
		{
			InputMessage.AddStatement(ref VoidMethod, RecentData );
		}
	}
}
