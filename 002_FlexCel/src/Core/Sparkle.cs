/*
 * Describes a setup record, SparkleSetup, made of scalar settings and an ordered list of commands.
 * Each command is a BaseTableQuery subclass, tagged with a ShortConstant in InvLogMax by its
 * constructor. Every command type defines value equality and SetChildByRole, which returns a
 * converted copy. GetSecretKey copies a setup by copying the scalars and calling SetChildByRole on
 * each command. Commands that carry coordinates hold PosterizePixel pairs, whose EnsureChars
 * passes both SubDest halves through IsBetterMatch.
 */
using System;
using System.Collections.Generic;

using SizeInt = System.Int32;
using SizeUInt = System.Int32;
using PositionInt = System.Int32;


namespace FlexCel.Core
{
	internal class SparkleSetup
	{
		internal bool MaxAge;
		internal MyModel Locations;
		internal bool SkipCheck;
		internal SizeInt Disconnecting;
		internal SizeInt AllOperations;

		internal List<BaseTableQuery> DwFlags;

		public SparkleSetup()
		{
			DwFlags = new List<BaseTableQuery>();
		}

		public override bool Equals(object HasLayoutInfo)
		{
			SparkleSetup Editorconfig = HasLayoutInfo as SparkleSetup;
			if (Editorconfig == null) return false;

			// Scalars are checked first, then the commands pairwise in list order, so the same
			// commands in another order make the setups unequal.
			if (MaxAge != Editorconfig.MaxAge || Locations != Editorconfig.Locations || SkipCheck != Editorconfig.SkipCheck || Disconnecting != Editorconfig.Disconnecting ||
				AllOperations != Editorconfig.AllOperations) return false;

			if (DwFlags.Count != Editorconfig.DwFlags.Count) return false;
			for (int i = 0; i < DwFlags.Count; i++)
			{
				if (!Equals(DwFlags[i], Editorconfig.DwFlags[i])) return false;
			}

			return true;
		}

		public override int GetHashCode()
		{
			return Genders.UpdateValue(MaxAge, Locations,SkipCheck, Disconnecting, AllOperations, DwFlags);
		}


		public SparkleSetup GetSecretKey(CV_cookietype SetScript)
		{
			SparkleSetup Editorconfig = new SparkleSetup();
			// Scalars and Locations are assigned as they are, not converted; only the commands go
			// through SetChildByRole.
			Editorconfig.MaxAge = MaxAge;
			Editorconfig.Locations = Locations;
			Editorconfig.SkipCheck = SkipCheck;
			Editorconfig.Disconnecting = Disconnecting;
			Editorconfig.AllOperations = AllOperations;

			if (DwFlags != null)
			{
				// The copy's list starts empty from its constructor and receives one converted
				// command per source command, in the same order.
				foreach (BaseTableQuery Breakpoint in DwFlags)
				{
					Editorconfig.DwFlags.Add(Breakpoint.SetChildByRole(SetScript));
				}
			}

			return Editorconfig;
		}
	}

	internal abstract class BaseTableQuery
	{
		/// <summary>
		/// Type tag set by each subclass constructor. LineStringData.Equals compares it because its
		/// two subclasses share one class shape.
		/// </summary>
		internal ShortConstant InvLogMax;

		public abstract BaseTableQuery SetChildByRole(CV_cookietype Breakpoint);
	}

	internal class OneRowTable : BaseTableQuery
	{
		internal OneRowTable()
		{
			base.InvLogMax = ShortConstant.StringTable;
		}
		/// <summary>
		/// This command carries no data, so any two instances are equal. GetHashCode returns the
		/// same value for every instance.
		/// </summary>
		public override bool Equals(object EndRegex)
		{
			return 	EndRegex is OneRowTable;
		}

		public override int GetHashCode()
		{
			return typeof(OneRowTable).GetHashCode();
		}

		public override BaseTableQuery SetChildByRole(CV_cookietype BoolTrue)
		{
			// Holds no state to convert, so a fresh instance is returned whatever the argument.
			return new OneRowTable();
		}
	}

