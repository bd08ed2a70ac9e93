#if (WPF)
#endif

#pragma warning disable 0219

namespace FlexCel.Core
{
	/// <summary>
	/// Holds a pair of integer values.
	/// </summary>
	internal struct VALUETYPE
    { 
        internal int LineEnd; 
        internal int C0Table; 

        internal VALUETYPE(int Regular, int ThreeSection)
        {
            LineEnd = Regular;
            C0Table = ThreeSection;
        }

        internal bool MergeTypes(int Counter4, int BaseIdentifier)
        {
            return LineEnd == Counter4 && C0Table == BaseIdentifier;
        }

        internal bool OnStop()
        {
            return LineEnd <= 0 || C0Table <= 0;
        }

        public override bool Equals(object ActionMethod)
        {
            return ActionMethod is VALUETYPE && this == (VALUETYPE)ActionMethod;
        }

        public static bool operator ==(VALUETYPE PeopleList, VALUETYPE RestCMD)
        {
            return PeopleList.LineEnd == RestCMD.LineEnd && PeopleList.C0Table == RestCMD.C0Table;
        }

        public static bool operator !=(VALUETYPE PeopleList, VALUETYPE RestCMD)
        {
            return PeopleList.LineEnd != RestCMD.LineEnd || PeopleList.C0Table != RestCMD.C0Table;
        }
        
        public override int GetHashCode()
        {
            return PolygonData.SetUpProvider(new int[] { LineEnd, C0Table });
        }
	}
}
