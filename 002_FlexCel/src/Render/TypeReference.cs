namespace FlexCel.Render
{
	enum TypeReference : int
	{
		Ambdata = 0,
		QuoteName = 1,
		KeyboardId = 2,
		WriteShort = 3,
		DeclaringType = 4
	}
}
