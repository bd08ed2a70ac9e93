/*
 * Gives each key a name that no other key holds, and keeps a flag for each key. MakeJsonPut and
 * EndpointFor return the stored name when the key is already known. Otherwise MakeJsonPut uses the
 * requested name unless another key holds it, in which case EndpointFor builds a numbered one.
 */
#region Using directives

using System.Collections.Generic;
using System.Globalization;
using FlexCel.Core;

#endregion

namespace FlexCel.XlsAdapter
{
	internal class NullExpression
	{
		private readonly Dictionary<string, NormHiLoKey> DeclaredOnly = new Dictionary<string, NormHiLoKey>();

		/// <summary>
		/// Suffix counter shared by every EndpointFor call and never reset.
		/// </summary>
		private int PercentSign = 0;

		internal string MakeJsonPut(string ContainerType, string TokenEndpoint, string NeedTime, bool IsInitOnly)
		{
			NormHiLoKey nh;
			if (DeclaredOnly.TryGetValue(TokenEndpoint, out nh))
			{
				// The flag is only ever raised, never cleared.
				if (IsInitOnly) nh.Committed2 = IsInitOnly;
				return nh.PluginsPath;
			}

			foreach (var ss in DeclaredOnly.Values)
			{
				// The requested name already belongs to another key, so a numbered name is
				// generated.
				if (ss.PluginsPath == NeedTime) return EndpointFor(ContainerType, TokenEndpoint, IsInitOnly);
			}

			DeclaredOnly.Add(TokenEndpoint, new NormHiLoKey(NeedTime, IsInitOnly));
			return NeedTime;

		}

		internal bool TestTwoMaxKeys(string Answers)
		{
			NormHiLoKey nh;
			if (DeclaredOnly.TryGetValue(Answers, out nh)) return nh.Committed2;
			return false;
		}

		private bool NameTaken(string Name)
		{
			foreach (var ss in DeclaredOnly.Values)
			{
				if (ss.PluginsPath == Name) return true;
			}
			return false;
		}

		internal string EndpointFor(string IsBsonNull, string CreationTime, bool ContentToShow)
		{
			NormHiLoKey nh;
			if (DeclaredOnly.TryGetValue(CreationTime, out nh))
			{
				if (ContentToShow) nh.Committed2 = ContentToShow;
				return nh.PluginsPath;
			}

			// With prefix "N" and the counter at 0, this tries "N1", then "N2" if "N1" is taken.
			// Once the counter reaches int.MaxValue it throws an internal error.
			while (PercentSign < int.MaxValue)
			{
				PercentSign = checked(PercentSign + 1);

				string LegacyNodeCache = IsBsonNull + PercentSign.ToString(CultureInfo.InvariantCulture);

				if (!NameTaken(LegacyNodeCache))
				{
					DeclaredOnly.Add(CreationTime, new NormHiLoKey(LegacyNodeCache, ContentToShow));
					return LegacyNodeCache;
				}

			}

			FlxMessages.ThrowException(FlxErr.ErrInternal);
			return "";

		}
	}
}
