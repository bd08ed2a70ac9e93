using System;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	#region Tables
	internal class LetFnExpr
	{
		internal LetFnExpr()
		{
			Mappings = new LeafBitfield();
		}

		internal RestClient ReplyAction;
		internal TDefaultRowHeightRecord HashVal;
		internal SomeEndpoint DisposedPool;
		internal LeafBitfield Mappings;
		
		internal long PostProcess()
		{
			long Result = Mappings.AddedItems;
			if (ReplyAction != null) Result += ReplyAction.WhenLoop();			
			if (HashVal != null) Result += HashVal.WhenLoop();
			if (DisposedPool != null) Result += DisposedPool.WhenLoop();
			return Result;			
		}

		internal void FixtureSetUp(PlainStylizer Rulers, ProdTypeB MyMessages)
		{
			if (this.ReplyAction != null) this.ReplyAction.GetIdAsync(Rulers, MyMessages, 0);						
		}

		internal void BuildKey(PlainStylizer ABoolean, ProdTypeB ToAbsolute)
		{
			Mappings.GetBitmap(ABoolean, ToAbsolute, 0);
			if (HashVal != null) HashVal.GetIdAsync(ABoolean, ToAbsolute, 0);
			if (DisposedPool != null) DisposedPool.GetIdAsync(ABoolean, ToAbsolute, 0);
		}
	}

	/// <exclude/>
	#if (!COMPACTXLS)
	[Serializable()]
	#endif
	internal class JsonConverter : ComboBoxWidget
	{
		internal JsonConverter(int CalendarName, byte[] IdCodeKey, OptionValue SignUpCommand) :
            base(CalendarName, IdCodeKey, SignUpCommand) { }

		internal bool Following
		{
			get
			{
				return RenderZoomIn(0) == 1;
			}
			set
			{
				if (value) VerifyFormat(0, 1);
				else VerifyFormat(0, 0);
			}
		}
	}

	/// <exclude/>
	#if (!COMPACTXLS)
	[Serializable()]
	#endif
	internal class ExplicitBlock : JsonConverter
	{
        internal ExplicitBlock(int FeatureArgs, byte[] Trigger, OptionValue FinalValue) :
            base(FeatureArgs, Trigger, FinalValue) { }

		internal ExplicitBlock()
			: base(18, new byte[2], null)
		{ }

		internal ExplicitBlock(bool InvertedList)
			: this()
		{
			Following = InvertedList;
		}
	}

	/// <exclude/>
	#if (!COMPACTXLS)
	[Serializable()]
	#endif
	internal class CommandC : JsonConverter
	{		
        internal CommandC(int NextTableName, byte[] Exporter, OptionValue FormKey) :
            base(NextTableName, Exporter, FormKey) { }

		internal CommandC()
			: base(99, new byte[2], null)
		{ }
	}

	/// <exclude/>
	#if (!COMPACTXLS)
	[Serializable()]
	#endif
	internal class BufferPage : JsonConverter
	{
        internal BufferPage(int TextEditor, byte[] SpriteImage, OptionValue NotBetween) :
            base(TextEditor, SpriteImage, NotBetween) { }

		internal BufferPage()
			: base(221, new byte[2], null)
		{ }
	}

	/// <exclude/>
	#if (!COMPACTXLS)
	[Serializable()]
	#endif
	internal class SettingsEvents : ComboBoxWidget
	{				
        protected SettingsEvents(int SomeProp, byte[] Flags64, OptionValue LoginRequired) :
            base(SomeProp, Flags64, LoginRequired) { }

		internal static Shortie CompareSelect(int NavigatePage, byte[] Optimization, OptionValue SelectedNodes)
		{
			if (Optimization.Length < 14) return new SettingsEvents(NavigatePage, Optimization, SelectedNodes);
			switch ((ConfigA)Optimization[12])
			{
				case ConfigA.GetKw:
					return new PdbException(NavigatePage, Optimization, SelectedNodes);
				case ConfigA.COMMITTED:
					return new SettingsEvents(NavigatePage, Optimization, SelectedNodes);
				case ConfigA.Embedded:
					return new SettingsEvents(NavigatePage, Optimization, SelectedNodes);
				case ConfigA.EventXml:
					return new SettingsEvents(NavigatePage, Optimization, SelectedNodes);
				default:
                    return new SettingsEvents(NavigatePage, Optimization, SelectedNodes);
			}

		}
	}

	/// <exclude/>
	#if (!COMPACTXLS)
	[Serializable()]
	#endif
	internal class PdbException : SettingsEvents
	{
        internal PdbException(int MinimumLength, byte[] WriteTimeout, OptionValue TotalAmount) :
            base(MinimumLength, WriteTimeout, TotalAmount)
		{
			unchecked
			{
				if (ConsumerId.Length < 23)
				{
					ConsumerId = new byte[23];
					ConsumerId[19] = 0x44;
					Array.Copy(WriteTimeout, ConsumerId, WriteTimeout.Length);

					LoadClass();
				}			
			}
		}

		internal void LoadClass()
		{
			unchecked
			{
				VerifyFormat(0, 0x0867);
				ResetDbType(11, 0x01000200);
				ResetDbType(15, 0x0FFFFFFFFu);
			}
		}

		internal PdbException() : base(2151, new byte[23], null)
		{
			LoadClass();
			ConsumerId[19] = 0x44;
		}

		internal bool GetStore(int PingWindow)
		{
			unchecked
			{
				return (RenderZoomIn(19) & (1 << PingWindow)) != 0;
			}
		}

		internal void SetIdMember(int Valuefff, bool TokenGenerator)
		{
			unchecked
			{
				if (TokenGenerator) VerifyFormat(19, RenderZoomIn(19) | (1 << Valuefff));
				else VerifyFormat(19, RenderZoomIn(19) & ~(1 << Valuefff));
			}
		}

	}


	#endregion
}
