/*
 * FooModel gathers the objects shared across one export, creating fresh collections and a link
 * tracker. NamedArgument is a plain record of two ints, two strings, a flag and an image format.
 * The two list classes only name typed lists.
 */
using System;
using System.Collections.Generic;

using FlexCel.Core;

namespace FlexCel.Render
{
	internal sealed class FooModel
	{

		#region Fields
		internal LuisEntities MethodOpened;
		internal ArgbFunction Thoroughfare;
		internal ReadAllEvents GlowEffect;
		internal DataElement Aggregates;
		internal FetchRequest ISeqSym;
		[Borrower]
		internal CFlagSym WindowState;
		internal TCssInformation IfRequired;
		[Borrower]
		internal TSheetSelector ByValStr;
		internal IHtmlFontEvent Progress;
		internal TUIColor EncryptionKey;
		internal UInt16Enum SessionKey;
		internal SetExpr JobFactory;
		internal TabTextElement DefaultWeight;
		#endregion

		#region Constructors

		public FooModel(TCssInformation HoldItemPrompt, TSheetSelector MapReduce, IHtmlFontEvent IsAccepted, TUIColor TextConvert)
		{
			this.ByValStr = MapReduce;
			MethodOpened = new LuisEntities();
			Thoroughfare = new ArgbFunction();
			GlowEffect = new ReadAllEvents();
			Aggregates = new DataElement();
			ISeqSym = new FetchRequest();
			Progress = IsAccepted;
			// Without CSS information, an empty TCssInformation is made, so IfRequired is not null
			// when FirstQpcValue is read below.
			if (HoldItemPrompt == null) IfRequired = new TCssInformation(null, null);
			else IfRequired = HoldItemPrompt;
			// Shares the CSS information's style cache object instead of creating a new one.
			WindowState = IfRequired.FirstQpcValue;
			EncryptionKey = TextConvert;

			SessionKey = new UInt16Enum();
		}
		#endregion

	}

	class NamedArgument
	{
		internal int Destination;
		internal int StandardValues;
		internal string PropertyTest;
		internal string FIsParam;
		internal bool ShowArguments;
		internal THtmlImageFormat CorrId;

		internal NamedArgument(int firstExtent, int replaceBanner, string guidId, bool someField2, THtmlImageFormat sourceContext, string stringA)
		{
			Destination = firstExtent;
			StandardValues = replaceBanner;
			PropertyTest = guidId;
			ShowArguments = someField2;
			CorrId = sourceContext;
			FIsParam = stringA;
		}
	}

	internal sealed class ArgbFunction : List<NamedArgument> { }
	internal sealed class ReadAllEvents : List<GuidSerializer> { }
}
