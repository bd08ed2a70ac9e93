/*
 * Wraps an IFlxGraphics and mirrors drawing coordinates inside the Coordinates rectangle before
 * passing them on. A SettingsModel whose PipeBusy is true governs the horizontal axis, and one
 * whose PipeBusy is false governs the vertical axis. A model flips only when GlobalMarkC is set
 * and RxBool is not. The drawing helpers run x through ThreadCulture and y through Passivate, then
 * draw with sizes unchanged.
 */
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using FlexCel.Core;

namespace FlexCel.Render;

internal sealed class StateFlags(IFlxGraphics HasBeenSet, TUIRectangle LabelToken, TUIRectangle ValidationData, TUIRectangle AcceptWildcard, double NLogDir)
{
	internal readonly IFlxGraphics LinkTo = HasBeenSet;

	/// <summary>
	/// These are the mirror bounds: a flipped span ends as far from Right as it started from Left.
	/// </summary>
	internal TUIRectangle Coordinates = LabelToken;
	internal TUIRectangle Recieved = ValidationData;
	internal TUIRectangle BoundaryName = AcceptWildcard;

	private readonly double Assertion = NLogDir;
	internal TUISize IsElement(TTextAndUnicodeInfo CardText, TUIFont BaseClassValue, TUIInfo DifferentProp)
	{
		return LinkTo.MeasureString(CardText, BaseClassValue, DifferentProp);
	}

	/// <summary>
	/// Reflects DebugModule when this model claims the horizontal axis. With Left 10, Right 110, a
	/// start of 20 and Advanced 30, the span 20–50 becomes 70–100. Returns true whenever the model
	/// claims the axis, even if it does not flip, and returns false for null.
	/// </summary>
	internal bool TryStart(SettingsModel? XapFile, ref double DebugModule, double Advanced)
	{
		if (XapFile != null && XapFile.PipeBusy && XapFile.GlobalMarkC && !XapFile.RxBool)
			DebugModule = Coordinates.Left + Coordinates.Right - DebugModule - Advanced;
		return XapFile?.PipeBusy == true;
	}

	/// <summary>
	/// The second model is consulted only when the first is null or has PipeBusy false. A first
	/// model with PipeBusy set but GlobalMarkC clear therefore keeps the second from flipping.
	/// </summary>
	internal double ThreadCulture(SettingsModel? FeatureArgs, SettingsModel? Immediate, double CurrentChar, double ProcessedItems)
	{
		if (!TryStart(FeatureArgs, ref CurrentChar, ProcessedItems))
			TryStart(Immediate, ref CurrentChar, ProcessedItems);
		return CurrentChar;
	}

	/// <summary>
	/// This is the vertical counterpart of TryStart. It claims the axis when PipeBusy is false,
	/// reflects across Top and Bottom the same way, and returns false for a null model.
	/// </summary>
	internal bool UpdateTreeFrom(SettingsModel? ParsedFile, ref double StartYear, double ResourceLoader)
	{
		if (ParsedFile != null && !ParsedFile.PipeBusy && ParsedFile.GlobalMarkC && !ParsedFile.RxBool)
			StartYear = Coordinates.Top + Coordinates.Bottom - StartYear - ResourceLoader;
		return ParsedFile?.PipeBusy == false;
	}

	internal double Passivate(SettingsModel? Defaults, SettingsModel? LoginValidator, double PluralName, double BaseMarkTask)
	{
		if (!UpdateTreeFrom(Defaults, ref PluralName, BaseMarkTask))
			UpdateTreeFrom(LoginValidator, ref PluralName, BaseMarkTask);
		return PluralName;
	}

	/// <summary>
	/// A zero size treats the value as a point, so it maps to Left+Right minus the value, or
	/// Top+Bottom minus the value.
	/// </summary>
	internal double ToOrdinal(SettingsModel? WebsiteUrl, SettingsModel? Geolocation, double TypeElements, bool RefundAmount)
	{
		if (RefundAmount)
			return ThreadCulture(WebsiteUrl, Geolocation, TypeElements, 0);

		return Passivate(WebsiteUrl, Geolocation, TypeElements, 0);
	}

