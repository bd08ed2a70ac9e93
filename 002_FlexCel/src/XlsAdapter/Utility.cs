/*
 * Stores six read-only values beside the base pair. SetMainQueue compares only these six, while
 * CountFrom also carries the base TheInner and Resource values into the copy.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
        internal class Utility : StubNode
		{
            internal readonly bool WithoutSuffix;
            internal readonly bool Newtable;
            internal readonly double TokenDuration;
            internal readonly int OpBytes;
            internal readonly int Unreachable;
            internal readonly int OverloadViewer;

			/// <summary>
			/// Leaves all six fields at their defaults, false and zero.
			/// </summary>
			public Utility() : base(0, 0)
			{

			}
            
            internal Utility(int GivenName, int TypeHandle, bool IsTopLevel, bool Dashes, double NLogDir, int SessionMode, int Recipients, int NestedSource)
                :base(GivenName, TypeHandle)
            {
                WithoutSuffix = IsTopLevel;
                Newtable = Dashes;
                TokenDuration = NLogDir;
                OpBytes = SessionMode;
                Unreachable = Recipients;
                OverloadViewer = NestedSource;
            }

			

			/// <summary>
			/// The base values are not compared. TokenDuration is compared with ==, so a NaN
			/// duration never matches anything, not even a copy of itself.
			/// </summary>
			public override bool SetMainQueue(StubNode ServiceTypes)
			{
				Utility np = ServiceTypes as Utility;
				if (np == null) return false;
                return (WithoutSuffix == np.WithoutSuffix &&
                    Newtable == np.Newtable &&
                    TokenDuration == np.TokenDuration &&
                    OpBytes == np.OpBytes &&
                    Unreachable == np.Unreachable &&
                    OverloadViewer == np.OverloadViewer);
			}

			public override StubNode CountFrom()
			{
                return new Utility(TheInner, Resource, WithoutSuffix, Newtable, TokenDuration, OpBytes, Unreachable, OverloadViewer);
			}
		}
}
