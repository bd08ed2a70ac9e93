/*
 * Wraps an IFlxGraphics so that shapes, lines, images and text measurements can be mirrored inside
 * the FixedString rectangle before they are drawn. Each drawing method passes its coordinates
 * through EmitSetResult for the horizontal axis and GetLocals for the vertical axis. Each of these
 * asks two CompilerAssign objects in turn and uses only the first one that applies to that axis.
 * Test2x3 and GetTableInfo forward to RestoreState and SaveState on the wrapped graphics, so calls
 * to them should be paired.
 */
using System.Drawing.Text;
using FlexCel.Core;

namespace FlexCel.Render
{
	sealed class TransformToSsa
	{
		internal readonly IFlxGraphics AdditionRole;
		/// <summary>
		/// Bounds used as the mirror: a flipped position is reflected across the centre of this
		/// rectangle.
		/// </summary>
		internal TUIRectangle FixedString;

		internal TUIRectangle GitExeName;
		internal TUIRectangle DefaultShown;
		double initialState;

		internal TransformToSsa(IFlxGraphics alpha_scaling, TUIRectangle Track, TUIRectangle StartContainerOffset, TUIRectangle L1, double stateBits)
		{
			this.AdditionRole = alpha_scaling;
			this.FixedString = Track;
			this.GitExeName = StartContainerOffset;
			this.DefaultShown = L1;
			this.initialState = stateBits;
		}

        internal TUISize GetStatsValues(TTextAndUnicodeInfo value, TUIFont InvokePath, TUIInfo Infos)
		{
			return AdditionRole.MeasureString(value, InvokePath, Infos);
		}

		/// <summary>
		/// Handles only a CompilerAssign whose Deserialize is true, which marks it as horizontal;
		/// it returns false for null or vertical ones so the caller can try the next one. The flip
		/// keeps the distance from the opposite edge. For example, with Left 10, Right 110, x 20
		/// and width 30, the new x is 10+110-20-30 = 70, so the span [70,100] sits 10 from the
		/// right edge, just as [20,50] sat 10 from the left.
		/// </summary>
		internal bool TestDistinctE(CompilerAssign localHDC, ref double RowSpanA_B, double maxSpanA_B)
		{
			if (localHDC != null && localHDC.Deserialize)
			{
				if (localHDC.NestedTypes && !localHDC.PluginsPath)
				{
					RowSpanA_B = this.FixedString.Left + this.FixedString.Right - RowSpanA_B - maxSpanA_B;
				}
				return true;
			}
			return false;
		}

		internal double EmitSetResult(CompilerAssign tnsp2, CompilerAssign concatenation, double offsetX, double baseOffsetX)
		{
			// The second CompilerAssign is consulted only when the first is null or vertical, so
			// at most one flip is applied.
			if (!TestDistinctE(tnsp2, ref offsetX, baseOffsetX))
				TestDistinctE(concatenation, ref offsetX, baseOffsetX);

			return offsetX;
		}

		internal bool FromNamespace(CompilerAssign modArrayMath, ref double OffsetY_k, double levels)
		{
			// Vertical counterpart of TestDistinctE: it accepts only when Deserialize is false.
			// For example, Top 0, Bottom 200, y 50 and height 20 give 0+200-50-20 = 130.
			if (modArrayMath != null && !modArrayMath.Deserialize)
			{
				if (modArrayMath.NestedTypes && !modArrayMath.PluginsPath)
				{
					OffsetY_k = this.FixedString.Top + this.FixedString.Bottom - OffsetY_k - levels;
				}
				return true;
			}
			return false;
		}

		internal double GetLocals(CompilerAssign enum9Tap3, CompilerAssign vSubButton, double SpanB_1, double spanC_1)
		{
			if (!FromNamespace(enum9Tap3, ref SpanB_1, spanC_1))
				FromNamespace(vSubButton, ref SpanB_1, spanC_1);

			return SpanB_1;
		}

		/// <summary>
		/// Uses a zero extent, so a single point is reflected rather than a span.
		/// </summary>
		internal double ScriptData(CompilerAssign quadProteinFDDs, CompilerAssign vvtAdaptiveTFEI, double offsetX_j, bool horizontal)
		{
			if (horizontal)
				return EmitSetResult(quadProteinFDDs, vvtAdaptiveTFEI, offsetX_j, 0);
			else
			    return GetLocals(quadProteinFDDs, vvtAdaptiveTFEI, offsetX_j, 0);
		}

		internal void TestJoin(CompilerAssign longfellowTRAIL, CompilerAssign ref_a, ref TUIRectangle CLB5PIn)
		{
			CLB5PIn.X = EmitSetResult(longfellowTRAIL, ref_a, CLB5PIn.Left, CLB5PIn.Width);
			CLB5PIn.Y = GetLocals(longfellowTRAIL, ref_a, CLB5PIn.Top, CLB5PIn.Height);
		}

		internal void StopUsingMock(CompilerAssign n, CompilerAssign n2, ref TUIRectangle LoginForm, ref double[] arrayBufferReadPosition, ref double[] positionDropdown, AppBase adaptActual, double min, double _scalingSpan2_p)
		{
			// The old Y is kept so the vertical shift can be applied to the positions in
			// positionDropdown as well.
			double UndrawJobPolygon = LoginForm.Y;
			LoginForm.Y = GetLocals(n, n2, LoginForm.Y, LoginForm.Height);
			if (positionDropdown != null)
			{
			    for (int RootFolder = 0; RootFolder < positionDropdown.Length; RootFolder++)
			    {
				    positionDropdown[RootFolder] += LoginForm.Y - UndrawJobPolygon;
			    }
			}
			
			if (arrayBufferReadPosition != null)
			{
			    for (int NodeState = 0; NodeState < arrayBufferReadPosition.Length; NodeState++)
			    {
				    // Each entry's extent comes from adaptActual at the same index times the two
				    // scale arguments, so adaptActual needs at least as many entries as the array.
				    arrayBufferReadPosition[NodeState] = EmitSetResult(n, n2, arrayBufferReadPosition[NodeState], adaptActual[NodeState].Updates * _scalingSpan2_p - adaptActual[NodeState].SetValue * min);
			    }
			}
			

			LoginForm.X = EmitSetResult(n, n2, LoginForm.X, LoginForm.Width);
		}

