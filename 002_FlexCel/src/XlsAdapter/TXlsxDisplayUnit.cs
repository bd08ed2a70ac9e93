namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// The built-in display unit of a chart value axis (builtInUnit), or none when the axis has a custom unit
	/// (custUnit), under the names the chart reader and writer use. Unknown names read as none.
	/// </summary>
	internal enum TXlsxDisplayUnit
	{
		/// <summary>No built-in unit: the custom unit applies.</summary>
		none = 0,
		hundreds,
		thousands,
		tenThousands,
		hundredThousands,
		millions,
		tenMillions,
		hundredMillions,
		billions,
		trillions,

		Ryo = none,
		a0d288928077a4bdd81f2f0847e01eb89 = hundreds,
		ba46e830d4be8416fabf243eaaf88fc9a = thousands,
		ya1cd2a8e416d4543b9b965f713079a1a = tenThousands,
		m1d76b2fc01f548c082c3dbf0c4e97194 = hundredThousands,
		l43816a6fe0ab47048948967845c6723f = millions,
		fa6cd81b5eff04a6dbbe3d7045507b13d = tenMillions,
		u2b7ed0e16079454bae777eb398c6efa4 = hundredMillions,
		y24541f32432f41d38eb5cdd3121348e4 = billions,
		k3f3625c50a754db28f3e5bdece2b444b = trillions,
	}
}
