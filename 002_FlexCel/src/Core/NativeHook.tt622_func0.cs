using System;
using System.Collections.Generic;

#if(CLR35 || DOTNETCORE)
using System.Linq;
using System.Dynamic;
using System.Runtime.CompilerServices;
#endif
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;

#pragma warning disable 0162
#pragma warning disable 0219

namespace FlexCel.Core
{
	[SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "Safe inside FlexCel namespace")]
	internal class SimpleProperty : LeafMFunc
	{
		internal static readonly SimpleProperty Repositories = new SimpleProperty();
	
		private SimpleProperty() {  }


        internal override MouseLLHook OptionIndex
		{
			get
			{
				return MouseLLHook.BorderColour;
			}
		}

        protected override object MsgtryRef(AzureADGraph IsAccepted, AzureADGraph CurrentFrame)
		{
			List<ConversionType[]> Ret = new List<ConversionType[]>();
			for (int i = 0; i <IsAccepted.EndCharacters; i++)
			{
				for (int j = 0; j < CurrentFrame.EndCharacters; j++)
				{
                    ConversionType[] Res = ResolveIndexer(IsAccepted[i],CurrentFrame[j]);
					if (Res != null) Ret.Add(Res);
				}
			}

			if (Ret.Count == 0) return TFlxFormulaErrorValue.ErrNull;
			if (Ret.Count == 1) return Ret[0];
			return new AzureADGraph(Ret);

		}

        protected static ConversionType[] ResolveIndexer(ConversionType[] Range1, ConversionType[] Range2)
		{
			if (Range1[0].Verbatim != Range1[1].Verbatim) return null;
			if (Range2[0].Verbatim != Range1[1].Verbatim) return null;
			if (Range1[0].Verbatim != Range2[0].Verbatim) return null;

			if (Range1[0].WorkProfile != Range1[1].WorkProfile) return null;
			if (Range2[0].WorkProfile != Range1[1].WorkProfile) return null;
			if (Range1[0].WorkProfile != Range2[0].WorkProfile) return null;

            ConversionType[] Crossing = new ConversionType[2]
            {
                new ConversionType(Range1[0].OneNote, Range1[0].WorkProfile, Range1[0].Verbatim, Math.Max(Math.Min(Range1[0].ScrollOffset, Range1[1].ScrollOffset), Math.Min(Range2[0].ScrollOffset, Range2[1].ScrollOffset)), Math.Max(Math.Min(Range1[0].MisfireHandler, Range1[1].MisfireHandler), Math.Min(Range2[0].MisfireHandler, Range2[1].MisfireHandler))),
				new ConversionType(Range1[0].OneNote, Range1[0].WorkProfile, Range1[0].Verbatim, Math.Min(Math.Max(Range1[0].ScrollOffset, Range1[1].ScrollOffset), Math.Max(Range2[0].ScrollOffset, Range2[1].ScrollOffset)), Math.Min(Math.Max(Range1[0].MisfireHandler, Range1[1].MisfireHandler), Math.Max(Range2[0].MisfireHandler, Range2[1].MisfireHandler)))
			};

			if (Crossing[0].MisfireHandler > Crossing[1].MisfireHandler || Crossing[0].ScrollOffset > Crossing[1].ScrollOffset) return null;

			return Crossing;
		}
	}

	[SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "Safe inside FlexCel namespace")]
	internal class ExitProcessor : PosConverter
	{
		internal static readonly ExitProcessor PackageFolder = new ExitProcessor();
	
		private ExitProcessor() : base(2)
		{
		}

		internal override MouseLLHook OptionIndex
		{
			get
			{
				return MouseLLHook.DocumentPane;
			}
		}


        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Safe inside FlexCel namespace")]
        internal override object ConsoleOutTest(BsonTypeMapper InputFile, SimpleList DefaultToken, TypeConverter ReqStream, ModelDto3 Schema, Migration TrimWhiteSpace)
		{
			object a1 = InputFile.ErrorMessage4(DefaultToken, ReqStream, Schema, TrimWhiteSpace);
			if (a1 is TFlxFormulaErrorValue) return a1;

            object a2 = InputFile.ErrorMessage4(DefaultToken, ReqStream, Schema, TrimWhiteSpace);
			if (a2 is TFlxFormulaErrorValue) return a2;

			return ReqStream.AwaitWithStack(a1, a2, DefaultToken.CurrentName);
		}

		internal override object LoadSession(BsonTypeMapper Unsafe, SimpleList BusinessPhones, ModelDto3 SetType, Migration CalculatedSize)
		{
            AzureADGraph Rng = null;
            object[,] Val = null;

            TFlxFormulaErrorValue Err = StatusCode.AsSubstitute(Unsafe, BusinessPhones, SetType, CalculatedSize, out Rng, out Val, false);
            if (Err != (TFlxFormulaErrorValue)255) return Err;

            AzureADGraph Ofs = null;
            Err = StatusCode.AsSubstitute(Unsafe, BusinessPhones, SetType, CalculatedSize, out Ofs, out Val, false);
            if (Err != (TFlxFormulaErrorValue)255) return Err;

            Rng.BuildPool(Ofs);
            return Rng;
        }
	}
}
