/*
 * ListLayoutAuto, a PluginFixture, copies itself by running the inherited TestOneBoolean step,
 * then its two numbers, then each item of CharsAll. LeafVFTPath, a Widget1 built with the Bubble
 * chart type, follows the same pattern as Employee around a lazily created
 * GdkExtensions<TCondFmtTemplate>. Its count, add, remove and index overrides all act on that
 * list.
 */
namespace FlexCel.XlsAdapter
{
	#region Used Types
	





	#endregion
	internal class ListLayoutAuto: PluginFixture
	{
		internal double EmptyTypes = 1.5;
		internal double TcpEndpoint = default(double);
		/// <summary>
		/// The list is readonly and created with the object, so the copy fills its own new list
		/// instead of taking this one.
		/// </summary>
		internal readonly System.Collections.Generic.List<FlexCel.Core.TObjectProperties> CharsAll = new System.Collections.Generic.List<FlexCel.Core.TObjectProperties>();
		public ListLayoutAuto SwapSides()
		{
			ListLayoutAuto Clone = new ListLayoutAuto();
			this.TestOneBoolean(Clone);
			Clone.EmptyTypes = this.EmptyTypes;
			Clone.TcpEndpoint = this.TcpEndpoint;
			if(this.CharsAll != null)
			{
				for(int i1 = 0; i1 < this.CharsAll.Count; i1++)
				{
					// Each item is cloned in order, so with three items the copy holds three
					// separate TObjectProperties at positions 0 to 2.
					Clone.CharsAll.Add((FlexCel.Core.TObjectProperties)this.CharsAll[i1].Clone());
				}
			}
			return Clone;
		}
		public override JsonReader DetermineTopc() => this.SwapSides();
	}

	internal class LeafVFTPath: Widget1
	{
		/// <summary>
		/// AllSpecInt starts at 1.
		/// </summary>
		internal double AllSpecInt = 1;
		internal bool TopMargin = false;
		internal GdkExtensions<TCondFmtTemplate> Softness = null;
		internal bool FauxPassword = default(bool);
		internal bool ViewName = false;
		internal ClientStrings DateOfBirthRow = null;
		/// <summary>
		/// Bubble is fixed here and passed to the Widget1 base for every instance, copies included.
		/// </summary>
		public LeafVFTPath(): base(FlexCel.Core.TChartType.Bubble)
		{
		}
		public LeafVFTPath CompareScalar()
		{
			LeafVFTPath Clone = new LeafVFTPath();
			// Base state is handled by the inherited ReadByName before this class's own fields are
			// assigned.
			this.ReadByName(Clone);
			Clone.TopMargin = this.TopMargin;
			if(this.Softness != null)
			{
				Clone.Softness = this.Softness.AddNullType();
			}
			Clone.FauxPassword = this.FauxPassword;
			Clone.AllSpecInt = this.AllSpecInt;
			Clone.ViewName = this.ViewName;
			// DateOfBirthRow is a shared reference, so both instances use one ClientStrings
			// object.
			Clone.DateOfBirthRow = this.DateOfBirthRow;
			return Clone;
		}
		public override JsonReader DetermineTopc() => this.CompareScalar();
		public override int AutoShow()
		{
			// An uncreated list counts as 0 entries.
			if(this.Softness == null)
				return (int)0;
			return this.Softness.LocalInstance;
		}
		public override void LoadCljScript()
		{
			if(this.Softness == null)
				this.Softness = new GdkExtensions<TCondFmtTemplate>();
			this.Softness.GetUserTest(new TCondFmtTemplate());
		}
		public override void StoreKey(int TokenIssuer)
		{
			// With LocalInstance 2, an index of 1 calls DetectLoops(1), while an index of 2 is
			// ignored.
			if(this.Softness != null && this.Softness.LocalInstance > TokenIssuer)
				this.Softness.DetectLoops(TokenIssuer);
		}
		/// <summary>
		/// Returns the Softness entry at the given position.
		/// </summary>
		public override GuidGenerator IsElement(int HasFields) => this.Softness[HasFields];
	}
}