		internal void PerformChange(CompilerAssign valueMarshaller, CompilerAssign opts, TUIBrush myTHEED_TRY, TUIRectangle PrintGemFrame)
		{
			AdditionRole.FillRectangle(myTHEED_TRY, EmitSetResult(valueMarshaller, opts, PrintGemFrame.Left, PrintGemFrame.Width), GetLocals(valueMarshaller, opts, PrintGemFrame.Top, PrintGemFrame.Height), PrintGemFrame.Width, PrintGemFrame.Height);
		}

		internal void EqualKey(CompilerAssign strategy, CompilerAssign strategy2, TUIBrush brush, double X_i, double Y_i, double Z_i, double otherwise)
		{
			AdditionRole.FillRectangle(brush, EmitSetResult(strategy, strategy2, X_i, Z_i), GetLocals(strategy, strategy2, Y_i, otherwise), Z_i, otherwise);
		}

		internal void Replace(CompilerAssign XName, CompilerAssign DD, TUIPen ParamAndPenTry, TUIBrush root_Server_law, double X_Value, double Y_Value, double Z_Value, double otherwise)
		{
			AdditionRole.DrawAndFillRectangle(ParamAndPenTry, root_Server_law, EmitSetResult(XName, DD, X_Value, Z_Value), GetLocals(XName, DD, Y_Value, otherwise), Z_Value, otherwise);
		}

		internal void ProcessRequest(CompilerAssign enumDegree, CompilerAssign svgFile1, TUIImage imageAsync, double x_value, double y_value, double Width_m, double Height_m)
		{
			// A null image draws nothing.
			if (imageAsync == null) return;
			// The source rectangle covers the whole image, so all of it is scaled into the
			// mirrored destination.
			AdditionRole.DrawImage(imageAsync, new TUIRectangle(EmitSetResult(enumDegree, svgFile1, x_value, Width_m),  GetLocals(enumDegree, svgFile1, y_value, Height_m), Width_m, Height_m), new TUIRectangle(0, 0, imageAsync.Width, imageAsync.Height), -1, 0, 65536, 0, TUIColor.Empty, null, null);
		}

		internal void OrdinalTest(CompilerAssign d1, CompilerAssign subx, TUIPen fileIO_active, double xValue_f, double yValue_f, double xValue_p, double yValue_p)
		{
			AdditionRole.DrawLine(fileIO_active, EmitSetResult(d1, subx, xValue_f, 0), GetLocals(d1, subx, yValue_f, 0), EmitSetResult(d1, subx, xValue_p, 0), GetLocals(d1, subx, yValue_p, 0));
		}

		internal void AsOctal(CompilerAssign saveChatLogs, CompilerAssign viewChatLog, TUIPen delStatus, TPointF[] samples)
		{
			TPointF[] localSamples = samples;
			// Points are copied only when either CompilerAssign has NestedTypes, so the caller's
			// array is never changed. Otherwise it is passed through as is.
			if (saveChatLogs != null && saveChatLogs.NestedTypes || viewChatLog != null && viewChatLog.NestedTypes)
			{
				localSamples = new TPointF[samples.Length];
				for (int item = 0; item < samples.Length; item++)
				{
					localSamples[item] = new TPointF(EmitSetResult(saveChatLogs, viewChatLog, samples[item].X, 0), GetLocals(saveChatLogs, viewChatLog, samples[item].Y, 0));
				}
			}
			AdditionRole.DrawLines(delStatus, localSamples);
		}

		internal void FindTypeMapFor(CompilerAssign or, CompilerAssign uS, TUIPen dap_add, TUIBrush cEventSource, TPointF[] p, bool ADD_Xml)
		{
			TPointF[] localSamples = p;
			if (or != null && or.NestedTypes || uS != null && uS.NestedTypes)
			{
				localSamples = new TPointF[p.Length];
				for (int i = 0; i < p.Length; i++)
				{
					localSamples[i] = new TPointF(EmitSetResult(or, uS, p[i].X, 0), GetLocals(or, uS, p[i].Y, 0));
				}
			}
			AdditionRole.DrawAndFillBeziers(dap_add, cEventSource, localSamples, ADD_Xml);
		}

		internal void GetUsing(CompilerAssign toEnumerable, CompilerAssign fromEnumerable, TUIPen publishFileStream, TUIBrush d, TPointF[] le)
		{
			TPointF[] localSamples = le;
			if (toEnumerable != null && toEnumerable.NestedTypes || fromEnumerable != null && fromEnumerable.NestedTypes)
			{
				localSamples = new TPointF[le.Length];
				for (int item = 0; item < le.Length; item++)
				{
					localSamples[item] = new TPointF(EmitSetResult(toEnumerable, fromEnumerable, le[item].X, 0), GetLocals(toEnumerable, fromEnumerable, le[item].Y, 0));
				}
			}
			AdditionRole.DrawAndFillPolygon(publishFileStream, d, localSamples);
		}

		public void Test2x3()
		{
			this.AdditionRole.RestoreState();
		}

		public void GetTableInfo()
		{
			this.AdditionRole.SaveState();
		}


	}
}
