namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// The style of a scatter chart group (scatterStyle), under the names the chart reader and writer use. A missing
	/// or unknown style reads as marker, the style a new scatter group (MethodFactory) starts with.
	/// </summary>
	internal enum OPWrapper2
	{
		/// <summary>"none".</summary>
		yddb2e0436b714e69a1e44ee7216ca033,
		/// <summary>"line".</summary>
		vf9b29665bbe04191969bb4c355565ea8,
		/// <summary>"lineMarker".</summary>
		q8c4b6eedff2d458fac912a7e6355075a,
		/// <summary>"marker".</summary>
		i8b341268006e4c39905676c75cb67b95,
		/// <summary>"smooth".</summary>
		j9e85d18662d842a3b6e282349a17f2e6,
		/// <summary>"smoothMarker".</summary>
		k0fa6a310311d46cd8ca4fb9d7bdb3080,
	}
}
