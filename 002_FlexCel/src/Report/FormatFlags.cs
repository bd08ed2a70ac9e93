/*
 * Abstract base holding the state shared by report values that read a column or an expression: a
 * column index, a data source, an optional value expression, an optional filter expression and the
 * filter's text. ValidateFloat yields the current value, taken from the expression when one is set
 * and otherwise from the column at PrimInterface's index. ItemStar1 evaluates the filter and tells
 * the caller whether to skip the current item.
 */
using FlexCel.Core;
using System.Data.Common;
using CultureInfo = System.Globalization.CultureInfo;
using System.Diagnostics.CodeAnalysis;

namespace FlexCel.Report
{
	internal abstract class FormatFlags: EraserTool
	{
		protected int MetaWriteRoles;
		protected SkipAttribute InternalCorrId;
		protected CommentBug LocalSettings;
		protected CommentBug SWithMeta;
		protected string Codec;

		#region Constructors

		protected FormatFlags(string Reviews, TOneCellValue FSyncTrue, SkipAttribute FubuRequest, int ColumnType, CommentBug NoOptimization, CommentBug CurrentRuleSet, string JsonConvert, TValueType Layout)
			: base(Reviews, Layout, -1)
		{
			MetaWriteRoles = ColumnType;
			InternalCorrId = FubuRequest;
			LocalSettings = NoOptimization;
			SWithMeta = CurrentRuleSet;
			Codec = JsonConvert;
		}
		#endregion

		#region Public Methods
		protected object ValidateFloat(Service2 Plugins, int ToolItem, int TriggerKey, int ConferenceName, int BaseCodec, BsonString RuntimeValue)
		{
			if (LocalSettings != null)
			{
				return LocalSettings.MouseUp(ToolItem, TriggerKey, ConferenceName, BaseCodec, RuntimeValue.CachedFiles, RuntimeValue.OPTIONS);
			}
			int ks = PrimInterface(RuntimeValue);
			return Plugins.ReadBackward(ks);
		}

		protected int PrimInterface(BsonString MD5Checksum)
		{
			// A negative column index is returned unchanged. Otherwise the OPTIONS offset of the
			// evaluation state is added, so column 2 with OPTIONS 3 reads index 5.
			int index = MetaWriteRoles < 0 ? MetaWriteRoles : MetaWriteRoles + MD5Checksum.OPTIONS;
			return index;
		}

		protected bool ItemStar1(Service2 Sessions, int UsingScope, int EncodedName, int IndexFilePath, int AccessTokenUrl, BsonString UserErrorIcon)
		{
			// With no filter, nothing is skipped. The filter result must convert to a boolean, and
			// the method returns its negation, so true means skip. A non-boolean result raises
			// ErrAggFilterMustReturnABooleanValue, naming the text in Codec.
			if (SWithMeta == null) return false;
			object o = SWithMeta.MouseUp(UsingScope, EncodedName, IndexFilePath, AccessTokenUrl, UserErrorIcon.CachedFiles, UserErrorIcon.OPTIONS);
			bool b;
			if (NoCodec.ToGuid(o, out b))
			{
				return !b;
			}
			FlxMessages.ThrowException(FlxErr.ErrAggFilterMustReturnABooleanValue, Codec);
			return false;
		}
		#endregion
	}
}
