using FlexCel.Core;
#if (WPF)
using System.Windows;
using System.Windows.Media;
using FlexCel.Render;
using Colors = System.Windows.Media.Colors;
#endif
#if (MONOTOUCH)
using MonoTouch.Foundation;
using MonoTouch.UIKit;
using System.Drawing;
#endif
#if (MACOS)
using AppKit;
using Foundation;
#endif
#if (XAMARINMAC)
using AppKit;
using Foundation;
using CoreGraphics;
#endif
#if (ANDROID)
using Android.Graphics;
#endif
#if (UWP)
using System.Numerics;
#endif
#if (GTK)
#else
using System.Drawing;
#endif

// ReSharper disable once CheckNamespace
namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// Fields and routines to define what to save in an Excel file.
	/// </summary>
	internal partial class TXlsxWriter
	{
	    private void PostCombo(TSharedString tagRef)
        {
            if (tagRef.CondImgList.OperatorsMask.Length < 0 || tagRef.CondImgList.OperatorsMask.Length > 32767) XlsMessages.ThrowException(XlsErr.ErrStringTooLong, tagRef.CondImgList.OperatorsMask, 32767);

            rd472c37ce7e74bc49727960fec02c9a3.FindNextTool("si", false);
            Input1CheckerB.CreateReader(zcb25a91a51b44541bfbc930ce76d8d73, rd472c37ce7e74bc49727960fec02c9a3, zcb25a91a51b44541bfbc930ce76d8d73, tagRef.CondImgList, u924b61bd6bb54a96b8f8781562b9c6c9);
            rd472c37ce7e74bc49727960fec02c9a3.BothWays();
        }

	    private void Put()
	    {
	        rd472c37ce7e74bc49727960fec02c9a3.TestCNoId(f9c43c9ad5bff4e88bc6b33002fc7d0b3.AltTags.InsertLock);
	    }


        private void IsDone()
        {
            //Don't use foreach here to save iterators.
            for (int fs = 0; fs < f9c43c9ad5bff4e88bc6b33002fc7d0b3.CurIndent.RtlMarkup.Length; fs++)
            {
                var subject = f9c43c9ad5bff4e88bc6b33002fc7d0b3.CurIndent.RtlMarkup[fs];
                if (!subject.ContainsItems) //cache pivot cache definitions.
                {
                    TryParse(subject);
                }
            }

            //Don't use foreach here to save iterators.
            if (f9c43c9ad5bff4e88bc6b33002fc7d0b3.Internals != null)
                for (int fs = 0; fs < f9c43c9ad5bff4e88bc6b33002fc7d0b3.Internals.RtlMarkup.Length; fs++)
                {
                    var subject = f9c43c9ad5bff4e88bc6b33002fc7d0b3.Internals.RtlMarkup[fs];
                    TryParse(subject);
                }

            //Don't use foreach here to save iterators.
            if (f9c43c9ad5bff4e88bc6b33002fc7d0b3.Output != null)
                for (int fs = 0; fs < f9c43c9ad5bff4e88bc6b33002fc7d0b3.Output.RtlMarkup.Length; fs++)
                {
                    var subject = f9c43c9ad5bff4e88bc6b33002fc7d0b3.Output.RtlMarkup[fs];
                    TryParse(subject);
                }

            //Don't use foreach here to save iterators.
            for (int fs = 0; fs < f9c43c9ad5bff4e88bc6b33002fc7d0b3.CurIndent.RtlMarkup.Length; fs++)
            {
                var subject = f9c43c9ad5bff4e88bc6b33002fc7d0b3.CurIndent.RtlMarkup[fs];
                if (subject.ContainsItems) //cache pivot cache definitions.
                {
                    TryParse(subject);
                }
            }
        }

        private void TryParse(ReduceProduct ineq)
        {
            rd472c37ce7e74bc49727960fec02c9a3.ExistsAsync(ineq.HdrId, "application/vnd.openxmlformats-officedocument.spreadsheetml.pivotCacheDefinition+xml");
            rd472c37ce7e74bc49727960fec02c9a3.Keypad2(TXlsxNamespaces.Group.ToString(), m57ec1e49827345e68f6c26527b128a82.LoopEntryPoint);
            ineq.GetDriveRoots(rd472c37ce7e74bc49727960fec02c9a3, "pivotCacheDefinition", true);
        }

        private void Decode()
        {
            rd472c37ce7e74bc49727960fec02c9a3.ExistsAsync(TXlsxNamespaces.TypeLevel.ToString(), "application/vnd.openxmlformats-officedocument.spreadsheetml.styles+xml");
            rd472c37ce7e74bc49727960fec02c9a3.Keypad2(TXlsxNamespaces.Group.ToString(), m57ec1e49827345e68f6c26527b128a82.Sequences);
            rd472c37ce7e74bc49727960fec02c9a3.UnboundType("styleSheet", false);
            EmbeddedDataException();
            rd472c37ce7e74bc49727960fec02c9a3.GetLocals();
        }

        private void EmbeddedDataException()
        {

            DataSizes();
            Layout();
            Left();
            Base();
            Right();
            CellStyleXfs();
            CellStyles();
            WriteDxfs();
            WriteTableStyles();
            WriteColors();
            WriteStylesFutureStorage();
        }

        private void DataSizes()
        {
            if (f9c43c9ad5bff4e88bc6b33002fc7d0b3.Floor.KnownFormats) return;
            rd472c37ce7e74bc49727960fec02c9a3.Test1747("numFmts");
            int count = 0;
            for (int i = 0; i < f9c43c9ad5bff4e88bc6b33002fc7d0b3.Floor.Items; i++)
            {
                var numFmt = f9c43c9ad5bff4e88bc6b33002fc7d0b3.Floor[i];
                if (numFmt != null) count++;
            }

            rd472c37ce7e74bc49727960fec02c9a3.WhatIWantToDo("count", count);
            for (int i = 0; i < f9c43c9ad5bff4e88bc6b33002fc7d0b3.Floor.Items; i++)
            {
                TNumberFormatRecord numFmt = f9c43c9ad5bff4e88bc6b33002fc7d0b3.Floor[i];
                if (numFmt == null) continue;
                NumFmt(numFmt);
            }
            rd472c37ce7e74bc49727960fec02c9a3.BothWays();
        }

        private void NumFmt(TNumberFormatRecord numFmt)
        {
            rd472c37ce7e74bc49727960fec02c9a3.FindNextTool("numFmt", false);
            rd472c37ce7e74bc49727960fec02c9a3.WhatIWantToDo("numFmtId", numFmt.PendingPos);
            rd472c37ce7e74bc49727960fec02c9a3.XMLBody("formatCode", numFmt.Program, false);
            rd472c37ce7e74bc49727960fec02c9a3.BothWays();
        }

        private void Layout()
        {
            if (f9c43c9ad5bff4e88bc6b33002fc7d0b3.AbsCols.Members == 0) return;
            rd472c37ce7e74bc49727960fec02c9a3.Test1747("fonts");
            rd472c37ce7e74bc49727960fec02c9a3.WhatIWantToDo("count", f9c43c9ad5bff4e88bc6b33002fc7d0b3.AbsCols.Members);
            for (int i = 0; i < f9c43c9ad5bff4e88bc6b33002fc7d0b3.AbsCols.Members; i++)
            {
                rd472c37ce7e74bc49727960fec02c9a3.FindNextTool("font", false);
                DataBuffer.IncludeModule(zcb25a91a51b44541bfbc930ce76d8d73, rd472c37ce7e74bc49727960fec02c9a3, f9c43c9ad5bff4e88bc6b33002fc7d0b3.AbsCols[i].EnterBusy(), true, null, u924b61bd6bb54a96b8f8781562b9c6c9);
                rd472c37ce7e74bc49727960fec02c9a3.BothWays();
            }
            rd472c37ce7e74bc49727960fec02c9a3.BothWays();
        }

        private void Left()
        {
            if (f9c43c9ad5bff4e88bc6b33002fc7d0b3.Fills.Count == 0) return;
            rd472c37ce7e74bc49727960fec02c9a3.Test1747("fills");
            rd472c37ce7e74bc49727960fec02c9a3.WhatIWantToDo("count", f9c43c9ad5bff4e88bc6b33002fc7d0b3.Fills.Count);
            for (int i = 0; i < f9c43c9ad5bff4e88bc6b33002fc7d0b3.Fills.Count; i++)
            {
                TFlxFillPattern fill = f9c43c9ad5bff4e88bc6b33002fc7d0b3.Fills[i];
                rd472c37ce7e74bc49727960fec02c9a3.FindNextTool("fill", false);
                TXlsxFill.MergeTo2(zcb25a91a51b44541bfbc930ce76d8d73, rd472c37ce7e74bc49727960fec02c9a3, fill, false, new TCondFmtApplyFill(true), u924b61bd6bb54a96b8f8781562b9c6c9);
                rd472c37ce7e74bc49727960fec02c9a3.BothWays();
            }
            rd472c37ce7e74bc49727960fec02c9a3.BothWays();
        }

        private void Base()
        {
            if (f9c43c9ad5bff4e88bc6b33002fc7d0b3.Borders.Count == 0) return;
            rd472c37ce7e74bc49727960fec02c9a3.Test1747("borders");
            rd472c37ce7e74bc49727960fec02c9a3.WhatIWantToDo("count", f9c43c9ad5bff4e88bc6b33002fc7d0b3.Borders.Count);
            for (int i = 0; i < f9c43c9ad5bff4e88bc6b33002fc7d0b3.Borders.Count; i++)
            {
                TFlxBorders border = f9c43c9ad5bff4e88bc6b33002fc7d0b3.Borders[i];
                rd472c37ce7e74bc49727960fec02c9a3.FindNextTool("border", false);

                DisposeHandler.GetTcpStats(zcb25a91a51b44541bfbc930ce76d8d73, rd472c37ce7e74bc49727960fec02c9a3, border, new TFlxApplyBorders(), null, false, u924b61bd6bb54a96b8f8781562b9c6c9, m57ec1e49827345e68f6c26527b128a82.ReferenceRef);
                rd472c37ce7e74bc49727960fec02c9a3.BothWays();
            }
            rd472c37ce7e74bc49727960fec02c9a3.BothWays();
        }

        private void Right()
        {
            if (f9c43c9ad5bff4e88bc6b33002fc7d0b3.Viewports.Items == 0) return;
            rd472c37ce7e74bc49727960fec02c9a3.Test1747("cellStyleXfs");
            Left(f9c43c9ad5bff4e88bc6b33002fc7d0b3.Viewports, true);
            rd472c37ce7e74bc49727960fec02c9a3.BothWays();
        }

        private void CellStyleXfs()
        {
            if (f9c43c9ad5bff4e88bc6b33002fc7d0b3.StyleXfs.Items == 0) return;
            rd472c37ce7e74bc49727960fec02c9a3.Test1747("cellXfs");
            Left(f9c43c9ad5bff4e88bc6b33002fc7d0b3.StyleXfs, false);
            rd472c37ce7e74bc49727960fec02c9a3.BothWays();
        }

        private void Left(TXFRecordList index, bool linked)
        {
            rd472c37ce7e74bc49727960fec02c9a3.WhatIWantToDo("count", index.Items);
            for (int i = 0; i < index.Items; i++)
            {
                Left(index[i], linked);
            }
        }

        private void Left(TXFRecord xf, bool linked)
        {
            rd472c37ce7e74bc49727960fec02c9a3.FindNextTool("xf", false);
            Stage(xf, linked, linked);
            Put(xf.Alignment, default(NewImageDialog));
            Put(xf.Protection, default(TXFProtection));
            rd472c37ce7e74bc49727960fec02c9a3.TestCNoId(xf.IdSourceElement);
            rd472c37ce7e74bc49727960fec02c9a3.BothWays();
        }

        private void Stage(TXFRecord obj, bool checker, bool tops)
        {
            BaseStart("applyNumberFormat", obj.ArgList.LinkedNumericFormat, tops);
            BaseStart("applyFont", obj.ArgList.LinkedFont, tops);
            BaseStart("applyFill", obj.ArgList.LinkedFill, tops);
            BaseStart("applyBorder", obj.ArgList.LinkedBorder, tops);
            BaseStart("applyAlignment", obj.ArgList.LinkedAlignment, tops);
            BaseStart("applyProtection", obj.ArgList.LinkedProtection, tops);
            rd472c37ce7e74bc49727960fec02c9a3.WhatIWantToDo("fontId", GetRelativeVelocity(obj.FontIndex));
            rd472c37ce7e74bc49727960fec02c9a3.WhatIWantToDo("numFmtId", obj.FormatIndex);
            rd472c37ce7e74bc49727960fec02c9a3.WhatIWantToDo("fillId", obj.FillIndex);
            rd472c37ce7e74bc49727960fec02c9a3.WhatIWantToDo("borderId", obj.BorderIndex);
            if (!checker)
                rd472c37ce7e74bc49727960fec02c9a3.WhatIWantToDo("xfId", obj.ParentXf);
            rd472c37ce7e74bc49727960fec02c9a3.RemoveByName("quotePrefix", obj.QuotePrefix, false);
            rd472c37ce7e74bc49727960fec02c9a3.RemoveByName("pivotButton", obj.PivotButton, false);
        }

        private void BaseStart(string attrName, bool linked, bool tops)
        {
            if (!tops) linked = !linked;
            rd472c37ce7e74bc49727960fec02c9a3.RemoveByName(attrName, linked, tops);
        }

        private int GetRelativeVelocity(int fullcast)
        {
            //Font 4 is not used, it is missing on purpose.
            if (fullcast >= 4) fullcast--;
            if (fullcast >= f9c43c9ad5bff4e88bc6b33002fc7d0b3.AbsCols.Members) return 0;

            return fullcast;
        }

        private void Put(ArraySeq_short format, NewImageDialog alignment)
        {
            if ((alignment.ImplFlags || format.InternalSet != 0) ||
                alignment.Volatiles || format.TagCache != TVFlxAlignment.bottom ||
                alignment.StateActive || format.Lambda != 0 ||
                alignment.ReadonlyField || format.DbMutex ||
                alignment.ToTime || format.TheHash != 0 ||
                alignment.WholeLine || format.Sizeof ||
                alignment.ErrorsField || format.Baseline ||
                alignment.XRepeat || format.HaveEmail != 0)
            {
                rd472c37ce7e74bc49727960fec02c9a3.Test1747("alignment");
                if (alignment.ImplFlags || format.InternalSet != THFlxAlignment.general)
                {
                    switch (format.InternalSet)
                    {
                        case THFlxAlignment.left:
                            rd472c37ce7e74bc49727960fec02c9a3.LoadBindings("horizontal", "left");
                            break;
                        case THFlxAlignment.center: rd472c37ce7e74bc49727960fec02c9a3.LoadBindings("horizontal", "center");
                            break;
                        case THFlxAlignment.right: rd472c37ce7e74bc49727960fec02c9a3.LoadBindings("horizontal", "right");
                            break;
                        case THFlxAlignment.fill: rd472c37ce7e74bc49727960fec02c9a3.LoadBindings("horizontal", "fill");
                            break;
                        case THFlxAlignment.justify: rd472c37ce7e74bc49727960fec02c9a3.LoadBindings("horizontal", "justify");
                            break;
                        case THFlxAlignment.center_across_selection: rd472c37ce7e74bc49727960fec02c9a3.LoadBindings("horizontal", "centerContinuous");
                            break;
                        case THFlxAlignment.distributed: rd472c37ce7e74bc49727960fec02c9a3.LoadBindings("horizontal", "distributed");
                            break;
                        default: rd472c37ce7e74bc49727960fec02c9a3.LoadBindings("horizontal", "general");
                            break;
                    }
                }
                if (alignment.Volatiles || format.TagCache != TVFlxAlignment.bottom)
                {
                    switch (format.TagCache)
                    {
                        case TVFlxAlignment.top: rd472c37ce7e74bc49727960fec02c9a3.LoadBindings("vertical", "top");
                            break;
                        case TVFlxAlignment.center: rd472c37ce7e74bc49727960fec02c9a3.LoadBindings("vertical", "center");
                            break;
                        case TVFlxAlignment.justify: rd472c37ce7e74bc49727960fec02c9a3.LoadBindings("vertical", "justify");
                            break;
                        case TVFlxAlignment.distributed: rd472c37ce7e74bc49727960fec02c9a3.LoadBindings("vertical", "distributed");
                            break;
                        default: rd472c37ce7e74bc49727960fec02c9a3.LoadBindings("vertical", "bottom");
                            break;
                    }
                }
                if (alignment.StateActive || format.Lambda != 0)
                    rd472c37ce7e74bc49727960fec02c9a3.WhatIWantToDo("textRotation", format.Lambda);
                rd472c37ce7e74bc49727960fec02c9a3.ReadFromFile("wrapText", format.DbMutex, false, alignment.ReadonlyField);
                if (alignment.ToTime || format.TheHash != 0)
                    rd472c37ce7e74bc49727960fec02c9a3.WhatIWantToDo("indent", format.TheHash);
                if (alignment.RelIndentSet || format.RelativeIndent != 0)
                    rd472c37ce7e74bc49727960fec02c9a3.WhatIWantToDo("relativeIndent", format.RelativeIndent);
                rd472c37ce7e74bc49727960fec02c9a3.ReadFromFile("justifyLastLine", format.Sizeof, false, alignment.WholeLine);
                rd472c37ce7e74bc49727960fec02c9a3.ReadFromFile("shrinkToFit", format.Baseline, false, alignment.ErrorsField);
                if (alignment.XRepeat || format.HaveEmail != 0)
                    rd472c37ce7e74bc49727960fec02c9a3.WhatIWantToDo("readingOrder", format.HaveEmail);

                rd472c37ce7e74bc49727960fec02c9a3.BothWays();
            }
        }

        private void Put(TXFProtection obj, TXFProtection sample)
        {
            if ((!sample.Realizing && !sample.LoopLabelVar && !obj.Realizing && obj.LoopLabelVar)) return;
            rd472c37ce7e74bc49727960fec02c9a3.Test1747("protection");
            if (sample.Realizing || obj.Realizing)
                rd472c37ce7e74bc49727960fec02c9a3.ClassStart("hidden", obj.Realizing);
            if (sample.LoopLabelVar || !obj.LoopLabelVar)
                rd472c37ce7e74bc49727960fec02c9a3.ClassStart("locked", obj.LoopLabelVar);
            rd472c37ce7e74bc49727960fec02c9a3.BothWays();
        }

        private void CellStyles()
        {
            rd472c37ce7e74bc49727960fec02c9a3.Test1747("cellStyles");
            rd472c37ce7e74bc49727960fec02c9a3.WhatIWantToDo("count", f9c43c9ad5bff4e88bc6b33002fc7d0b3.Optional.Count);

            for (int i = 0; i < f9c43c9ad5bff4e88bc6b33002fc7d0b3.Optional.Count; i++)
            {
                var style = f9c43c9ad5bff4e88bc6b33002fc7d0b3.Optional[i];
                rd472c37ce7e74bc49727960fec02c9a3.FindNextTool("cellStyle", false);
                rd472c37ce7e74bc49727960fec02c9a3.LoadBindings("name", style.Name);
                rd472c37ce7e74bc49727960fec02c9a3.WhatIWantToDo("xfId", style.CellXfIndex);
                if (style.VisitAlias()) rd472c37ce7e74bc49727960fec02c9a3.WhatIWantToDo("builtinId", style.CellStyleIndex);
                if (style.OutlineLevel >= 0 && style.OutlineLevel != 255) 
                    rd472c37ce7e74bc49727960fec02c9a3.WhatIWantToDo("iLevel", style.OutlineLevel);
                rd472c37ce7e74bc49727960fec02c9a3.RemoveByName("hidden", style.Hidden, false);
                rd472c37ce7e74bc49727960fec02c9a3.RemoveByName("customBuiltin", style.Builtin, false);
                rd472c37ce7e74bc49727960fec02c9a3.TestCNoId(style.Info);

                rd472c37ce7e74bc49727960fec02c9a3.BothWays();
            }
            rd472c37ce7e74bc49727960fec02c9a3.BothWays();
        }
    }
}