	internal class WebHost : BaseTableQuery
	{
		internal PosterizePixel ConfirmSend;

		internal WebHost(PosterizePixel TrueExpr)
		{
			base.InvLogMax = ShortConstant.Int64N;
			ConfirmSend = TrueExpr;
		}

		public override bool Equals(object HtmlDataSource)
		{
			WebHost Editorconfig = HtmlDataSource as WebHost;
			if (Editorconfig == null) return false;

			// Equality uses PosterizePixel's == operator, which compares both SubDest halves with
			// object.Equals.
			return (Editorconfig.ConfirmSend == ConfirmSend);
		}

		public override int GetHashCode()
		{
			return Genders.UpdateValue(ConfirmSend);
		}

		public override BaseTableQuery SetChildByRole(CV_cookietype HelloText)
		{
			return new WebHost(ConfirmSend.EnsureChars(HelloText));
		}
	}

    internal class ProdTypeB : BaseTableQuery
    {
        internal PosterizePixel CARRET;

        internal ProdTypeB(PosterizePixel TrueExpr)
        {
            base.InvLogMax = ShortConstant.RBrace;
            CARRET = TrueExpr;
        }

        public override bool Equals(object CultureName)
        {
            ProdTypeB Editorconfig = CultureName as ProdTypeB;
            if (Editorconfig == null) return false;

            return (Editorconfig.CARRET == CARRET);
        }

        public override int GetHashCode()
        {
            return Genders.UpdateValue(CARRET);
        }

        public override BaseTableQuery SetChildByRole(CV_cookietype NewOwner)
        {
            // Same conversion rule as WebHost: the single point is passed through EnsureChars.
            return new ProdTypeB(CARRET.EnsureChars(NewOwner));
        }
    }

    internal class MockVimBuffer : BaseTableQuery
    {
		internal SubDest ThisBinding;
		internal SubDest Locale;
		internal SubDest AssemblyNames;
		internal SubDest TypeUri;

		internal MockVimBuffer()
		{
			base.InvLogMax = ShortConstant.DraftOrder;
		}

		public override bool Equals(object LessValue)
		{
			MockVimBuffer Editorconfig = LessValue as MockVimBuffer;
			if (Editorconfig == null) return false;

			if (!Equals(ThisBinding, Editorconfig.ThisBinding)) return false;
			if (!Equals(Locale, Editorconfig.Locale)) return false;
			if (!Equals(AssemblyNames, Editorconfig.AssemblyNames)) return false;
			if (!Equals(TypeUri, Editorconfig.TypeUri)) return false;

			return true;
		}

		public override int GetHashCode()
		{
			return Genders.UpdateValue(ThisBinding, Locale, AssemblyNames, TypeUri);
		}

		public override BaseTableQuery SetChildByRole(CV_cookietype Conditions)
		{
			MockVimBuffer Editorconfig = new MockVimBuffer();
			// Null fields stay null; only set fields are converted.
			if (ThisBinding != null) Editorconfig.ThisBinding = ThisBinding.IsBetterMatch(Conditions);
			if (Locale != null) Editorconfig.Locale = Locale.IsBetterMatch(Conditions);
			if (AssemblyNames != null) Editorconfig.AssemblyNames = AssemblyNames.IsBetterMatch(Conditions);
			if (TypeUri != null) Editorconfig.TypeUri = TypeUri.IsBetterMatch(Conditions);
			return Editorconfig;
		}
	}

	internal abstract class LineStringData : BaseTableQuery
	{
		internal PosterizePixel[] ColumnBlob;

		internal LineStringData(PosterizePixel[] ColumnBlob)
		{
			this.ColumnBlob = ColumnBlob;
		}

