/*
 * ViewController holding six optional OPWrapper2 values alongside the inherited TimeoutOffset,
 * with value equality over all seven. Negative builds a new Redirect using the same SettingsModule
 * throughout: TimeoutOffset goes through EndBreakLease and each non-null field through
 * IsInDesignMode. Fields that are null stay null in the result.
 */
using System;

namespace FlexCel.Core
{
	internal class Redirect : ViewController
	{
		internal OPWrapper2 otherThingTypeStack;
		internal OPWrapper2 acTargets;
		internal OPWrapper2 otherSourcePaths;
		internal OPWrapper2 XmlValues;
		internal OPWrapper2 My;
		internal OPWrapper2 Wfs;

		/// <summary>
		/// A hash code.
		/// </summary>  
		public override int GetHashCode()
		{
			// Hashes the same seven values that Equals compares. A value hashed but not compared
			// would let equal objects hash differently.
			return EndsWithSlash.GetBlendOp(new object[] {TimeoutOffset, otherThingTypeStack, acTargets, otherSourcePaths, XmlValues, My, Wfs});
		}

		/// <summary>
		/// Tests for equality.
		/// </summary>  
		public override bool Equals(object Managed)
		{
			// A null or non-Redirect argument gives false; subclasses of Redirect pass this check.
			if (!(Managed is Redirect)) return false;
			Redirect toCompare = (Redirect)Managed;
			// Object.Equals treats two nulls as equal and otherwise defers to the field's own
			// Equals.
			if (!Object.Equals(this.TimeoutOffset, toCompare.TimeoutOffset)) return false;
			if (!Object.Equals(this.otherThingTypeStack, toCompare.otherThingTypeStack)) return false;
			if (!Object.Equals(this.acTargets, toCompare.acTargets)) return false;
			if (!Object.Equals(this.otherSourcePaths, toCompare.otherSourcePaths)) return false;
			if (!Object.Equals(this.XmlValues, toCompare.XmlValues)) return false;
			if (!Object.Equals(this.My, toCompare.My)) return false;
			if (!Object.Equals(this.Wfs, toCompare.Wfs)) return false;
			return true;
		}

		internal override ViewController Negative(SettingsModule elementLangStack)
		{
			Redirect result = new Redirect();
			// TimeoutOffset is expected to be set here, unlike the six optional fields below.
			result.TimeoutOffset = TimeoutOffset.EndBreakLease(elementLangStack);
			if (otherThingTypeStack != null) result.otherThingTypeStack = otherThingTypeStack.IsInDesignMode(elementLangStack);
			if (acTargets != null) result.acTargets = acTargets.IsInDesignMode(elementLangStack);
			if (otherSourcePaths != null) result.otherSourcePaths = otherSourcePaths.IsInDesignMode(elementLangStack);
			if (XmlValues != null) result.XmlValues = XmlValues.IsInDesignMode(elementLangStack);
			if (My != null) result.My = My.IsInDesignMode(elementLangStack);
			if (Wfs != null) result.Wfs = Wfs.IsInDesignMode(elementLangStack);
			return result;
		}
	}
}
