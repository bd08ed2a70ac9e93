/*
 * Describes one graphics state entry for an alpha value and a token, optionally with a mask
 * drawing. GetHistory writes the state name followed by the gs operator, and IsRLine writes the
 * name with a reference to the state's object. OnPoolDisposed writes that object and, when a
 * drawing exists, a mask form object after it. CompareTo lets equal states share a single entry.
 */
using System;


namespace FlexCel.Pdf
{
	/// <summary>
	/// The idea of this class is to generate a shadding entry for a certain blending mode.
	/// </summary>
	internal class SanityCheck2: IComparable
	{
		private int IgnoreList;
		private int MaxCopyTime;

		private ClassWithTitle SavedStates;
		private string MachineHash;
		private int BloggerTab;
		private int Authorizor;
		private TPdfToken Sources;

		public SanityCheck2(int BlendModeIdentifier, int Alpha1, TPdfToken BlendMode, ClassWithTitle s, string currentTransformationMatrix)
		{
			this.IgnoreList = BlendModeIdentifier;
			this.Authorizor = Alpha1;
			this.Sources = BlendMode;
			this.SavedStates = s;
			this.MachineHash = currentTransformationMatrix;
		}


		public void GetHistory(DockContainer Buffer)
		{
			Choice.BuildRoute(Buffer, HasGetHashCode + " " + TPdfTokens.GetString(TPdfToken.Commandgs));
		}


		public void IsRLine(DockContainer Buffer, DatabaseSchema DS)
		{
			Choice.GetValueAsLong(Buffer, HasGetHashCode + " ");

			// The object id is drawn only once. OnPoolDisposed writes the object under
			// MaxCopyTime, which only this method assigns, so it relies on IsRLine having run
			// first.
			if (MaxCopyTime <= 0) MaxCopyTime = DS.ToRoute();
			Notify.TestFalse(Buffer, MaxCopyTime);
		}


		public string HasGetHashCode { get { return TPdfTokens.GetString(TPdfToken.GStatePrefix) + IgnoreList.ToString(System.Globalization.CultureInfo.InvariantCulture); } }

		public void OnPoolDisposed(DockContainer Buffer, DatabaseSchema DS)
		{
			Notify.IsPathRooted(DS, Buffer, MaxCopyTime);
			Utilities.ArglistCall(Buffer);
			Utilities.FromRgbColor(Buffer, TPdfToken.TypeName, TPdfToken.ExtGStateName);

			// The Sources token is the key, and alpha is scaled from 0–255 to 0–1; an Authorizor
			// of 128 gives 128/255 ≈ 0.502.
			Utilities.HasExtension(Buffer, Sources, StubBehavior.TestRegex(Authorizor / 255.0));

			if (SavedStates.Drawing != null)
			{
				// A fresh id is taken for the mask form on each call. The mask dictionary's G
				// entry references it.
				BloggerTab = DS.ToRoute();
				Choice.BuildRoute(Buffer, TPdfTokens.GetString(TPdfToken.SMaskName));
				Utilities.ArglistCall(Buffer);
				Utilities.FromRgbColor(Buffer, TPdfToken.TypeName,TPdfToken.MaskName); 
				Utilities.FromRgbColor(Buffer, TPdfToken.SName, TPdfToken.AlphaName);
				Choice.GetValueAsLong(Buffer, TPdfTokens.GetString(TPdfToken.GName) + " ");
				Notify.TestFalse(Buffer, BloggerTab);
				// Closes the inner mask dictionary; the next call closes the state dictionary.
				Utilities.GetAssetUrls(Buffer);
			}
			Utilities.GetAssetUrls(Buffer);
			Notify.PassThruArray(Buffer);

			// The mask form is written only after the state object is closed, because objects
			// cannot nest.
			if (SavedStates.Drawing != null)
			{
				AssertField(Buffer, DS);
			}
		}

		
		public void AssertField(DockContainer Buffer, DatabaseSchema DS)
		{ 
			Notify.IsPathRooted(DS, Buffer, BloggerTab);
			Utilities.ArglistCall(Buffer);
			// Length is taken from the drawing string's character count.
			Utilities.ForwardChar2(Buffer, TPdfToken.LengthName, SavedStates.Drawing.Length);
			Utilities.FromRgbColor(Buffer, TPdfToken.TypeName, TPdfToken.XObjectName);
			Utilities.FromRgbColor(Buffer, TPdfToken.SubtypeName, TPdfToken.FormName);
			Utilities.HasExtension(Buffer, TPdfToken.BBoxName, MachineHash);	
	
			Choice.BuildRoute(Buffer, TPdfTokens.GetString(TPdfToken.GroupName));
			Utilities.ArglistCall(Buffer);
			Utilities.FromRgbColor(Buffer, TPdfToken.SName, TPdfToken.TransparencyName);
			Utilities.GetAssetUrls(Buffer);			
		

			// A Resources dictionary is written only when NonScheduled is set, holding the text it
			// returns.
			if (SavedStates.NonScheduled != null)
			{
				Choice.BuildRoute(Buffer, TPdfTokens.GetString(TPdfToken.ResourcesName));
				Utilities.ArglistCall(Buffer);
				Choice.GetValueAsLong(Buffer, SavedStates.NonScheduled(Buffer, DS));
				Utilities.GetAssetUrls(Buffer);
			}		
			
			Utilities.GetAssetUrls(Buffer);
			BlockingQueue.MakePinnedType(Buffer);
			Choice.GetValueAsLong(Buffer, SavedStates.Drawing);
			BlockingQueue.ReadToEnd(Buffer);
			Notify.PassThruArray(Buffer);
		}
	

		#region IComparable Members

		/// <summary>
		/// Equal states share one entry; ordering is by alpha, then blend mode, then mask drawing, then bounding box.
		/// The identifier is not compared.
		/// </summary>
		public int CompareTo(object obj)
		{
			SanityCheck2 r = obj as SanityCheck2;
			// A null or foreign object sorts before this one.
			if (r == null) return -1;

			int a;

            a = Authorizor.CompareTo(r.Authorizor);
            if (a != 0) return a;

            a = Sources.CompareTo(r.Sources);
            if (a != 0) return a;

			// Ordinal comparison; a null drawing sorts before any non-null drawing.
			a = String.Compare(SavedStates.Drawing, r.SavedStates.Drawing, StringComparison.Ordinal);
			if (a != 0) return a;
			a = String.Compare(MachineHash, r.MachineHash, StringComparison.Ordinal);
			if (a != 0) return a;

			return 0;
		}

		#endregion
	}
}
