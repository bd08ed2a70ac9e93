/*
 * Calls a user-defined function with evaluated arguments. GetOverlap splits the argument text into
 * a list with SimpleUri and compiles each entry through ReadBinaryData and LowestSetBit, sharing
 * one position counter. MatchStloc evaluates each compiled argument into one reused ErrorDialog,
 * collects the results into an object array and passes it to NLength.Evaluate.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Report
{
	internal class Breakpoint : WhitespaceNode
	{
        #region Tokens
		internal TFlexCelUserFunction NLength;
        internal TOneCellValue[] StreamSettings;
        #endregion

        internal Breakpoint(string NewListName, TOneCellValue HasEquals, TFlexCelUserFunction FindNextText, TOneCellValue[] RelativePath, int EndCharacters)
            : base(NewListName, TValueType.Array, EndCharacters)
        {
            // A null function is rejected when the node is built, so MatchStloc can call NLength
            // without a check.
            if (FindNextText == null) FlxMessages.ThrowException(FlxErr.ErrUndefinedUserFunction);
            this.NLength = FindNextText;
            this.StreamSettings = RelativePath;
        }

        internal static Breakpoint GetOverlap(ExcelFile LowerBound, RESTCommand FontColor, Snippet ConfigManager, FlexCelReport BsonType, TFlexCelUserFunction OnErrorHook, TOneCellValue TypeArguments, TRichString InStandbyMode, TRichString IsInstance, int CssClass)
        {
            List<TRichString> CopyAbsoluteTrimLeft = new List<TRichString>();
            // id is passed by ref to every ReadBinaryData call, so each argument starts from the
            // value the previous one left.
            int id = -1;
			GenericContext.SimpleUri(InStandbyMode, IsInstance, CopyAbsoluteTrimLeft);
            // With no arguments the array is empty and Evaluate later receives an empty object
            // array.
            TOneCellValue[] GetUnsignedInt32 = new TOneCellValue[CopyAbsoluteTrimLeft.Count];
            for (int i = 0; i < GetUnsignedInt32.Length; i++)
            {
                GetUnsignedInt32[i] = GenericContext.LowestSetBit(GenericContext.ReadBinaryData(LowerBound, CopyAbsoluteTrimLeft[i], ref id), LowerBound, FontColor, id, ConfigManager, BsonType);
            }
            return new Breakpoint(InStandbyMode.ToString(), TypeArguments, OnErrorHook, GetUnsignedInt32, CssClass);
        }

        protected override void Dispose(bool AppGuid)
        {
            try
            {
                if (AppGuid)
                {
                    for (int i = 0; i < StreamSettings.Length; i++)
                    {
                        // Null entries are skipped during disposal; only non-null argument nodes
                        // are disposed.
                        if (StreamSettings[i] != null) StreamSettings[i].Dispose(); 
                    }
                }
            }
            finally
            {
                base.Dispose(AppGuid);
            }
        }

        protected override void MatchStloc(int WindowTitle, int SpriteImage, int ColorInLow, int CopyId, ErrorDialog Iteration) //result should not be used.
        {
            object[] args = new object[this.StreamSettings.Length];
            ErrorDialog p = new ErrorDialog();
            for (int i = 0; i < args.Length; i++)
            {
                // ResolveTypeOf runs on the reused dialog at the start of each pass, before the
                // caller's AdditionMask, OutIdx and InstanceName are copied in.
                p.ResolveTypeOf();
                p.AdditionMask = Iteration.AdditionMask;
                p.OutIdx = Iteration.OutIdx;
                p.InstanceName = Iteration.InstanceName;

                this.StreamSettings[i].ApiAsync(WindowTitle, SpriteImage, ColorInLow, CopyId, p);

                args[i] = p.GenericExecute;
                // A positive AdditionMask from an argument is copied back to the caller together
                // with OutIdx. Later arguments start from it: if argument 0 sets 5, argument 1
                // begins with AdditionMask 5.
                if (p.AdditionMask > 0)
                {
                    Iteration.AdditionMask = p.AdditionMask;
                    Iteration.OutIdx = p.OutIdx;
                }
            }
            Iteration.GenericExecute = this.NLength.Evaluate(args);
			Iteration.ExceptionType = CaretBrush;
        }
	}
}
