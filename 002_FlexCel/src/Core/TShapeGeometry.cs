using System;
using System.Collections.Generic;
#if MONOMAC || XAMARINMAC
using nfloat = System.Runtime.InteropServices.NFloat;
#if (MONOMAC && !XAMARINMAC)
using NativeFont = AppKit.NSFont;
#else
using NativeFont = UIKit.UIFont;
#endif
#elif XAMARIN || __ANDROID__
	using nfloat = System.Single;
#else
	using nfloat = System.Double;
#endif

namespace FlexCel.Core
{
#pragma warning disable 1591
	internal class TShapeGeometry
	{
		
		private readonly string VerdanaTemplate;
		internal readonly BundleObject AnalyzedEvent;
		internal readonly BundleObject FloorTypeName;
		internal readonly SpecialOpCode Fwdref;
		internal readonly RefValueExpr UMINUS;
		internal NameModel LayoutDvorak;
		internal readonly NilExpr Serialized;

		public TShapeGeometry(string file)
		{
			VerdanaTemplate = file;
			AnalyzedEvent = new BundleObject();
			FloorTypeName = new BundleObject();
			Fwdref = new SpecialOpCode();
			UMINUS = new RefValueExpr();
			Serialized = new NilExpr();
		}

		public string FileName
		{
			get {return VerdanaTemplate;}
		}

		/// <summary>
		/// The name of the preset geometry this one is (or is made from); empty for a custom geometry.
		/// </summary>
		internal string PresetName
		{
			get {return VerdanaTemplate;}
		}

		/// <summary>
		/// The preset name, as <see cref="PresetName"/>.
		/// </summary>
		internal string f732faf3762d94ee1a45813933b77f590
		{
			get {return VerdanaTemplate;}
		}

		internal bool PushObject(string fileName, bool lockFile, out TFChunkManager locked)
		{
			locked = FloorTypeName.BadRequest(fileName);
			if (locked != null)
				return true;
			locked = AnalyzedEvent.BadRequest(fileName);
			if (locked != null)
				return true;

			if (lockFile)
			{
				if (Wrapper2.MovePointRight(fileName, out locked))
					return true;					
			}

			locked = null;
			return false;
		}

		internal TShapeGeometry Enumerate()
		{
			return ShowStats(AnalyzedEvent);
		}

		internal TShapeGeometry ShowStats(BundleObject folders)
		{
			TShapeGeometry result = new TShapeGeometry(FileName);

			foreach (TFChunkManager s1 in AnalyzedEvent)
			{
				TFChunkManager managedS = s1;
				if (!Object.ReferenceEquals(AnalyzedEvent, folders))
				{
					TFChunkManager cSprO = GetRoutes(folders, s1.MinSpin);
					if (cSprO != null)
						managedS = cSprO;
				}

				result.AnalyzedEvent.CreateModel(managedS.UnsetPrelight(result));
			}
			foreach (TFChunkManager s2 in FloorTypeName)
			{
				result.FloorTypeName.CreateModel(new TFChunkManager(s2.MinSpin, s2.HashLock.TestEditBlue(result))); // a guide may be named again (gear6's a1): a copy of its own, not the earlier one
			}
			foreach (MvxWpfColor m1 in Fwdref)
			{
				result.Fwdref.Add(m1.ClearBundles(result));
			}
			foreach (ServiceHelper u in UMINUS)
			{
				result.UMINUS.Add(u.GetIsComplete(result));
			}

			if (LayoutDvorak != null)
				result.LayoutDvorak = LayoutDvorak.AdjustBy(result);
			
			foreach (Sorted s6 in Serialized)
			{
				result.Serialized.Add(s6.EndOfLine(result));
				
			}
			return result;
		}

		private static TFChunkManager GetRoutes(BundleObject folders, string cPaletteString)
		{
			if (cPaletteString == null)
				return null;

			foreach (TFChunkManager icon4 in folders)
			{
				if (icon4.MinSpin == cPaletteString)
					return icon4;
			}
			return null;
		}


		public override bool Equals(object obj)
		{
			TShapeGeometry rNode = obj as TShapeGeometry;
			if (rNode == null)
				return false;

			return Equals(AnalyzedEvent, rNode.AnalyzedEvent)
				&& Equals(FloorTypeName, rNode.FloorTypeName)
				&& Equals(Fwdref, rNode.Fwdref)
				&& Equals(UMINUS, rNode.UMINUS)
				&& Equals(LayoutDvorak, rNode.LayoutDvorak)
				&& Equals(Serialized, rNode.Serialized)
			;
		}

		public override int GetHashCode()
		{
			return HashCombiner.ValidateFloat(VerdanaTemplate, Serialized);
		}
	}

	internal class NilExpr: List<Sorted>
	{
		public override bool Equals(object obj)
		{
			NilExpr r = obj as NilExpr;
			if (r == null)
				return false;

			if (r.Count != Count)
				return false;

			for (int i = 0; i < Count; i++)
			{
				if (!Equals(this[i], r[i]))
					return false;
			}
			return true;
		}

		public override int GetHashCode()
		{
			// Hashes the paths in order, so lists that are equal path by path hash alike.
			return HashCombiner.ValidateFloat(ToArray());
		}
	}

