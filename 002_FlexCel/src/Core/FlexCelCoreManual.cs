using System;
using System.IO;
using System.Xml.XPath;
using System.Net.Mail;
using System.Linq;
using System.Linq.Expressions;

#if (FRAMEWORK30) 
using System.Security.Cryptography.X509Certificates;
#endif

#if (COMPACTFRAMEWORK)
using OpenNETCF.ComponentModel;
#else
using System.Runtime.CompilerServices;
#endif              

using FlexCel.Core;



namespace FlexCel.Core
{
#pragma warning disable 282
internal struct RedFixture
{

	internal string OrderList;
	internal string MarkToDo;

	internal RedFixture(string sDType, string bIsEvent)


	{
		OrderList = sDType;
		MarkToDo = bIsEvent;



	}
}

internal struct QueueMessage
{
	public const TFlxFormulaErrorValue StartLine = (TFlxFormulaErrorValue)0xFF;
}

internal static class ShopperMap
{
	private static double SaveFile(TArrowLen ReservationId)
	{
		switch (ReservationId)
		{
			case TArrowLen.Small: return 2;
			case TArrowLen.Large: return 5;
			default: return 3;
		}
	}

	private static double OrderAndJoint(TArrowWidth EllipseOffset)
	{
		switch (EllipseOffset)
		{
			case TArrowWidth.Small: return 2;
			case TArrowWidth.Large: return 5;
			default: return 3;
		}
	}

	internal static void FindNodes(GroupBy JobFactory, TUIPen HasWidget, double TimeType, double Restarted, double EffectiveName, double DotToken, TClippingStyle ValueIndexes)
	{
		IsError(JobFactory, HasWidget, TimeType, Restarted, EffectiveName, DotToken, EffectiveName, DotToken, TimeType, Restarted, ValueIndexes);
	}

	internal static void CompileLayout(GroupBy BearerToken, TUIPen IsSparse, TPointF[] IsFromFile, TClippingStyle StartColumn)
	{
		int count, first, last;
		if (!Analyze(IsFromFile, out count, out first, out last)) return;

		TPointF beforeEnd = IsFromFile[last];
		TPointF end = IsFromFile[count - 1];
		TPointF afterStart = IsFromFile[first];
		TPointF start = IsFromFile[0];
		IsError(BearerToken, IsSparse, beforeEnd.X, beforeEnd.Y, end.X, end.Y, afterStart.X, afterStart.Y, start.X, start.Y, StartColumn);
	}

	private static bool Analyze(TPointF[] TextView, out int IsUnix, out int ConstructorMap, out int BoolValue)
	{
		IsUnix = TextView.Length;
		if (IsUnix < 2)
		{
			IsUnix = 0;
			ConstructorMap = 0;
			BoolValue = 0;
			return false;
		}

		ConstructorMap = 1;
		while (ConstructorMap < IsUnix - 1 && TextView[ConstructorMap] == TextView[0]) ConstructorMap++;

		BoolValue = IsUnix - 1;
		while (BoolValue > 0 && TextView[BoolValue] == TextView[IsUnix - 1]) BoolValue--;

		return true;
	}

	internal static void IsError(GroupBy MaxLocal, TUIPen OrderId, double Asserted, double IsMethodOwned, double PasswordFormat, double Humidity, double BufferState, double AllowOverflow, double IsInNativeCode, double PreviousChar, TClippingStyle PrimitiveValue)
	{
		if (OrderId == null) return;

		double unit = Math.Max(OrderId.Zoom100, OrderId.Width / 2.0);

		TArrowStyle style = OrderId.HeadArrow.Style;
		if (style != TArrowStyle.None)
		{
			double arrowLen = SaveFile(OrderId.HeadArrow.Len) * unit;
			double arrowWidth = OrderAndJoint(OrderId.HeadArrow.Width) * unit;
			EndScope(MaxLocal, OrderId, BufferState, AllowOverflow, IsInNativeCode, PreviousChar, style, arrowLen, arrowWidth, PrimitiveValue);
		}

		style = OrderId.TailArrow.Style;
		if (style != TArrowStyle.None)
		{
			double arrowLen = SaveFile(OrderId.TailArrow.Len) * unit;
			double arrowWidth = OrderAndJoint(OrderId.TailArrow.Width) * unit;
			EndScope(MaxLocal, OrderId, Asserted, IsMethodOwned, PasswordFormat, Humidity, style, arrowLen, arrowWidth, PrimitiveValue);
		}
	}