	internal void InEqualityTest(SettingsModel? MethodCount, SettingsModel? LastMember, ref TUIRectangle CartSuppliers)
	{
		CartSuppliers.X = ThreadCulture(MethodCount, LastMember, CartSuppliers.Left, CartSuppliers.Width);
		CartSuppliers.Y = Passivate(MethodCount, LastMember, CartSuppliers.Top, CartSuppliers.Height);
	}

	/// <summary>
	/// Mirrors a block while keeping its extra coordinates in step. Every EventHubName entry moves
	/// by the same amount as Y. Each ExpandedIcon entry is mirrored as an x start, with its width
	/// computed from the matching AppConfig item, so AppConfig needs at least as many items as
	/// ExpandedIcon.
	/// </summary>
	internal void PopTail(SettingsModel? ModifierTokens, SettingsModel? Cronexpression, ref TUIRectangle IsAddOn, ref double[]? ExpandedIcon, ref double[]? EventHubName, MiscExtensions AppConfig, double SpaceId, double Iterations)
	{
		// The old Y is kept so the vertical shift can be applied to the EventHubName values.
		double oldY = IsAddOn.Y;
		IsAddOn.Y = Passivate(ModifierTokens, Cronexpression, IsAddOn.Y, IsAddOn.Height);

		if (EventHubName != null)
		{
			for (int i = 0; i < EventHubName.Length; i++)
				EventHubName[i] += IsAddOn.Y - oldY;
		}


		if (ExpandedIcon != null)
		{
			for (int i = 0; i < ExpandedIcon.Length; i++)
				ExpandedIcon[i] = ThreadCulture(ModifierTokens, Cronexpression, ExpandedIcon[i], AppConfig[i].WordNavigator * Iterations - AppConfig[i].Sub2ProperName * SpaceId);
		}

		IsAddOn.X = ThreadCulture(ModifierTokens, Cronexpression, IsAddOn.X, IsAddOn.Width);
	}

	internal void JRawValue(SettingsModel? IsThis, SettingsModel? RootNamespaces, TUIBrush EventTypes, TUIRectangle OpenWindows)
	{
		LinkTo.FillRectangle(EventTypes, ThreadCulture(IsThis, RootNamespaces, OpenWindows.Left, OpenWindows.Width), Passivate(IsThis, RootNamespaces, OpenWindows.Top, OpenWindows.Height), OpenWindows.Width, OpenWindows.Height);
	}

	internal void ArrayUShort(SettingsModel? IsLinkMetaData, SettingsModel? RequestedBy, TUIBrush Claims, double Warning, double Jobtype, double IsDisposed, double RequestTimeout)
	{
		LinkTo.FillRectangle(Claims, ThreadCulture(IsLinkMetaData, RequestedBy, Warning, IsDisposed), Passivate(IsLinkMetaData, RequestedBy, Jobtype, RequestTimeout), IsDisposed, RequestTimeout);
	}

	internal void ExecuteGit(SettingsModel? IsInternalCall, SettingsModel? ContainerPort, TUIPen Boolean1, TUIBrush RootUrl, double EmailAddress, double IsWriteable, double DroppedDups, double CancelAdjust)
	{
		LinkTo.DrawAndFillRectangle(Boolean1, RootUrl, ThreadCulture(IsInternalCall, ContainerPort, EmailAddress, DroppedDups), Passivate(IsInternalCall, ContainerPort, IsWriteable, CancelAdjust), DroppedDups, CancelAdjust);
	}

	/// <summary>
	/// Nothing is drawn when there is no image. Otherwise the whole image, from 0,0 to its full
	/// size, goes into the mirrored destination rectangle.
	/// </summary>
	internal void TcpProxyTest(SettingsModel? RawContent, SettingsModel? CanInvoke, TUIImage? SensorId, double Mapping, double Substring, double Mobile, double TargetPath)
	{
		if (SensorId == null) return;
		LinkTo.DrawImage(
			SensorId,
			new TUIRectangle(ThreadCulture(RawContent, CanInvoke, Mapping, Mobile), Passivate(RawContent, CanInvoke, Substring, TargetPath), Mobile, TargetPath),
			new TUIRectangle(0, 0, SensorId.Width, SensorId.Height),
			-1, 0, 0x10000, 0, TUIColor.Empty, null, null);
	}