	internal class InputNode: FromUnixTime
	{
		internal InputNode()
		{
			AllFactories = WagePerson.RetryOperation;
		}

		public override bool Equals(object obj)
		{
			return (obj as InputNode) != null;
		}

		public override int GetHashCode()
		{
			// All InputNode values compare equal, so they share one hash code.
			return typeof(InputNode).GetHashCode();
		}

		public override FromUnixTime CreateTraceLog(TShapeGeometry result)
		{
			return new InputNode();
		}
	}

	internal class RegexConverter: FromUnixTime
	{
		internal KeywordEntry DefaultCharSet;

		internal RegexConverter(KeywordEntry defaultCharset)
		{
			AllFactories = WagePerson.ContactName;
			DefaultCharSet = defaultCharset;
		}

		public override bool Equals(object obj)
		{
			RegexConverter r = obj as RegexConverter;
			if (r == null)
				return false;

			return r.DefaultCharSet == DefaultCharSet;
		}

		public override int GetHashCode()
		{
			return HashCombiner.ValidateFloat(DefaultCharSet);
		}

		public override FromUnixTime CreateTraceLog(TShapeGeometry result)
		{
			return new RegexConverter(DefaultCharSet.TestMinutes(result));
		}
	}

	internal class ReaderChain: FromUnixTime
	{
		internal KeywordEntry FlagStatic;

		internal ReaderChain(KeywordEntry flags)
		{
			AllFactories = WagePerson.TokenSource;
			FlagStatic = flags;
		}

		public override bool Equals(object obj)
		{
			ReaderChain r = obj as ReaderChain;
			if (r == null)
				return false;

			return r.FlagStatic == FlagStatic;
		}

		public override int GetHashCode()
		{
			return HashCombiner.ValidateFloat(FlagStatic);
		}

		public override FromUnixTime CreateTraceLog(TShapeGeometry result)
		{
			return new ReaderChain(FlagStatic.TestMinutes(result));
		}
	}

	internal class LeafManaged : FromUnixTime
	{
		internal TFChunkManager ReadShort;
		internal TFChunkManager CachePath;
		internal TFChunkManager PostButton;
		internal TFChunkManager DELETE;

		internal LeafManaged()
        {
			AllFactories = WagePerson.LoopLocals;
        }

		public override bool Equals(object obj)
		{
			LeafManaged r = obj as LeafManaged;
			if (r == null)
				return false;

			if (!Equals(ReadShort, r.ReadShort))
				return false;
			if (!Equals(CachePath, r.CachePath))
				return false;
			if (!Equals(PostButton, r.PostButton))
				return false;
			if (!Equals(DELETE, r.DELETE))
				return false;
			return true;
		}

		public override int GetHashCode()
		{
			return HashCombiner.ValidateFloat(ReadShort, CachePath, PostButton, DELETE);
		}

		public override FromUnixTime CreateTraceLog(TShapeGeometry result)
		{
            LeafManaged r = new LeafManaged();
			if (ReadShort != null)
				r.ReadShort = ReadShort.UnsetPrelight(result);
			if (CachePath != null)
				r.CachePath = CachePath.UnsetPrelight(result);
			if (PostButton != null)
				r.PostButton = PostButton.UnsetPrelight(result);
			if (DELETE != null)
				r.DELETE = DELETE.UnsetPrelight(result);
			return r;
		}
	}

	internal abstract class Scanbeam: FromUnixTime
	{
		internal KeywordEntry[] AclMetaRead;

		internal Scanbeam(KeywordEntry[] capabilities)
		{
			AclMetaRead = capabilities;
		}

		public override bool Equals(object obj)
		{
			Scanbeam r = obj as Scanbeam;
			if (r == null || AllFactories != r.AllFactories)
				return false;

			if (r.AclMetaRead == null)
				return AclMetaRead == null;

			if (AclMetaRead == null)
				return false;

			if (AclMetaRead.Length != r.AclMetaRead.Length)
				return false;

			for (int i = 0; i < AclMetaRead.Length; i ++)
			{
				if (AclMetaRead[i] != r.AclMetaRead[i])
					return false;
			}
			return true;
		}

		public override int GetHashCode()
		{
			return HashCombiner.ValidateFloat(AclMetaRead);
		}

		internal Scanbeam SetLastResort(Scanbeam r, TShapeGeometry result)
		{
			if (AclMetaRead != null)
			{
				r.AclMetaRead = new KeywordEntry[AclMetaRead.Length];
				for (int i = 0; i < AclMetaRead.Length; i++)
					r.AclMetaRead[i] = AclMetaRead[i].TestMinutes(result);
			}

			return r;
		}
	}

	internal class PushNegation: Scanbeam
	{
		internal PushNegation(KeywordEntry[] w): base(w)
		{
			AllFactories = WagePerson.ServerInfo;
		}

		public override FromUnixTime CreateTraceLog(TShapeGeometry result)
		{
            return SetLastResort(new PushNegation(null), result);
		}
	}

	internal class ServiceAdded: Scanbeam
	{
		internal ServiceAdded(KeywordEntry[] l): base(l)
		{
			AllFactories =  WagePerson.DefaultContent;
		}

		public override FromUnixTime CreateTraceLog(TShapeGeometry result)
		{
            return SetLastResort(new ServiceAdded(null), result);
		}
	}
}
