/*
 * Keeps the ordered list of pages for a PDF and writes the /Pages node that points to them.
 * AddArguments appends a page and registers that page's resource collection with one BehaviorGraph
 * shared by every page. ApplyBinding then writes the pages node with its Kids, Count and shared
 * Resources, then each page dictionary and its content, and finishes with the shared graph.
 * Drawing calls for images, brushes and annotation-like tokens are forwarded to that shared graph
 * or appended to the last page added. For gradient brushes, an alpha command is computed first.
 */
using System;
using System.Collections.Generic;
using System.Text;
using FlexCel.Core;
using System.IO;

namespace FlexCel.Pdf
{
	internal class NaiveUriRouter : Topics
	{
		/// <summary>
		/// Pages in the order added. Index 0 is page 1 for the one-based lookups below.
		/// </summary>
		readonly List<ThreadScope> TimeoutOffset;
		/// <summary>
		/// Object number of the pages node. It begins that object in ApplyBinding and is the Parent
		/// of every page.
		/// </summary>
		internal int MdAbstract;
		/// <summary>
		/// Shared by all pages. Every page's IsDistinct is registered here in AddArguments.
		/// </summary>
		readonly BehaviorGraph HeightSpinner;
		/// <summary>
		/// Next StructParents number to hand out. It starts at 0 and rises by one each time
		/// BytesToHex assigns it to a page.
		/// </summary>
		internal int AssemblyTitle;
		internal NaiveUriRouter(int EventTypes, BuiltinTypes PROMPT, bool Services, GETAttribute Facebook)
		{
			TimeoutOffset = new List<ThreadScope>(); //Usually we have 1-2 groups only, so no need to increase capacity
			HeightSpinner = new BehaviorGraph(PROMPT, Services, Facebook);
			MdAbstract = EventTypes;
		}

		/// <summary>
		/// IsStaticCall becomes the page's own object number, and MaxMessageSize the number its
		/// Contents entry refers to.
		/// </summary>
		internal void AddArguments(int IsStaticCall, int MaxMessageSize, TPaperDimensions Rollovers)
		{
			ThreadScope no = new ThreadScope(IsStaticCall, new BsonConstants(MaxMessageSize, Rollovers), new Service());

			TimeoutOffset.Add(no);
			HeightSpinner.PreserveTag(no.IsDistinct);
		}

		/// <summary>
		/// Page numbers are one-based. With 3 pages, 0 and 4 return true and 1 to 3 return false.
		/// </summary>
		internal bool DoDisable(int TrackingLink)
		{
			return (TrackingLink < 1 || TrackingLink > TimeoutOffset.Count);
		}

		internal int RShiftByte(int ResetPalette)
		{
			if (DoDisable(ResetPalette))
				PdfMessages.ThrowException(PdfErr.ErrInvalidPageNumber, 
					new object[]{ResetPalette, TimeoutOffset.Count});

			// Converts the one-based page number to the list index and returns the object number
			// fixed in AddArguments.
			return TimeoutOffset[ResetPalette - 1].FixedToken;
		}

		/// <summary>
		/// Zero-based, unlike RShiftByte, and it does no range check of its own.
		/// </summary>
		internal ThreadScope this[int PixelGrid] 
		{
			get
			{
				return TimeoutOffset[PixelGrid];
			}
		}

		/// <summary>
		/// The order matters. The pages node is fully written and closed before any page
		/// dictionary, and the shared graph is flushed only after every page's content has been
		/// added.
		/// </summary>
		internal void ApplyBinding(CronTrigger Repository, DropModel Descrption, LeafFriendFcn FileSummaries)
		{
			FakeProducer.MaxLinesTest(Descrption, Repository, MdAbstract);

			LoadResource(Repository);

			GetNamedValue(Repository, TPdfToken.TypeName, TPdfToken.PagesName);

			EnumWindows(Repository, Descrption);
			DoBothEdges(Repository, TPdfToken.CountName, TimeoutOffset.Count);
			// The shared resources are written directly under this node, so every page uses the
			// one collection in HeightSpinner.
			HttpResponse.ParseTens(Repository, TPdfTokens.GetString(TPdfToken.ResourcesName));
			HeightSpinner.TestSave(Repository, Descrption, true);
 
			GetLogger(Repository);
			FakeProducer.GetMvid(Repository);

			int MaxPages = TimeoutOffset.Count;
			for (int i = 0; i < MaxPages; i++)
			{
				ThreadScope Page = TimeoutOffset[i];

				
				// SingleNodeWeb is passed by reference, so a value one page changes carries over
				// into the next page's call.
				IsExpression.IntSpecGroups(Repository, MdAbstract, Page, FileSummaries, Descrption, i, MaxPages, ref HeightSpinner.SingleNodeWeb);
				
				Page.Start.AddNewEntry(Repository, Descrption, this);   
			}

			HeightSpinner.QueueWorkItem(Repository, Descrption);
		}


				
		/// <summary>
		/// Writes the Kids array with one reference per page, using each page's object number in
		/// list order.
		/// </summary>
		private void EnumWindows(CronTrigger TopBlock, DropModel NewSaltLength)
		{
			HttpResponse.ParseTens(TopBlock, TPdfTokens.GetString(TPdfToken.KidsName) + " " + TPdfTokens.GetString(TPdfToken.OpenArray));
			for (int i = 0; i < TimeoutOffset.Count; i++)
			{
				FakeProducer.CreateMono(TopBlock, TimeoutOffset[i].FixedToken);
			}
			HttpResponse.ParseTens(TopBlock, TPdfTokens.GetString(TPdfToken.CloseArray));
		}
		
