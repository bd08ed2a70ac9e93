/*
 * Builds a report value that holds a list of sub-values parsed from a tag's argument text and,
 * when evaluated, yields their results as an object array. LinkedResource splits the arguments,
 * turns each one into a TOneCellValue and stores them in JoinInfo. ConvertTypeAs later evaluates
 * each entry in order into a scratch BsonString and collects what each one leaves in StringCache.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;
using System.Data.Common;


namespace FlexCel.Report
{
	internal class AliasManager : EraserTool
	{
		internal TOneCellValue[] JoinInfo;

		internal AliasManager(string PaintBrushes, TOneCellValue Property3, TOneCellValue[] RegularExit)
			: base(PaintBrushes, TValueType.Array, -1)
		{
			JoinInfo = RegularExit;
		}

		internal static AliasManager LinkedResource(ExcelFile Rollovers, Protocol IsCharSetAuto, SkipAttribute InputProperty, FlexCelReport RetryToolTip, TOneCellValue FloatGlobalId, TRichString OldNode, TRichString InnerSelector)
		{
			List<TRichString> carg = new List<TRichString>();
			int endp = -1;
			CommonTypes.IsPrivate(OldNode, InnerSelector, carg);
			TOneCellValue[] ar = new TOneCellValue[carg.Count];
			for (int i = 0; i < ar.Length; i++)
			{
				// endp is passed by ref to AllWord and then on to TestInt32, and it is not reset
				// between arguments, so each iteration starts with the value the previous one
				// left.
				ar[i] = CommonTypes.TestInt32(CommonTypes.AllWord(Rollovers, (carg[i]), ref endp), Rollovers, IsCharSetAuto, endp, InputProperty, RetryToolTip);
			}

			return new AliasManager(OldNode.ToString(), FloatGlobalId, ar);
		}

		#region Virtuals
		protected override void ConvertTypeAs(int PrepareRecord, int Exponent, int AutoCrop, int AcceptTypes, BsonString NoDefaultValue)
		{
			object[] ar = new object[JoinInfo.Length];
			BsonString dpp1 = new BsonString();

			for (int i = 0; i < ar.Length; i++)
			{
				// One scratch BsonString is reused for every element: AsText is called on it at
				// the start of each pass, and then the caller's CachedFiles is copied in before
				// the element is evaluated.
				dpp1.AsText();
				dpp1.CachedFiles = NoDefaultValue.CachedFiles;
				JoinInfo[i].SetScope(PrepareRecord, Exponent, AutoCrop, AcceptTypes, dpp1);
				ar[i] = dpp1.StringCache;
			}
			NoDefaultValue.StringCache = ar;
			NoDefaultValue.RefOutMask = DelegateTypes;
		}
		#endregion
	}
}
