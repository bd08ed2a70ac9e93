/*
 * Builds SVG-style definition elements for brush fills and hands back an id for each one. Each
 * builder fills a LeafSTMember with an outer element (linearGradient, radialGradient or pattern)
 * and its children, then passes it to Inclusive. Inclusive either finds an equal entry that is
 * already registered or appends a new one. Ids count from 1 in registration order, so position n
 * of the indexer holds the entry whose id ends in n + 1. Gradient stops come from ForAllSettings,
 * and hatch patterns become a background rect plus the rects and lines made by Abandon.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Drawing.Drawing2D;

namespace FlexCel.Render
{
	internal class LeafCmplx64
	{
		private readonly Dictionary<LeafSTMember, int> StateActive = new Dictionary<LeafSTMember, int>();
		private readonly List<LeafSTMember> AcceptPoolSize = new List<LeafSTMember>();
		/// <summary>
		/// This prefix goes in front of every id, and a null prefix becomes empty so that ids start
		/// with "fill".
		/// </summary>
		private readonly string ContextMock1;

		internal LeafCmplx64(string IsInMemory)
		{
			if (IsInMemory == null)
			{
				ContextMock1 = "";
			}
			else
			{
				ContextMock1 = IsInMemory;
			}
		}

		/// <summary>
		/// LeafSTMember's own equality decides what counts as a duplicate. A repeat gets back the
		/// number stored at its first registration and adds no new entry.
		/// </summary>
		private string Inclusive(LeafSTMember EmployerIds)
		{
			if (StateActive.TryGetValue(EmployerIds, out int i)) return FromRgbColor(i);

			AcceptPoolSize.Add(EmployerIds);
			// Count is read after Add, so the first entry gets 1, the second gets 2, and so on.
			StateActive[EmployerIds] = AcceptPoolSize.Count;

			return FromRgbColor(AcceptPoolSize.Count);
		}

		/// <summary>
		/// The number is padded to at least two digits: prefix "ab" with 7 gives "abfill07", and
		/// 120 gives "abfill120" because the format pads but never cuts.
		/// </summary>
		internal string FromRgbColor(int DataSubtype)
		{
			return ContextMock1 + "fill" + DataSubtype.ToString("00");
		}

		public int IsManaged => AcceptPoolSize.Count;
		public LeafSTMember this[int StepRanges] => AcceptPoolSize[StepRanges];

		/// <summary>
		/// Makes one stop per blend entry, with its position as the offset, its colour, and
		/// alpha/255 as the opacity (alpha 51 gives 0.2). When ProxyFormat is set, offsets become 1
		/// - position and the array fills back to front, so positions 0, 0.3, 1 come out as offsets
		/// 0, 0.7, 1 in that order.
		/// </summary>
		private Candidate[] ForAllSettings(FlexCel.Core.TUIColorBlend MaxRedirects, bool ProxyFormat)
		{
			Candidate[] HandlerMock = new Candidate[MaxRedirects.Count];

			for (int Index13 = 0; Index13 < HandlerMock.Length; Index13++)
			{
				int Remainder = ProxyFormat ? HandlerMock.Length - Index13 - 1 : Index13;

				HandlerMock[Remainder] = new Candidate();
				HandlerMock[Remainder].EntryGoto = "stop";
				HandlerMock[Remainder].UsernameLabel = new SomeSettings[] {

					new SomeSettings(OneEndpoint.NoNamespace,ProxyFormat ? (1.0 - MaxRedirects[Index13].Position) : MaxRedirects[Index13].Position),
					new SomeSettings(OneEndpoint.Sessions,MaxRedirects[Index13].Color),
					new SomeSettings(OneEndpoint.AllFlags,MaxRedirects[Index13].Color.A / 255.0)

				};
			}

			return HandlerMock;
		}




		/// <summary>
		/// Returns true unless the six values equal the identity 1 0 0 1 0 0, and the array must
		/// hold at least six values.
		/// </summary>
		private bool ReturnWorkItem(double[] SecondItem) =>
			SecondItem[0] != 1 || SecondItem[1] != 0 || SecondItem[2] != 0 || SecondItem[3] != 1 || SecondItem[4] != 0 || SecondItem[5] != 0;
		/// <summary>
		/// Writes the values inside matrix(...), separated by single spaces, with each one
		/// formatted by RefundStatus.ExceptWith.
		/// </summary>
		private string ParseEmptyText(double[] ApiVersion)
		{
			StringBuilder sb = new StringBuilder("matrix(");

			for (int Index15 = 0; Index15 < ApiVersion.Length; Index15++)
			{
				if (Index15 > 0) sb.Append(" ");
				sb.Append(RefundStatus.ExceptWith(ApiVersion[Index15]));
			}

			sb.Append(")");

			return sb.ToString();
		}


		internal string FatalFormat(FlexCel.Core.TUILinearGradientBrush StartCalled)
		{
			LeafSTMember Cmd = new LeafSTMember();
			Cmd.OverrunData = new Candidate();
			Cmd.OverrunData.EntryGoto = "linearGradient";

			// The line runs horizontally through the vertical middle of the rectangle; the
			// transform is only set when there is one.
			if (ReturnWorkItem(StartCalled.TransformElements))
			{
				double Center = (StartCalled.Rectangle.Top + StartCalled.Rectangle.Bottom) / 2.0;
				Cmd.OverrunData.UsernameLabel = new SomeSettings[] {

					new SomeSettings(OneEndpoint.IdName,StartCalled.Rectangle.Left),
					new SomeSettings(OneEndpoint.OctalInteger,Center),
					new SomeSettings(OneEndpoint.Last32Mask,StartCalled.Rectangle.Right),
					new SomeSettings(OneEndpoint.Frequency,Center),
					new SomeSettings(OneEndpoint.SigLock,  ParseEmptyText(StartCalled.TransformElements)),
					new SomeSettings(OneEndpoint.AttemptResolve,"userSpaceOnUse")
		};
			}
			else
			{
				double Center = (StartCalled.Rectangle.Top + StartCalled.Rectangle.Bottom) / 2.0;
				Cmd.OverrunData.UsernameLabel = new SomeSettings[] {
					new SomeSettings(OneEndpoint.IdName,StartCalled.Rectangle.Left),
					new SomeSettings(OneEndpoint.OctalInteger,Center),
					new SomeSettings(OneEndpoint.Last32Mask,StartCalled.Rectangle.Right),
					new SomeSettings(OneEndpoint.Frequency,Center),
					new SomeSettings(OneEndpoint.AttemptResolve,"userSpaceOnUse")
		};
			}

			// Stops keep the blend order here, while the radial builder passes true and reverses
			// them.
			Cmd.HandlerMock = this.ForAllSettings(StartCalled.InterpolationColors, false);

			return this.Inclusive(Cmd);
		}

		internal string WriteDateTimes(FlexCel.Core.TUIPathGradientBrush CommandScript)
		{
			LeafSTMember Job = new LeafSTMember();
			Job.OverrunData = new Candidate();
			Job.OverrunData.EntryGoto = "radialGradient";

			if (ReturnWorkItem(CommandScript.TransformElements))
			{
				//In theory we should transform the brush, but we would be replicating code in GDI+,
				//We can't serialize this correctly as our API doesn't support an arbitrary matrix off center.
				//We will not worry about this for now, since it should also be pretty uncommon to use this off center.
				Job.OverrunData.UsernameLabel = new SomeSettings[] {

					new SomeSettings(OneEndpoint.AttemptResolve,"userSpaceOnUse"),
					new SomeSettings(OneEndpoint.DefaultGen, CommandScript.CenterPoint.X),
					new SomeSettings(OneEndpoint.ReturnType,CommandScript.CenterPoint.Y),
					new SomeSettings(OneEndpoint.HiddenFrame,EventsOfType(CommandScript))
		};
			}
			else
			{
				Job.OverrunData.UsernameLabel = new SomeSettings[] {

					new SomeSettings(OneEndpoint.AttemptResolve,"userSpaceOnUse"),
					new SomeSettings(OneEndpoint.DefaultGen, CommandScript.CenterPoint.X),
					new SomeSettings(OneEndpoint.ReturnType,CommandScript.CenterPoint.Y),
					new SomeSettings(OneEndpoint.HiddenFrame,EventsOfType(CommandScript))
		};
			}

			// Stops are reversed here: a blend position p becomes offset 1 - p, and the order is
			// flipped with it.
			Job.HandlerMock = this.ForAllSettings(CommandScript.InterpolationColors, true);

			return this.Inclusive(Job);
		}

		internal string LogHandler(FlexCel.Core.TUITextureBrush IsRetryable)
		{
			LeafSTMember Queue = new LeafSTMember();
			Queue.OverrunData = new Candidate();
			Queue.OverrunData.EntryGoto = "pattern";

			// The matrix attribute is added only when the transform differs from identity. In both
			// branches the pattern starts at 0,0 and spans the image size.
			if (ReturnWorkItem(IsRetryable.TransformElements))
			{
				Queue.OverrunData.UsernameLabel = new SomeSettings[] {

					new SomeSettings(OneEndpoint.DetermineMode,0),
					new SomeSettings(OneEndpoint.LowerCase,0),
					new SomeSettings(OneEndpoint.ActiveObjects,IsRetryable.Image.Width),
					new SomeSettings(OneEndpoint.ArgumentNames, IsRetryable.Image.Height),
					new SomeSettings(OneEndpoint.InitObj,"userSpaceOnUse"),

					new SomeSettings(OneEndpoint.StateStack,ParseEmptyText(IsRetryable.TransformElements))
		};

			}
			else
			{
				Queue.OverrunData.UsernameLabel = new SomeSettings[] {

					new SomeSettings(OneEndpoint.DetermineMode,0),
					new SomeSettings(OneEndpoint.LowerCase,0),
					new SomeSettings(OneEndpoint.ActiveObjects,IsRetryable.Image.Width),
					new SomeSettings(OneEndpoint.ArgumentNames, IsRetryable.Image.Height),
					new SomeSettings(OneEndpoint.InitObj,"userSpaceOnUse")
		};

			}

			Queue.HandlerMock = new Candidate[] { new Candidate() };

			// When no reference string comes back, the single child stays an empty Candidate with
			// no element name or attributes.
			string Href = RefundStatus.TryCacheChunk(false, IsRetryable.Image, null, -1, false);

			if (Href != null)
			{
				Queue.HandlerMock[0].EntryGoto = "image";
				Queue.HandlerMock[0].UsernameLabel = new SomeSettings[]
				{
					new SomeSettings(OneEndpoint.DetermineMode,0),
					new SomeSettings(OneEndpoint.LowerCase,0),
					new SomeSettings(OneEndpoint.ActiveObjects,IsRetryable.Image.Width),
					new SomeSettings(OneEndpoint.ArgumentNames,IsRetryable.Image.Height),
					new SomeSettings(OneEndpoint.RecordsCount,Href)
				};
			}

			return this.Inclusive(Queue);
		}

		/// <summary>
		/// Returns the radius from the centre point to the farthest corner of the bounds. On each
		/// axis it takes half the size plus how far the centre point sits from the middle: bounds
		/// 0,0,100,50 with centre (60,25) give 60 and 25, so the radius is 65.
		/// </summary>
		private static double EventsOfType(FlexCel.Core.TUIPathGradientBrush RedirectUrl)
		{
			var Bounds = RedirectUrl.Rectangle;
			var Middle = new FlexCel.Core.TPointF(Bounds.X + Bounds.Width / 2.0, Bounds.Y + Bounds.Height / 2.0);
			double Width = Bounds.Width / 2.0 + Math.Abs(Middle.X - RedirectUrl.CenterPoint.X);
			double Height = Bounds.Height / 2.0 + Math.Abs(Middle.Y - RedirectUrl.CenterPoint.Y);

			return Math.Sqrt(Math.Pow(Width, 2) + Math.Pow(Height, 2));
		}


		/// <summary>
		/// The pattern's own box is copied from the first four attributes of Abandon's first child.
		/// That child is the background rect at 0,0, sized to the scaled hatch, so Abandon must
		/// keep both that order and that attribute order.
		/// </summary>
		internal string TestInt32(FlexCel.Core.TUIHatchBrush HttpServer)
		{
			LeafSTMember CallerApp = new LeafSTMember();
			CallerApp.OverrunData = new Candidate();
			CallerApp.OverrunData.EntryGoto = "pattern";
			CallerApp.HandlerMock = Abandon(HttpServer.HatchStyle,
				HttpServer.ForegroundColor, HttpServer.BackgroundColor);

			CallerApp.OverrunData.UsernameLabel = new SomeSettings[] {

				new SomeSettings(OneEndpoint.InitObj,"userSpaceOnUse"),
				CallerApp.HandlerMock[0].UsernameLabel[0],CallerApp.HandlerMock[0].UsernameLabel[1],CallerApp.HandlerMock[0].UsernameLabel[2],CallerApp.HandlerMock[0].UsernameLabel[3]

		};

			return this.Inclusive(CallerApp);
		}

		private void CreateField(List<Candidate> Jobgroup, FlexCel.Core.TUIColor FileExtension, FlexCel.Core.TUIRectangle NegativeOne)
		{
			var Data = GetRefreshUri(FileExtension, NegativeOne);
			Jobgroup.Add(Data);
		}

		/// <summary>
		/// Builds a rect element from the rectangle's position and size, the fill colour, and
		/// alpha/255 as the opacity.
		/// </summary>
		private static Candidate GetRefreshUri(FlexCel.Core.TUIColor KeyVals, FlexCel.Core.TUIRectangle ParentSpaceId)
		{
			Candidate rect = new Candidate();
			rect.EntryGoto = "rect";
			rect.UsernameLabel = new SomeSettings[] {

				new SomeSettings(OneEndpoint.DetermineMode,ParentSpaceId.X),
				new SomeSettings(OneEndpoint.LowerCase,ParentSpaceId.Y),
				new SomeSettings(OneEndpoint.ActiveObjects,ParentSpaceId.Width),
				new SomeSettings(OneEndpoint.ArgumentNames,ParentSpaceId.Height),
				new SomeSettings(OneEndpoint.PtClip,KeyVals),
				new SomeSettings(OneEndpoint.StateNormal,KeyVals.A / 255.0)

			};
			return rect;
		}

		private void HasClaim(
			List<Candidate> PostalCode, FlexCel.Core.TUIColor MessagesSent, double EmitEnabled, double ExitToken, double Participant, double InnerStream, double GuidValue)
		{
			var Data = WithModel(MessagesSent, EmitEnabled, ExitToken, Participant, InnerStream, GuidValue);
			PostalCode.Add(Data);
		}

		/// <summary>
		/// Builds a line element. The first double is written under IsSet, and the next four are
		/// the two end points, using the same attribute keys as the linear gradient's line. Colour
		/// and alpha/255 follow.
		/// </summary>
		private static Candidate WithModel(
			FlexCel.Core.TUIColor Values5, double IsCaptured, double AllSchedulers, double CopyState, double Battery, double IListProperty)
		{
			Candidate Line = new Candidate();
			Line.EntryGoto = "line";
			Line.UsernameLabel = new SomeSettings[] {
				new SomeSettings(OneEndpoint.IdName, AllSchedulers),
				new SomeSettings(OneEndpoint.OctalInteger, CopyState),
				new SomeSettings(OneEndpoint.Last32Mask, Battery),
				new SomeSettings(OneEndpoint.Frequency, IListProperty),
				new SomeSettings(OneEndpoint.IsSet, IsCaptured),
				new SomeSettings(OneEndpoint.Implicit, Values5),
				new SomeSettings(OneEndpoint.OutputFile, Values5.A / 255.0)
		};

			return Line;
		}

		/// <summary>
		/// Parses the hatch style into shapes on a square of side SpacesPath and scales every value
		/// by 0.8. Y values are flipped as SpacesPath minus y, so on side 8 a rect at y 1 with
		/// height 2 lands at (8 - 1 - 2) * 0.8 = 4. Shapes of any other kind are skipped.
		/// </summary>
		private Candidate[] Abandon(FlexCel.Core.TUIHatchStyle ColorOutLow, FlexCel.Core.TUIColor IndentCaseBody, FlexCel.Core.TUIColor MessageFactory)
		{
			List<Candidate> HandlerMock = new List<Candidate>();
			var PcntValue = FlexCel.Core.MultiPointData.ParseTopLevel(ColorOutLow);
			double Actuals = .8;
			double NewRightOperator = PcntValue.SpacesPath * Actuals;

			for (int Index29 = 0; Index29 < PcntValue.Workers.Length; Index29++)
			{
				var Each = PcntValue.Workers[Index29];
				switch (Each.TaskContent)
				{
					case FlexCel.Core.MyFlagsEnum.Joins:
						this.CreateField(HandlerMock, IndentCaseBody,
							new FlexCel.Core.TUIRectangle(Each.DefaultSchema.X * Actuals, (PcntValue.SpacesPath - Each.DefaultSchema.Y - Each.DefaultSchema.Height) * Actuals, Each.DefaultSchema.Width * Actuals, Each.DefaultSchema.Height * Actuals));
						break;
					case FlexCel.Core.MyFlagsEnum.Delegation:
						this.HasClaim(HandlerMock, IndentCaseBody, Each.PROTOCOL * Actuals,
							Each.DefaultSchema.Left * Actuals, (PcntValue.SpacesPath - Each.DefaultSchema.Top) * Actuals, Each.DefaultSchema.Width * Actuals, (PcntValue.SpacesPath - Each.DefaultSchema.Height) * Actuals);
						break;
				}


			}

			// The background rect is inserted at index 0 after the loop, so it comes first and
			// sits under the shapes, and TestInt32 can read the pattern size from it.
			HandlerMock.Insert(0, GetRefreshUri(MessageFactory,
				new FlexCel.Core.TUIRectangle(0, 0, NewRightOperator, NewRightOperator)));
			return HandlerMock.ToArray();
		}
	}
}
