/*
 * Holds four optional adjustment values and a flag set that says which of them apply.
 * RequiresHttps adds the selected values to the item read by RemapFunction and writes it back with
 * GetCurrentUser.
 */
using System;
using AdjustParamDataType = System.UInt32;


namespace FlexCel.Pdf
{
	internal struct DockedPane
	{
        internal ModelSubDto StartY;
        internal short UpdateManager;
        internal short PrivateKey;
        internal short GreenChannel;
        internal short Casesensitive;

		public bool HasError
		{
			get{return  ( StartY & ModelSubDto.Pack1) != 0;}
		}

		public bool NestedStruct
		{
			get {return (StartY & ModelSubDto.NewState) != 0;}
		}

		public bool StartColumn
		{
			get {return (StartY & ModelSubDto.IsEnumerable) != 0;}
		}

		public bool AppVirtualPath
		{
			get { return (StartY & ModelSubDto.InjectNodes) != 0; }
		}

		internal static int SetTagCache(ModelSubDto UtcInstance)
		{
			// Counts the set bits among the low eight flag bits and adds two per bit, so flags
			// 0b101 give 4.
			int Adj = 0;

			uint BitCount = 1;

			for (int i = 0; i < 8; i++)
			{
				if (((uint)UtcInstance & BitCount) != 0)
					Adj += 2;
				BitCount *= 2;
			}
			return Adj;
		}

        internal void RequiresHttps(ModelBind IsConfigurable, int VisitorPlugins)
		{
			HueFunction Value1 = IsConfigurable.RemapFunction(VisitorPlugins);

			// With no flags set nothing is written back, although RemapFunction has already run.
			if (StartY == 0)
				return;

			if (HasError)
				Value1.JoinInner += UpdateManager;

			if (NestedStruct)
				Value1.PointerRole += PrivateKey;

			if (StartColumn)
				Value1.SatFactor += GreenChannel;

			if (AppVirtualPath)
				Value1.LeftShift += Casesensitive;
			IsConfigurable.GetCurrentUser(VisitorPlugins, Value1);
		}


		
	}
}
