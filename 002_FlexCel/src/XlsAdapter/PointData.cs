/*
 * Base for records that pass their override work to a LevelsEffect built in the constructor from
 * aFill and this record; GoToTab, LoadArgs, MakeMacro and CStyleComment each forward to one member
 * of it. Subclasses must supply IsPreserveSig and PrintHashCode and may override the empty
 * DefineParam and TransferTo hooks.
 */
using System;

using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal abstract class PointData : TwoFactorInput
	{
		protected LevelsEffect EntryField;

        internal int MyClass = -1;

		protected PointData(JsonArray Record, FlexCel.Core.IFlexCelFontList FontList, AutoHideBox ExcelObj, FlexCel.Core.TXlsBiffVersion Version, BsonReader iCurrentOption,
            ListingContext aCheckFormat, ToolBarButton aValue, FlexCel.Core.CircularList aWrite, OwinHttpWriter aFill)
            : base(Record, FontList, ExcelObj, Version, iCurrentOption, aCheckFormat, aFill.ConsumerSecret, aValue, aWrite)
		{
			EntryField = new LevelsEffect(null, null, aFill, this, null);
		}
		
        
        internal override void GoToTab(InvertIfAction value)
		{
			EntryField.MainTryCatch = value;
		}

        internal override void LoadArgs(IndexStreams value)
		{
			EntryField.Unnamed(value);
		}

		internal override void MakeMacro()
		{
			EntryField.CreateDirsTest();
		}

        internal override void CStyleComment()
        {
            EntryField.RemoveJob();
        }

        internal void CreateEmpty()
        {
            // TestChunk comes from the base class; when it is null nothing happens.
            if (TestChunk != null) TestChunk.GetLocalIp();
        }

		internal virtual void DefineParam(FactoryHelper Somethings)
		{
		}

		internal virtual void TransferTo()
		{
		}

		internal abstract bool IsPreserveSig{get;}
        internal abstract void PrintHashCode(int EffectiveName, OwinHttpWriter AddForm);
	}
}
