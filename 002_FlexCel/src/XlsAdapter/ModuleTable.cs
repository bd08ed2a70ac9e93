/*
 * Holds two AttributeBlock members, TheBehavior and MdNewSlot, plus several plain settings and an
 * InputMessage. Each forwarding method passes its arguments first to TheBehavior and then to
 * MdNewSlot, skipping whichever is null. TransformToCss builds a copy, and IsWordBorder adds a
 * WhereChildA to OverlayStatic through InputMessage.AddStatement.
 */
using FlexCel.Core;
using System.Diagnostics.CodeAnalysis;
using FlexCel.Render;

#pragma warning disable 1591

namespace FlexCel.XlsAdapter
{
	internal class ModuleTable
	{
		internal ArraySpecifier ParseButton;
		internal FakeActions NewIn2;
		internal bool XRepeat;
		internal AttributeBlock TheBehavior;
		internal AttributeBlock MdNewSlot;
		internal double NullLiteral;
		internal FlexCel.Core.TObjectProperties PluginType;
		public InputMessage OverlayStatic;

		/// <summary>
		/// ParseButton, NewIn2 and ReaderService are assigned as they stand. The two AttributeBlock
		/// members are copied through ImportModule and PluginType through Clone, each only when it
		/// is non-null.
		/// </summary>
		internal ModuleTable				TransformToCss()
		{
			ModuleTable r = new ModuleTable();
			r.ParseButton = this.ParseButton;
            r.NewIn2 = this.NewIn2;
			// Overwrites the InsertsEntity.Chaser default that the new instance got from its field
			// initializer.
			r.ReaderService = this.ReaderService;
			r.XRepeat = this.XRepeat;
			if (this.TheBehavior != null) r.TheBehavior = this.TheBehavior.ImportModule();
			if (this.MdNewSlot != null) r.MdNewSlot = this.MdNewSlot.ImportModule();
			r.NullLiteral = this.NullLiteral;
			if (this.PluginType != null) r.PluginType = (FlexCel.Core.TObjectProperties)this.PluginType.Clone();
			r.OverlayStatic = InputMessage.TestDecimal(this.OverlayStatic);
			return r;
		}

		internal void IsWordBorder(WhereChildA Tenant)
		{
			InputMessage.AddStatement(ref OverlayStatic, Tenant );
		}

		internal void SomeAction(TXlsCellRange Int32Value, int BookMeeting, int SkipReason, CoreTick WaitQueueSize)
		{
			if (this.TheBehavior != null) this.TheBehavior.GetNextNode(Int32Value, BookMeeting, SkipReason, WaitQueueSize);
			if (this.MdNewSlot != null) this.MdNewSlot.GetNextNode(Int32Value, BookMeeting, SkipReason, WaitQueueSize);
		}

		internal void HandleKeyPress(TXlsCellRange AutoFlush, int BaseClassValue, int Copyright, CoreTick Cronexpression)
		{
			if (this.TheBehavior != null) this.TheBehavior.GenAccess(AutoFlush, BaseClassValue, Copyright, Cronexpression);
			if (this.MdNewSlot != null) this.MdNewSlot.GenAccess(AutoFlush, BaseClassValue, Copyright, Cronexpression);
		}

		internal void VariadicArgs1(string AppGuid, string AuthorSummary)
		{
			if (this.TheBehavior != null) this.TheBehavior.IsUnsigned(AppGuid, AuthorSummary);
			if (this.MdNewSlot != null) this.MdNewSlot.IsUnsigned(AppGuid, AuthorSummary);
		}

		internal void SetWhereClause(CoreTick OnKeyword)
		{
			if (this.TheBehavior != null) this.TheBehavior.NullSafeTrim(OnKeyword);
			if (this.MdNewSlot != null) this.MdNewSlot.NullSafeTrim(OnKeyword);
		}

		internal void VarWrapsVar()
		{
			if (this.TheBehavior != null) this.TheBehavior.SendIntroCard();
			if (this.MdNewSlot != null) this.MdNewSlot.SendIntroCard();
		}

		internal void SerializeType(int CatchToken, int Boolean2, CoreTick ThreadId)
		{
			if (this.TheBehavior != null) this.TheBehavior.GetLineIndent(CatchToken, Boolean2, ThreadId);
			if (this.MdNewSlot != null) this.MdNewSlot.GetLineIndent(CatchToken, Boolean2, ThreadId);
		}

		/// <summary>
		/// Returns true as soon as one block's DeleteAlice returns true. Because of the early
		/// return, MdNewSlot is not asked when TheBehavior has already answered true, and when both
		/// are null the result is false.
		/// </summary>
		internal bool SetAlias()
		{
			if (this.TheBehavior != null && this.TheBehavior.DeleteAlice()) return true;
			if (this.MdNewSlot != null && this.MdNewSlot.DeleteAlice()) return true;
			return false;
		}

        /// <summary>
        /// Every new ModuleTable starts with InsertsEntity.Chaser here, including the one made in
        /// TransformToCss before that value is overwritten.
        /// </summary>
        internal InsertsEntity ReaderService = InsertsEntity.Chaser;
	}
}