		/// <summary>
		/// This and the next four methods only forward to the shared BehaviorGraph, so fonts,
		/// images and brushes are collected once for all pages.
		/// </summary>
		internal DialogTrace NoEvents2(CronTrigger AddressFamily, TFontMapping ShouldRefresh, TUIFont TrueExpression, bool BirthDate, TFontEmbed DayEntryHTML, TFontSubset Between, bool Somethings, TPdfType IsByRef, Comparison EndpointOrder, ref SampleWcf2 HardwareId, bool ScheduledAt, out double ProxyFormat)
		{
			return HeightSpinner.OnCompleted(AddressFamily, ShouldRefresh, TrueExpression, BirthDate, DayEntryHTML, Between, Somethings, IsByRef, EndpointOrder, ref HardwareId, ScheduledAt, out ProxyFormat);
		}

		internal DialogTrace CommitMany(TFontMapping PluralName, TUIFont QuotedName, bool ActivityType, TFontEmbed TargetPath, TFontSubset IsoDateUtc, bool OldReference, TPdfType TableMappings, Comparison RetentionDays)
		{
			return HeightSpinner.IsBaseProperty(PluralName, QuotedName, ActivityType, TargetPath, IsoDateUtc, OldReference, TableMappings, RetentionDays);
		}

		internal void IsIndexValid(CronTrigger HandlerDef, TUIImage JoinExpression, Stream ConsumerSecret, long IsDisplayClass, bool PrefixString, TUIRectangle SendCalls)
		{
			HeightSpinner.TestBlue(HandlerDef, JoinExpression, ConsumerSecret, IsDisplayClass, PrefixString, SendCalls);
		}

		internal void DeleteFolder(CronTrigger CurrentValue, TUIHatchBrush Bootstrapper)
		{                        
			HeightSpinner.GetForeignKeys(CurrentValue, Bootstrapper.HatchStyle, Bootstrapper.ForegroundColor);   
		}

		internal void RunStep2(CronTrigger MaxServerCount, TUITextureBrush EventLog, double[]IsAbsolute)
		{
			HeightSpinner.IntToBool(MaxServerCount, EventLog.Image, IsAbsolute);
		}

		/// <summary>
		/// The alpha command from GetNextNode is emitted before the colour pattern is mapped.
		/// </summary>
		internal void TestNew(CronTrigger ViewEngines, TUILinearGradientBrush Truncated, TUIRectangle OnFirstWrite, TUIRectangle RotateCCW, string IsRejected)
		{
			TUIColorBlend cb = Truncated.InterpolationColors;
			GetNextNode(ViewEngines, OnFirstWrite, RotateCCW, IsRejected, cb);
			HeightSpinner.MapCreator(ViewEngines, HttpEncoder.Certificate, cb, OnFirstWrite, OnFirstWrite.Location, RotateCCW, IsRejected);

		}

		/// <summary>
		/// Computes transparency for a gradient and emits it through CanBuildFrom. If every stop
		/// has alpha 255, nothing is emitted. If every stop shares another alpha, that alpha is
		/// used as a constant. If the stops differ, a grey blend built from their alphas becomes
		/// the target and alpha is set to 255.
		/// </summary>
		private void GetNextNode(CronTrigger MojeIme, TUIRectangle SecretKey, TUIRectangle Bounds, string Privacy, TUIColorBlend CronExpression)
		{
			int count = CronExpression.Count;
			// Nothing happens for a blend with no stops or when TotalAmount is false on the
			// writer.
			if (count > 0 && MojeIme.TotalAmount)
			{
				int alpha = CronExpression[0].Color.A;
				// Example: one stop at alpha 128 gives issolid true with alpha 128. A blend whose
				// stops are all 255 gives false and stops here.
				bool issolid = alpha != 255;
				for (int i = 1; i < count; i++)
					if (CronExpression[i].Color.A != alpha)
					{
						// -1 marks mixed alpha. Stops at 255 and 0, for instance, reach this
						// point.
						alpha = -1;
						issolid = true; //this is transparency
						break;
					}

				if (issolid)
				{
					int newAlpha;
					DebugTarget tran;
					if (alpha == -1)
					{
						newAlpha = 255;
						TUIColorBlend alphaCb = new TUIColorBlend(CronExpression.Count);
						for (int i = 0; i < CronExpression.Count; i++)
						{
							// Each stop keeps its position but becomes grey with R=G=B equal to
							// its alpha. Alpha 0 becomes black and 255 becomes white.
							alphaCb[i] = new TUIGradientStop(CronExpression[i].Position, TUIColor.FromArgb((int)CronExpression[i].Color.A, (int)CronExpression[i].Color.A, (int)CronExpression[i].Color.A));
						}

						tran = HeightSpinner.BindToHeaders(HttpEncoder.Certificate, alphaCb, SecretKey, SecretKey.Location, Bounds, Privacy, false).LastLine();
					}
					else
					{
						newAlpha = alpha;
						// With uniform alpha there is no target; the constant alpha value carries
						// the transparency alone.
						tran = new DebugTarget(null, null);                            
					}
					CanBuildFrom(MojeIme, newAlpha, TPdfToken.CommandSetAlphaBrush, tran, RandomClass.AddLabel(SecretKey, true));
				}
			}

		}