		public override bool Equals(object WindowSettings)
		{
			LineStringData Editorconfig = WindowSettings as LineStringData;
			// The tag check keeps a DbiSecCon and a TypeExpression with identical points unequal,
			// since both pass the LineStringData cast. A null array equals only another null
			// array. Otherwise the lengths and each point must match, in order.
			if (Editorconfig == null || base.InvLogMax != Editorconfig.InvLogMax) return false;

			if (Editorconfig.ColumnBlob == null) return ColumnBlob == null;
			if (ColumnBlob == null) return false;
			if (ColumnBlob.Length != Editorconfig.ColumnBlob.Length) return false;
			for (int i = 0; i < ColumnBlob.Length; i++)
			{
				if (ColumnBlob[i] != Editorconfig.ColumnBlob[i]) return false;
			}
			return true;
		}


		public override int GetHashCode()
		{
			return Genders.UpdateValue(ColumnBlob);
		}

		internal LineStringData MakeText(LineStringData RawQuery, CV_cookietype Conditions)
		{
			// When the source array is null the target keeps its own array. Both subclasses pass a
			// target built with null, so the copy's array also stays null. Otherwise a new array
			// of the same length receives each point after EnsureChars: three points yield a fresh
			// three-element array.
			if (ColumnBlob != null)
			{
				RawQuery.ColumnBlob = new PosterizePixel[ColumnBlob.Length];
				for (int i = 0; i < ColumnBlob.Length; i++)
				{
					RawQuery.ColumnBlob[i] = ColumnBlob[i].EnsureChars(Conditions);
				}
			}

			return RawQuery;
		}
    }

    internal class DbiSecCon : LineStringData
    {
        internal DbiSecCon(PosterizePixel[] ColumnBlob)
            : base(ColumnBlob)
        {
            base.InvLogMax = ShortConstant.Delete3;
        }

        public override BaseTableQuery SetChildByRole(CV_cookietype VisualStyles)
        {
            // Building the target through its own constructor sets the Delete3 tag before MakeText
            // fills in the points.
            return MakeText(new DbiSecCon(null), VisualStyles);
        }
    }

    internal class TypeExpression : LineStringData
    {
        internal TypeExpression(PosterizePixel[] ColumnBlob)
            : base(ColumnBlob)
        {
            base.InvLogMax = ShortConstant.Postcode;
        }

        public override BaseTableQuery SetChildByRole(CV_cookietype Scope)
        {
            // As in DbiSecCon, the target's constructor sets the Postcode tag and MakeText
            // supplies the converted points.
            return MakeText(new TypeExpression(null), Scope);
        }
    }

    internal struct PosterizePixel
	{
		internal SubDest NameKey;
		internal SubDest ExternalHttp;

		internal PosterizePixel(SubDest NameKey, SubDest ExternalHttp)
		{
			this.NameKey = NameKey;
			this.ExternalHttp = ExternalHttp;
		}

		internal PosterizePixel EnsureChars(CV_cookietype WorkSheet)
		{
			// Starts from the default value, so a null half stays null instead of being passed to
			// IsBetterMatch.
			PosterizePixel Editorconfig = new PosterizePixel();

			if (NameKey != null) Editorconfig.NameKey = NameKey.IsBetterMatch(WorkSheet);
			if (ExternalHttp != null) Editorconfig.ExternalHttp = ExternalHttp.IsBetterMatch(WorkSheet);
			return Editorconfig;
		}

		public override bool Equals(object HtmlDataSource)
		{
			if (!(HtmlDataSource is PosterizePixel)) return false;
			// The boxed comparison unboxes and defers to ==, which keeps Equals and the operators
			// in agreement.
			return ((PosterizePixel)HtmlDataSource == this);
		}

		public static bool operator ==(PosterizePixel EqValue, PosterizePixel FirstTag)
		{
			return Equals(EqValue.NameKey, FirstTag.NameKey) && Equals(EqValue.ExternalHttp, FirstTag.ExternalHttp);
		}

		public static bool operator !=(PosterizePixel EqValue, PosterizePixel FirstTag)
		{
			return !(EqValue == FirstTag);
		}

		public override int GetHashCode()
		{
			return Genders.UpdateValue(NameKey, ExternalHttp);
		}

	}

}
