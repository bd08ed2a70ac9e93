/*
 * Writes an image as a PDF tiling pattern object. The pattern cell is the image scaled to its own
 * pixel width and height, and the Summary values become the pattern matrix. The constructor wraps
 * the image in a Registrations object with index 0. HandleInput emits the operators that select
 * the pattern as the fill colour. LogFormat writes the pattern object and then the image object it
 * draws, and CompareTo lets sorted lists find equal patterns.
 */
using System;
using System.Globalization;
using System.Text;
using FlexCel.Core;

namespace FlexCel.Pdf
{
	internal class ActionCall: OpenOutput, IComparable
	{
		/// <summary>
		/// Image drawn inside the pattern cell; its XObject name uses index 0, which is the name
		/// IsRLine paints.
		/// </summary>
		private readonly Registrations MongoDefault;
		private readonly int ThrowError;
		private readonly int MembersByName;
		private readonly double[] Summary;

		public ActionCall(int InstanceCache, TUIImage IsDelegate, double[] Queries, bool HasConstraints)
			: base(InstanceCache, TPdfToken.PatternPrefix)
		{
			// The pixel size becomes the cell size, the bounding box and both step values, so the
			// tiles touch without gaps.
			ThrowError = (int)IsDelegate.Width;
			MembersByName = (int)IsDelegate.Height;
			Summary = Queries;
			// Index 0, no source stream and -1 for no colour key; the rectangle covers the whole
			// image in case a metafile has to be rasterized.
			MongoDefault = new Registrations(IsDelegate, 0, null, -1, false, HasConstraints, new TUIRectangle(0, 0, ThrowError, MembersByName));
		}

		public void HandleInput(ResolveFlags HasPublicKey)
		{
			// Selects the pattern colour space, then this pattern (the prefix token plus
			// Increment) as the current colour.
			BadJob2.PushBack(HasPublicKey, ObjectPool.TryRemoveRule(TPdfToken.PatternName) + " " + ObjectPool.TryRemoveRule(TPdfToken.Commandcs) + " " + ObjectPool.TryRemoveRule(TPdfToken.PatternPrefix) + Increment.ToString(CultureInfo.InvariantCulture) + " " + ObjectPool.TryRemoveRule(TPdfToken.Commandscn));
		}

		public void LogFormat(ResolveFlags LogWriter, SetChannel DaysExcluded)
		{
			// The content stream is built first because its byte count goes into Length, which is
			// written inside the dictionary before the stream.
			byte[] BeforeTag = IsRLine();

			BytesFormatter.AddNullType(DaysExcluded, LogWriter, LiteralDouble); //Begin Obj
			BadJob2.IsNextToMargin(LogWriter);
			BadJob2.MatchArguments(LogWriter, TPdfToken.TypeName, TPdfToken.PatternName);
			// PatternType 1, PaintType 1 and TilingType 2: a tiling pattern that carries its own
			// colours and keeps a constant cell spacing.
			BadJob2.GetReadLock(LogWriter, TPdfToken.PatternTypeName, "1");
			BadJob2.GetReadLock(LogWriter, TPdfToken.PaintTypeName, "1");
			BadJob2.GetReadLock(LogWriter, TPdfToken.TilingTypeName, "2");
			BadJob2.GetReadLock(LogWriter, TPdfToken.BBoxName, "[" + string.Format(CultureInfo.InvariantCulture, "0 0 {0} {1}", ThrowError, MembersByName) + "]");
			BadJob2.GetReadLock(LogWriter, TPdfToken.XStepName, OperationType.FromNewFormat(ThrowError));
			BadJob2.GetReadLock(LogWriter, TPdfToken.YStepName, OperationType.FromNewFormat(MembersByName));
			BadJob2.GetReadLock(LogWriter, TPdfToken.MatrixName, OperationType.UpdateRules(Summary, true));
			BadJob2.CultureService(LogWriter, TPdfToken.LengthName, BeforeTag.Length);

			BadJob2.PushBack(LogWriter, ObjectPool.TryRemoveRule(TPdfToken.ResourcesName));
			BadJob2.IsNextToMargin(LogWriter);
			BadJob2.PushBack(LogWriter, ObjectPool.TryRemoveRule(TPdfToken.XObjectName));
			BadJob2.IsNextToMargin(LogWriter);
			MongoDefault.OutputXml(LogWriter, DaysExcluded);
			// These three closes end the XObject dictionary, the Resources dictionary and the
			// pattern dictionary, in that order.
			BadJob2.OnReconnecting(LogWriter);
			BadJob2.OnReconnecting(LogWriter);

			BadJob2.OnReconnecting(LogWriter);

			NaiveUriRouter.RemapNormal(LogWriter); //BeginStream

			LogWriter.CreateArgNames(BeforeTag);

			NaiveUriRouter.DecodeRot13(LogWriter); //EndStream

			BytesFormatter.MatchString(LogWriter); //EndObj

			// The image object is written after the pattern object ends, under the object number
			// that OutputXml reserved while the resources were written.
			MongoDefault.SetExpandedSql(LogWriter, DaysExcluded);
		}


		public int CompareTo(object SendQueueSize)
		{
			ActionCall a = SendQueueSize as ActionCall;
			if (a == null)
			{
				// Any other type is ordered by full type name, with the argument's name compared
				// against this one's.
				return SendQueueSize.GetType().FullName.CompareTo(GetType().FullName);
			}

			// The matrices are compared before the image, so the same image with a different
			// placement stays a separate pattern.
			for (int i = 0; i < Summary.Length; i++)
			{
				int Child = Summary[i].CompareTo(a.Summary[i]);
				if (Child != 0)
				{
					return Child;
				}
			}

			return MongoDefault.CompareTo(a.MongoDefault);
		}

		private byte[] IsRLine()
		{
			// Scales the unit square to width by height: a 40 by 20 image gives "40 0 0 20 0 0
			// cm". Image 0 is then painted into that square.
			string LotId = string.Format(CultureInfo.InvariantCulture, "{0} {1} {2} {3} {4} {5} cm",
				ThrowError, 0, 0,
				MembersByName, 0, 0
				);

			LotId += " " + ObjectPool.TryRemoveRule(TPdfToken.ImgPrefix) + "0 " + ObjectPool.TryRemoveRule(TPdfToken.CommandDo);

			return Encoding.UTF8.GetBytes(LotId);
		}



	}
}