		/// <summary>
		/// Same flow as TestNew, but uses HttpEncoder.Plugins and passes LuisServices as the point
		/// instead of the rectangle's location.
		/// </summary>
		internal void StripNamespace(CronTrigger Passwd, TUIPathGradientBrush RouteIndex, TUIRectangle LiteralValue, TUIRectangle Declaration, TPointF LuisServices, string RequestUrl)
		{
			TUIColorBlend cb = RouteIndex.InterpolationColors;

			GetNextNode(Passwd, LiteralValue, Declaration, RequestUrl, cb);
			HeightSpinner.MapCreator(Passwd, HttpEncoder.Plugins, cb, LiteralValue, LuisServices, Declaration, RequestUrl);

		}

		internal void CanBuildFrom(CronTrigger KeepDragging, int VisualLines, TPdfToken CommandNames, DebugTarget Values6, string TypeAttr)
		{
			HeightSpinner.InContext(KeepDragging, VisualLines, CommandNames, Values6, TypeAttr);
		}

		/// <summary>
		/// This and the next two methods append a token to the last page added. They do nothing
		/// when no page exists yet.
		/// </summary>
		internal void SendPost(double Serializers, double AsBsonArray, double Expanded, double VimBufferData, string IsAutoLayout)
		{
			if (TimeoutOffset.Count <= 0) return;
			TimeoutOffset[checked(TimeoutOffset.Count - 1)].Start.AddToken(new MvxCoordinates( Serializers, AsBsonArray, Expanded, VimBufferData, IsAutoLayout));
		}

		internal void Filter2(double SomeStrings, double ConversationId, double IsCaptured, double ScriptArgs, int ValueTwo, double ParsedOperator, double DocComment)
		{
			if (TimeoutOffset.Count <= 0) return;
			TimeoutOffset[checked(TimeoutOffset.Count - 1)].Start.AddToken(new AutoMapper(SomeStrings, ConversationId, IsCaptured, ScriptArgs, ValueTwo, ParsedOperator, DocComment));
		}		

		internal void RemoveAllLinks(double FciEnergy, double EqualsSign, double SelectionBrush, double CreatedOnUtc,  string Include, TPdfCommentProperties Writers)
		{
			if (TimeoutOffset.Count <= 0) return;
			TimeoutOffset[checked(TimeoutOffset.Count - 1)].Start.AddToken(new FieldProjector(FciEnergy, EqualsSign, SelectionBrush,  CreatedOnUtc, Include, Writers));
		}		
		

		/// <summary>
		/// GetPoints4 receives the signature and the page count and chooses the zero-based index of
		/// the page to return.
		/// </summary>
		internal ThreadScope ReplyTryAgain(TPdfSignature Decimal1)
		{
			int DevCount = LeafFriendFcn.GetPoints4(Decimal1, TimeoutOffset.Count);
			return TimeoutOffset[DevCount];
		}

		/// <summary>
		/// Needs at least one page. A page that already has a number keeps it, so repeated calls do
		/// not use up numbers.
		/// </summary>
		internal void BytesToHex()
		{
			if (TimeoutOffset[checked(TimeoutOffset.Count - 1)].NameEscaped >= 0) 
				return;
			TimeoutOffset[checked(TimeoutOffset.Count - 1)].NameEscaped = AssemblyTitle;
			AssemblyTitle = checked(AssemblyTitle +  1);
		}

		/// <summary>
		/// Number of pages added so far.
		/// </summary>
		public int ClientCorrId
		{
			get
			{
				return TimeoutOffset.Count;
			}            
		}

		#region Optional Content
		/// <summary>
		/// Sets CallbackSwitch on the last page added, so at least one page must exist.
		/// </summary>
		internal void FieldTests(int MetaReadRole)
		{
			TimeoutOffset[checked(TimeoutOffset.Count - 1)].CallbackSwitch = MetaReadRole;
		}

		#endregion

	}
}
