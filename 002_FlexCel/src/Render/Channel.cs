using System;
using System.Collections.Generic;
using FlexCel.Core;

#if (MONOTOUCH || ANDROID || EMBEDDED)
using FlexCel.Drawing;
#elif(WPF)
using System.Windows.Media;
#elif (WINDOWS_UWP)
#else
using System.Drawing.Drawing2D;
#endif

#if MONOTOUCH
using ColorMatrix = FlexCel.Drawing.FlxColorMatrix;
#endif


namespace FlexCel.Render
{
	#region CssFixture

internal struct CssFixture
{
	public GMailService ClusterDns;
	public TClippingStyle TestScopes;
	public TPointF[][] FieldsBuilder;

	public CssFixture(GMailService kind, TClippingStyle clippingStyle, TPointF[][] points)
	{
		this.ClusterDns = kind;
		this.TestScopes = clippingStyle;
		this.FieldsBuilder = points;
	}

	public CssFixture(GMailService kind, TClippingStyle clippingStyle, TPointF[] points) : this(kind, clippingStyle, new TPointF[][]{points}){}


	public static bool operator ==(CssFixture left, CssFixture right)
	{
		if (left.ClusterDns != right.ClusterDns) return false;
		if (left.FieldsBuilder.Length != right.FieldsBuilder.Length) return false;
		for (int i = 0; i < left.FieldsBuilder.Length; i++)
		{
			if (left.FieldsBuilder[i] != right.FieldsBuilder[i]) return false;
		}

		return true;
	}

	public static bool operator !=(CssFixture left, CssFixture right)
	{
		return !(left == right);
	}

	public override bool Equals(object obj)
	{
		if (!(obj is CssFixture)) return false;
		return (CssFixture)obj == this;
	}

	public override int GetHashCode()
	{
		object[] args = this.FieldsBuilder;
		return AudienceScope.AsGetAsync(AudienceScope.NDCTest1(args), (int)ClusterDns);
	}
}

#endregion


internal class Channel
{
	private readonly string FixedString;
	private readonly Dictionary<CssFixture, int> UsingCounts = new Dictionary<CssFixture, int>();
	private readonly List<CssFixture> Rolling = new List<CssFixture>();

	internal Channel(string prefix)
	{
		if (prefix == null) FixedString = "";
		else FixedString = prefix;
	}

	internal string FillList(CssFixture fixture)
	{
		int Order;
		if (UsingCounts.TryGetValue(fixture, out Order)) return this.AddBorder(Order);
		Rolling.Add(fixture);

		UsingCounts[fixture] = Rolling.Count;
		return this.AddBorder(Rolling.Count);
	}


	public string AddBorder(int index)
	{
		return FixedString + "clip" + index.ToString("00");
	}


	public int ValueString {get {return Rolling.Count;}}

	public CssFixture this[int index] {get{return Rolling[index];}}

}

}
