/*
 * Holds fifteen values, all set by the constructor. Parameter order differs from field order. The
 * eighth, ninth and tenth arguments are the size, the point and the rectangle, in that order,
 * while the fields list the size, the rectangle and then the point. Positional calls must
 * therefore follow the parameter list, not the field list. Nothing here checks or changes the
 * values.
 */
using System.Drawing.Imaging;

using FlexCel.Core;

using System.Drawing.Drawing2D;

namespace FlexCel.Render
{
    class ThingTwo
    {
        internal int Fragments;
        internal int Invoke;
        internal int EqualityRole;
        internal int BlendColor;
        internal string MaxBlobSize;
        internal bool TrueStatement;
        internal int MetaRead;
        internal TUISize DataScopeUris;
        internal TUIRectangle CanonicalXri;
        internal TPointF BackGc;
        internal string ConverterList;
        internal string Localhost;
        internal int Projections;
        internal THtmlImageFormat Snapshots;
        internal string Ambdata;
        
        internal ThingTwo(int ResultType, int NextActionTime, int TabStrip, int FileExtension, string IdProperty, bool AnotherThing, int RParToken, TUISize EmptyTemplate, TPointF IsInUpdate, TUIRectangle CurrentManager, string IsEditable, string ForumId, int HasNestedTypes, THtmlImageFormat IsGetter, string IsCheckable)
        {
            this.Fragments = ResultType;
            this.Invoke = NextActionTime;
            this.EqualityRole = TabStrip;
            this.BlendColor = FileExtension;
            this.MaxBlobSize = IdProperty;
            this.TrueStatement = AnotherThing;
            this.MetaRead = RParToken;
            this.DataScopeUris = EmptyTemplate;
            this.CanonicalXri = CurrentManager;
            this.BackGc = IsInUpdate;
            this.ConverterList = IsEditable;
            this.Localhost = ForumId;
            this.Projections = HasNestedTypes;
            this.Snapshots = IsGetter;
            this.Ambdata = IsCheckable;
        }
    }
}
