namespace FlexCel.Core
{
	/// <summary>
	/// Handler of the event that asks for the password of an encrypted file.
	/// </summary>
	public delegate void OnPasswordEventHandler(OnPasswordEventArgs e);
}
