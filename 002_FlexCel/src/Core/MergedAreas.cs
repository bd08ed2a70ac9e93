/*
 * A record of flags, an EmitContext, two integers and a list of entries built from SuggestedState
 * subclasses, with value equality and a copy that passes a ComLogManager to each entry. PlainBrush
 * carries no data and all its instances are equal. JsPack wraps a TheLoadMethod, which is
 * converted when the entry is copied.
 */
using System;
using System.Collections.Generic;

namespace FlexCel.Core
{
	#region SubList
	internal class SimpleExample
	{
		internal bool Synch;
		internal EmitContext SudoRequired;
		internal bool StateNoItems;

		internal int NodePool;
		internal int PrivateString;

		internal List<SuggestedState> ExtraHigh;

		#region constructors

		public SimpleExample()
        {
            this.ExtraHigh = new List<SuggestedState>();
        }

        #endregion

        #region Overrides

		public override bool Equals(object BodyHandler)
		{

			var p = BodyHandler as SimpleExample;
			if (p == null) 
			{
				return false;
			}


			// Scalar fields are compared first, so the list is walked only when they all match.
			if (this.Synch != p.Synch || this.SudoRequired != p.SudoRequired || this.StateNoItems != p.StateNoItems || this.NodePool != p.NodePool || this.PrivateString != p.PrivateString) return false;


			// Entries must match in count and order; object.Equals hands each pair to the
			// subclass's own Equals.
			if (this.ExtraHigh.Count != p.ExtraHigh.Count) return false;

			for (int i = 0; i < this.ExtraHigh.Count; i= checked(i+1))
			{
				if (!object.Equals(this.ExtraHigh[i], p.ExtraHigh[i])) return false;
			}

			return true;
		}

		public override int GetHashCode()
		{
			// The hash includes the list count rather than the list object, so equal instances
			// hash alike.
			return AudienceScope.NDCTest1(new object[] { this.Synch, this.SudoRequired, this.StateNoItems, this.NodePool, this.PrivateString, this.ExtraHigh.Count });
		}
		#endregion

		/// <summary>
		/// The copy keeps the scalar fields and replaces each entry with its Compensate result for
		/// SampleSize; a null list leaves the copy's list empty.
		/// </summary>
		public SimpleExample CompareAge(ComLogManager SampleSize)
		{
			SimpleExample Result = new SimpleExample();
			Result.Synch = this.Synch;
			Result.SudoRequired = this.SudoRequired;
			Result.StateNoItems = this.StateNoItems;
			Result.NodePool = this.NodePool;
			Result.PrivateString = this.PrivateString;

			if (this.ExtraHigh != null)
			{
				foreach (var d in this.ExtraHigh)
				{
					Result.ExtraHigh.Add(d.Compensate(SampleSize));
				}
			}

			return Result;
		}
	}

	internal abstract class SuggestedState
	{
		/// <summary>
		/// Kind tag set by each subclass constructor: Client for PlainBrush, MdFinal for JsPack.
		/// </summary>
		internal GeoClass UnaryMinus;
		#region Abstract Members

		/// <summary>
		/// Returns a new entry adjusted for the given ComLogManager.
		/// </summary>
		public abstract SuggestedState Compensate(ComLogManager IsGeneric);


		#endregion

	}

	internal class PlainBrush : SuggestedState
	{
		#region Constructors

		internal PlainBrush()
		{
			this.UnaryMinus = GeoClass.Client;
		}

		#endregion

		#region Overrides

		public override bool Equals(object RememberMe)
		{
			return RememberMe is PlainBrush;
		}

		public override int GetHashCode()
		{
			// All PlainBrush values compare equal, so they share one hash code.
			return typeof(PlainBrush).GetHashCode();
		}

		#endregion

		/// <summary>
		/// Metrics is ignored, since there is no data to adjust.
		/// </summary>
		public override SuggestedState Compensate(ComLogManager Metrics)
		{
			return new PlainBrush();
		}
	}

	internal class JsPack : SuggestedState
	{
		internal TheLoadMethod Language;

		#region constructors

		internal JsPack (TheLoadMethod ScrollOffset)
		{
			this.UnaryMinus = GeoClass.MdFinal;
			this.Language = ScrollOffset;
		}

		#endregion

		#region Overrides

		public override bool Equals(object Compiler)
		{
			var p = Compiler as JsPack;
			if (p == null)
			{
				return false;
			}
			return p.Language == Language;
		}

		public override int GetHashCode()
		{
			return AudienceScope.NDCTest1(new object[] { Language });
		}

		#endregion

		public override SuggestedState Compensate(ComLogManager TypeParsers)
		{
			// Language is converted through ToColorBgra with the given ComLogManager instead of
			// being shared with the copy.
			return new JsPack(this.Language.ToColorBgra( TypeParsers));
		}
	}

	#endregion

}