	private static void EndScope(GroupBy Alignment, TUIPen ByteCount, double ThreadPoolSize, double Boundary, double HasFixedSize, double ErrorMessages, TArrowStyle GuidProperty, double Mobile, double IsDisabled, TClippingStyle KeepRule)
	{
		if (GuidProperty == TArrowStyle.None || ByteCount == null) return;

		double cos, sin;
		ForChild(ThreadPoolSize, Boundary, HasFixedSize, ErrorMessages, out cos, out sin);

		if (GuidProperty == TArrowStyle.Oval)
		{
			ListOfNSSystem(Alignment, ByteCount, HasFixedSize, ErrorMessages, Mobile, IsDisabled);
			return;
		}

		bool fourPoints = GuidProperty == TArrowStyle.Stealth || GuidProperty == TArrowStyle.Diamond;
		TPointF[] points = new TPointF[fourPoints ? 4 : 3];

		if (GuidProperty == TArrowStyle.Diamond)
		{
			points[0] = new TPointF(HasFixedSize + IsDisabled * sin, ErrorMessages - IsDisabled * cos);
			points[1] = new TPointF(HasFixedSize + Mobile * cos, ErrorMessages + Mobile * sin);
			points[2] = new TPointF(HasFixedSize - IsDisabled * sin, ErrorMessages + IsDisabled * cos);
			points[3] = new TPointF(HasFixedSize - Mobile * cos, ErrorMessages - Mobile * sin);
		}
		else
		{
			double backX = HasFixedSize - 2.0 * Mobile * cos;
			double backY = ErrorMessages - 2.0 * Mobile * sin;
			points[0] = new TPointF(backX + IsDisabled * sin, backY - IsDisabled * cos);
			points[1] = new TPointF(HasFixedSize, ErrorMessages);
			points[2] = new TPointF(backX - IsDisabled * sin, backY + IsDisabled * cos);
		}

		if (GuidProperty == TArrowStyle.Stealth)
		{
			double notch = Mobile * 4.0 / 3.0;
			points[3] = new TPointF(HasFixedSize - notch * cos, ErrorMessages - notch * sin);
		}

		if (GuidProperty == TArrowStyle.Open)
		{
			if (KeepRule == TClippingStyle.None)
			{
				using (TUIPen linePen = TUIPen.Create(ByteCount.Color, ByteCount.Width))
				{
					linePen.LineCap = TLineCap.Round;
					Alignment.ToSpeakString(linePen, points);
				}
			}
			return;
		}

		using (TUIBrush fillBrush = TUISolidBrush.Create(ByteCount.Color))
		{
			Alignment.GetRecipients(null, fillBrush, points);
		}
	}

	private static double ForChild(double NewInfoPrompt, double Counter1, double Deleted, double IntroSent, out double Derived, out double DeleteRole)
	{
		double dx = Deleted - NewInfoPrompt;
		double dy = IntroSent - Counter1;
		double length = Math.Sqrt(dx * dx + dy * dy);

		Derived = Deleted != NewInfoPrompt ? dx / length : 0;
		DeleteRole = IntroSent != Counter1 ? dy / length : 0;
		return length;
	}