	/// <summary>
	/// Both endpoints are mirrored as points with zero size, so a line keeps its length and just
	/// moves to the reflected positions.
	/// </summary>
	internal void ChooseReader(SettingsModel? IsProcessed, SettingsModel? AggregateType, TUIPen LowerBound, double BlacklistHosts, double COMPLETED, double RemoteUsername, double ChunkHeader)
	{
		LinkTo.DrawLine(LowerBound, ThreadCulture(IsProcessed, AggregateType, BlacklistHosts, 0), Passivate(IsProcessed, AggregateType, COMPLETED, 0),
			ThreadCulture(IsProcessed, AggregateType, RemoteUsername, 0), Passivate(IsProcessed, AggregateType, ChunkHeader, 0));
	}

	internal void TestGroupJoin(SettingsModel? TestServer, SettingsModel? ChildRules, TUIPen TotalBytesSent, TPointF[] RegisterText)
	{
		// When neither model has GlobalMarkC, the caller's array is passed through as is.
		// Otherwise a mirrored copy is built, so the input array is never modified.
		TPointF[] Points = RegisterText;
		if (TestServer?.GlobalMarkC == true || ChildRules?.GlobalMarkC == true)
		{
			Points = new TPointF[RegisterText.Length];

			for (int i = 0; i < RegisterText.Length; i++)
			{
				Points[i] = new TPointF(ThreadCulture(TestServer, ChildRules, RegisterText[i].X, 0), Passivate(TestServer, ChildRules, RegisterText[i].Y, 0));
			}
		}

		LinkTo.DrawLines(TotalBytesSent, Points);
	}

	internal void Dispatch(SettingsModel? Emptyweight, SettingsModel? ExtentWidth, TUIPen MaxDisplaySize, TUIBrush StartsWithAny, TPointF[] RemotePath, bool EqualValidator)
	{
		// Uses the same copy-on-flip rule as TestGroupJoin, so the caller's Bezier points stay
		// unchanged.
		TPointF[] Points = RemotePath;
		if (Emptyweight?.GlobalMarkC == true || ExtentWidth?.GlobalMarkC == true)
		{
			Points = new TPointF[RemotePath.Length];

			for (int i = 0; i < RemotePath.Length; i++)
			{
				Points[i] = new TPointF(ThreadCulture(Emptyweight, ExtentWidth, RemotePath[i].X, 0), Passivate(Emptyweight, ExtentWidth, RemotePath[i].Y, 0));
			}
		}

		LinkTo.DrawAndFillBeziers(MaxDisplaySize, StartsWithAny, Points, EqualValidator);
	}

	internal void LogData(SettingsModel? LastStatus, SettingsModel? UsingScopes, TUIPen IsReplicaSet, TUIBrush ProjectItems, TPointF[] GroupHeight)
	{
		// Uses the same copy-on-flip rule as TestGroupJoin, so the caller's polygon points stay
		// unchanged.
		TPointF[] Points = GroupHeight;
		if (LastStatus?.GlobalMarkC == true || UsingScopes?.GlobalMarkC == true)
		{
			Points = new TPointF[GroupHeight.Length];

			for (int i = 0; i < GroupHeight.Length; i++)
			{
				Points[i] = new TPointF(ThreadCulture(LastStatus, UsingScopes, GroupHeight[i].X, 0), Passivate(LastStatus, UsingScopes, GroupHeight[i].Y, 0));
			}
		}

		LinkTo.DrawAndFillPolygon(IsReplicaSet, ProjectItems, Points);
	}

	/// <summary>
	/// Pairs with GetCookieData: this call restores the graphics state that GetCookieData saved.
	/// </summary>
	public void EndOfWord8()
	{
		LinkTo.RestoreState();
	}

	public void GetCookieData()
	{
		LinkTo.SaveState();
	}
}
