/*
 * Describes one sheet element and builds its struct tag. Content regions register their object id
 * ranges through EqualsAny. An optional FakeProjection, created only when OAuthAuthText is
 * positive, adds children of its own. CheckAll then writes the tag with the sheet-type name and
 * all child ids. SensorType tells callers whether GetQueryOrForm and Shorthand have a
 * FakeProjection to work with.
 */
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Pdf
	{
	internal class OrderSeats
		{
		public System.Collections.Generic.List<EditActions> CoreOutput = new System.Collections.Generic.List<EditActions>();
		public readonly int Locality;
		private readonly FakeProjection Simple;

		private readonly TSheetType Postcode;

		internal OrderSeats(int ThrowException, int OAuthAuthText, int IsBound, int ItemsAdded, int NotOrdered, bool Employer, TSheetType IsSynchronized)
		{
			Locality = ThrowException;

			Postcode = IsSynchronized;

			if (OAuthAuthText > 0)
			{
				Simple = new FakeProjection(OAuthAuthText, IsBound, ItemsAdded, NotOrdered, Employer);
			}
		}

		internal void EqualsAny(EditActions TimeHours)
		{
			CoreOutput.Add(TimeHours);
		}

		internal void CheckAll(int ListenPrefixes, IPdfTagger OnExpression)
		{
			if (Simple != null)
			{
				Simple.IsEmpty(Locality, OnExpression);
			}

			// AlterChain is an iterator, so child ids are read from CoreOutput only as
			// AddStructTag enumerates them.
			OnExpression.AddStructTag(Locality, ListenPrefixes, AlterChain(), TimeInsert(), null);
		}

		private string TimeInsert()
		{
			switch (Postcode)
			{
				case TSheetType.Chart:
					return "Chartsheet";
				case TSheetType.Dialog:
					return "Dialogsheet";
				case TSheetType.Macro:
					return "Macrosheet";
				default:
				case TSheetType.Other:
					return "Worksheet";
			}
		}

		/// <summary>
		/// Yields Simple.NotAllowed ids starting at Simple.Filename, then each range in order; for
		/// example, EditActions(40, 3) yields 40, 41, 42.
		/// </summary>
		private IEnumerable<int> AlterChain()
		{
			if (Simple != null)
			{
				for (int i = 0; i < Simple.NotAllowed; i++)
				{
					yield return Simple.Filename + i;
				}
			}

			for (int i = 0; i < CoreOutput.Count; i++)
			{
				for (int j = 0; j < CoreOutput[i].EventStream; j++)
				{
					yield return CoreOutput[i].TypeResolver + j;
				}
			}
		}

		/// <summary>
		/// Throws NullReferenceException when there is no FakeProjection; GetEventArgs.SendDelete
		/// checks SensorType before calling it.
		/// </summary>
		internal int GetQueryOrForm()
		{
			return Simple.IsConfirmed;
		}

		internal void Shorthand(int ReturnLabel, int ToolbarIcon, int IsNonVariant)
		{
			if (IsNonVariant == 0 || Simple == null) return;
			Simple.SwitchOut(ReturnLabel, ToolbarIcon, IsNonVariant);
		}

		public bool SensorType
		{
			get
			{
				return Simple != null;
			}
		}
		}

	internal struct EditActions
		{
		public readonly int TypeResolver;
		public readonly int EventStream;

		public EditActions(int FullSystemPath, int MaxVersion)
			{
			TypeResolver = FullSystemPath;
			EventStream = MaxVersion;
			}
		}
	}