	private static void ListOfNSSystem(GroupBy AutoScroll, TUIPen Pipeline, double EventHubName, double NullPointer, double NamespaceToken, double HeaderTemplate)
	{
		TPointF[] ellipse = TextEngine.WrapPong(EventHubName - NamespaceToken, NullPointer - HeaderTemplate, NamespaceToken, HeaderTemplate);
		if (Pipeline == null) return;

		using (TUIBrush fillBrush = TUISolidBrush.Create(Pipeline.Color))
		{
			AutoScroll.OnConnected(null, fillBrush, new TPointF[][] { ellipse }, new bool[] { true }, TClippingStyle.None);
		}
	}

	internal static TPointF[] AddMenuItem(TUIPen LastStatus, TPointF[] WatermarkText)
	{
		if (LastStatus == null || (LastStatus.HeadArrow.Style == TArrowStyle.None && LastStatus.TailArrow.Style == TArrowStyle.None)) return WatermarkText;

		int count, first, last;
		if (!Analyze(WatermarkText, out count, out first, out last)) return WatermarkText;

		TPointF newStart, newEnd;
		Test1x0x0(LastStatus,
			WatermarkText[0].X, WatermarkText[0].Y,
			WatermarkText[first].X, WatermarkText[first].Y,
			WatermarkText[last].X, WatermarkText[last].Y,
			WatermarkText[count - 1].X, WatermarkText[count - 1].Y,
			out newStart, out newEnd);

		TPointF[] result = new TPointF[WatermarkText.Length];
		for (int i = 0; i < result.Length; i++)
		{
			if (i > last) result[i] = newEnd;
			else if (i >= first) result[i] = WatermarkText[i];
			else result[i] = newStart;
		}
		return result;
	}

	public static void Test1x0x0(TUIPen Projects, double ReflectedType, double Rating, double Telescope, double SomeValue, double WriteRole, double Partition, double Locale, double WasSuccessful, out TPointF ExternalTcpIp, out TPointF IsTrue)
	{
		if (Projects == null || (Projects.HeadArrow.Style == TArrowStyle.None && Projects.TailArrow.Style == TArrowStyle.None))
		{
			ExternalTcpIp = new TPointF(ReflectedType, Rating);
			IsTrue = new TPointF(Locale, WasSuccessful);
			return;
		}

		double penWidth = Projects.Width;

		double startX = ReflectedType;
		double startY = Rating;
		double startCos, startSin;
		ForChild(ReflectedType, Rating, Telescope, SomeValue, out startCos, out startSin);
		GetContexts(Projects.HeadArrow.Style, ref startX, ref startY, SaveFile(Projects.HeadArrow.Len), penWidth, OrderAndJoint(Projects.HeadArrow.Width), startCos, startSin);

		double endX = Locale;
		double endY = WasSuccessful;
		double endCos, endSin;
		ForChild(WriteRole, Partition, Locale, WasSuccessful, out endCos, out endSin);
		GetContexts(Projects.TailArrow.Style, ref endX, ref endY, SaveFile(Projects.TailArrow.Len), penWidth, OrderAndJoint(Projects.TailArrow.Width), -endCos, -endSin);

		ExternalTcpIp = new TPointF(startX, startY);
		IsTrue = new TPointF(endX, endY);
	}

	private static void GetContexts(TArrowStyle JoinKeyword, ref double StoreColor, ref double Bindings, double ParentSpaceId, double ArgumentNames, double InReceive, double IsEmptyChanged, double HasBody)
	{
		double offset;
		switch (JoinKeyword)
		{
			case TArrowStyle.Normal:
				offset = ParentSpaceId * ArgumentNames * (1.0 + InReceive) / (2.0 * InReceive);
				break;
			case TArrowStyle.Stealth:
				offset = ParentSpaceId * ArgumentNames * (2.0 * InReceive + 3.0) / (6.0 * InReceive);
				break;
			default:
				return;
		}

		StoreColor += offset * IsEmptyChanged;
		Bindings += offset * HasBody;
	}
}
}
