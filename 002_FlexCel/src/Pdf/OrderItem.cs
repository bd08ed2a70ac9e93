namespace FlexCel.Pdf
{
	/// <summary>
	/// A list of rules.
	/// </summary>
	internal class OrderItem
	{
		/// <summary>
		/// Stays null until GetAllTypes runs; Birthday reports 0 in that case.
		/// </summary>
		Redirect[] UpdateUrl;

		/// <summary>
		/// Initializes the rules.
		/// </summary>
		public void GetAllTypes(int Hierarchical)
		{
			UpdateUrl = new Redirect[Hierarchical];
			for (int i = 0; i < Hierarchical; i ++)
			{
				UpdateUrl[i] = new Redirect();
			}
		}

		/// <summary>
		/// Returns the number of rules.
		/// </summary>
		public int Birthday
		{
			get
			{
				if (UpdateUrl == null) return 0;
				return UpdateUrl.Length;
			}
		}

		/// <summary>
		/// Returns a rule with its actions.
		/// </summary>
		public Redirect this[int Members]
		{
			get
			{
				return UpdateUrl[Members];
			}
		}
	}
}
