using FlexCel.Core;

namespace FlexCel.Render
{
    #region struct GacEntry

    /// <summary>
    /// One definition: the outer element plus its child elements. It is used as a dictionary key
    /// for de-duplication, so == and GetHashCode must stay consistent.
    /// </summary>
    internal struct GacEntry
    {
        public SimpleName External;
        public SimpleName[] TargetRole;

        #region Overloaded Operators
        /// <summary>
        /// Returns true if the GacEntry instances are equal. 
        /// </summary>
        /// <param name="T1">The GacEntry to compare.</param>
        /// <param name="T2">The other GacEntry to compare.</param>
        public static bool operator ==(GacEntry T1, GacEntry T2)
        {
            // Children are compared element by element, in order, so the same children in a
            // different order count as a different fill.
            if (T1.External != T2.External) return false;
            if (T1.TargetRole.Length != T2.TargetRole.Length) return false;
            for (int i = 0; i < T1.TargetRole.Length; i++)
                if (T1.TargetRole[i] != T2.TargetRole[i])
                    return false;

            return true;
        }
        

        /// <summary>
        /// Returns true if the GacEntry instances are different. 
        /// </summary>
        /// <param name="T1">The GacEntry to compare.</param>
        /// <param name="T2">The other GacEntry to compare.</param>

        public static bool operator !=(GacEntry T1, GacEntry T2)
        {
            return !(T1 == T2);
        }


        /// <summary>
        /// Tests whether object is equal to this GacEntry
        /// </summary>
       
        public override bool Equals(object obj)
        {
            if (!(obj is GacEntry)) return false;
            return ((GacEntry)obj == this);
        }


        /// <summary>
        /// Returns a hash code for this object.
        /// </summary>
        /// <returns>A 32-bit signed integer hash code.</returns>
        public override int GetHashCode()
        {
            // Hashes the same parts that == compares. Otherwise equal fills could land in
            // different buckets and would not be shared.
            return QSimCNOT.BitwiseOr(External.GetHashCode(),
                                      QSimCNOT.GetMappers(TargetRole)

                                      );

        }


        #endregion
    }



    #endregion

    #region ASomethingDoer
    /// <summary>
    /// One attribute: a kind plus exactly one payload, which is a color, a number or a text. The
    /// unused payload fields stay zero, empty or null, so equality can compare all four fields.
    /// </summary>
    internal struct ASomethingDoer
    {
        public readonly BraceStyle DefaultValue;
        public readonly TUIColor Produced;
        public readonly double RepeatInterval;
        public readonly string ScopeOption;

        public ASomethingDoer(BraceStyle aKind, TUIColor aColor)
        {
            this.DefaultValue = aKind;
            this.Produced = aColor;
            this.RepeatInterval = 0;
            this.ScopeOption = null;
        }


        public ASomethingDoer(BraceStyle aKind, double aValue)
        {
            this.DefaultValue = aKind;
            this.Produced = TUIColor.Empty;
            this.RepeatInterval = aValue;
            this.ScopeOption = null;
        }


        public ASomethingDoer(BraceStyle aKind, string aText)
        {
            this.DefaultValue = aKind;
            this.Produced = TUIColor.Empty;
            this.RepeatInterval = 0;
            this.ScopeOption = aText;
        }

        #region Overloaded Operators
        /// <summary>
        /// Returns true if the ASomethingDoer instances are equal. 
        /// </summary>
        /// <param name="T1">The ASomethingDoer to compare.</param>
        /// <param name="T2">The other ASomethingDoer to compare.</param>
        public static bool operator ==(ASomethingDoer T1, ASomethingDoer T2)
        {
            // All fields are compared. Two attributes of the same kind with different payloads are
            // not equal.
            return T1.DefaultValue == T2.DefaultValue && T1.Produced == T2.Produced &&
                   T1.RepeatInterval == T2.RepeatInterval && T1.ScopeOption == T2.ScopeOption;
        }


        /// <summary>
        /// Returns true if the ASomethingDoer instances are different. 
        /// </summary>
        /// <param name="T1">The ASomethingDoer to compare.</param>
        /// <param name="T2">The other ASomethingDoer to compare.</param>

        public static bool operator !=(ASomethingDoer T1, ASomethingDoer T2)
        {
            return !(T1 == T2);
        }


        /// <summary>
        /// Tests whether object is equal to this ASomethingDoer
        /// </summary>
        public override bool Equals(object obj)
        {
            if (!(obj is ASomethingDoer)) return false;
            return ((ASomethingDoer)obj == this);
        }


        /// <summary>
        /// Returns a hash code for this object.
        /// </summary>
        /// <returns>A 32-bit signed integer hash code.</returns>
        public override int GetHashCode()
        {
            // A null text hashes as 0 instead of calling a method on null.
            int so = (ScopeOption == null) ? 0 : ScopeOption.GetHashCode();
            return QSimCNOT.BitwiseOr(((int)DefaultValue).GetHashCode(),
                                      Produced.GetHashCode(),
                                      RepeatInterval.GetHashCode(),
                                      so);

        }


        #endregion



        /// <summary>
        /// Attribute name written for this kind. A kind without a name here raises an internal
        /// error, so every kind used by the builders must be listed.
        /// </summary>
        internal string Activate()
        {

            switch (DefaultValue)
            {
                case BraceStyle.IsJson:
                    return "offset";

                case BraceStyle.ApiLogger:
                    return "stop-color";

                case BraceStyle.ConstKey:
                    return "stop-opacity";


                case BraceStyle.SasKeySetting:
                    return "x";

                case BraceStyle.AllWarnings:
                    return "y";

                case BraceStyle.ScriptPipeline:
                    return "x1";

                case BraceStyle.References:
                    return "y1";

                case BraceStyle.UseCookies:
                    return "x2";

                case BraceStyle.Amazon:
                    return "y2";


                case BraceStyle.UriRouter:
                    return "gradientTransform";

                case BraceStyle.Subtraction:
                    return "gradientUnits";
                case BraceStyle.LineStart:
                    return "patternTransform";




                case BraceStyle.Minimized:
                    return "width";

                case BraceStyle.StartIndex:
                    return "height";

                case BraceStyle.Public:
                    return "patternUnits";

                case BraceStyle.Megaphone:
                    return "href";



                case BraceStyle.ClearOne:
                    return "fill";

                case BraceStyle.FnDo6:
                    return "fill-opacity";

                case BraceStyle.MaxBufferPages:
                    return "stroke-width";

                case BraceStyle.IsConverting:
                    return "stroke";

                case BraceStyle.MissingType:
                    return "stroke-opacity";



                case BraceStyle.FixedYear:
                    return "cx";

                case BraceStyle.Labels:
                    return "cy";

                case BraceStyle.Locker:
                    return "r";

                default:
                    FlxMessages.ThrowException(FlxErr.ErrInternal);
                    return null;
            }
        }

        /// <summary>
        /// Only href gets a namespace, the XLink one. All other attributes return null and have no
        /// namespace.
        /// </summary>
        internal string ExceptionGuard()
        {
            if (DefaultValue == BraceStyle.Megaphone)
                return "http://www.w3.org/1999/xlink";

            return null;
        }

        /// <summary>
        /// Attribute value text. Numeric kinds are formatted from the number, color kinds from the
        /// color, and the others return the text as given. Each kind must be listed in the same
        /// group as the payload its constructor sets, or the wrong field is written.
        /// </summary>
        internal string AddResources()
        {
            switch (DefaultValue)
            {
                case BraceStyle.IsJson:
                case BraceStyle.ConstKey:
                case BraceStyle.SasKeySetting:
                case BraceStyle.AllWarnings:
                case BraceStyle.ScriptPipeline:
                case BraceStyle.References:
                case BraceStyle.UseCookies:
                case BraceStyle.Amazon:
                case BraceStyle.Minimized:
                case BraceStyle.StartIndex:
                case BraceStyle.FnDo6:
                case BraceStyle.MaxBufferPages:
                case BraceStyle.MissingType:
                case BraceStyle.FixedYear:
                case BraceStyle.Labels:
                case BraceStyle.Locker:
                    return GroupByInfo.TestDivRem(RepeatInterval);

                case BraceStyle.ApiLogger:
                case BraceStyle.ClearOne:
                case BraceStyle.IsConverting:
                    return GroupByInfo.RemoveInstance(Produced);

                case BraceStyle.UriRouter:
                case BraceStyle.Subtraction:
                case BraceStyle.LineStart:
                case BraceStyle.Public:
                case BraceStyle.Megaphone:
                    return ScopeOption;

                default:
                    FlxMessages.ThrowException(FlxErr.ErrInternal);
                    return null;
            }
        }

    }

    #endregion

    #region SimpleName

    /// <summary>
    /// One element: its name and its attributes in output order.
    /// </summary>
    internal struct SimpleName
    {
        public string ExternAliases;
        public ASomethingDoer[] StepSize;

        #region Overloaded Operators
        /// <summary>
        /// Returns true if the SimpleName instances are equal. 
        /// </summary>
        /// <param name="T1">The SimpleName to compare.</param>
        /// <param name="T2">The other SimpleName to compare.</param>
        public static bool operator ==(SimpleName T1, SimpleName T2)
        {
            if (T1.ExternAliases != T2.ExternAliases) return false;
            // Attributes are compared position by position, so the same attributes in another
            // order are not equal.
            if (T1.StepSize.Length != T2.StepSize.Length) return false;
            for (int i = 0; i < T1.StepSize.Length; i++)
                if (T1.StepSize[i] != T2.StepSize[i])
                    return false;

            return true;
        }



        /// <summary>
        /// Returns true if the SimpleName instances are different. 
        /// </summary>
        /// <param name="T1">The SimpleName to compare.</param>
        /// <param name="T2">The other SimpleName to compare.</param>

        public static bool operator !=(SimpleName T1, SimpleName T2)
        {
            return !(T1 == T2);
        }


        /// <summary>
        /// Tests whether object is equal to this SimpleName
        /// </summary>
        public override bool Equals(object obj)
        {
            if (!(obj is SimpleName)) return false;
            return ((SimpleName)obj == this);
        }


        /// <summary>
        /// Returns a hash code for this object.
        /// </summary>
        /// <returns>A 32-bit signed integer hash code.</returns>
        public override int GetHashCode()
        {
            // Combines the same name and attribute array that == compares.
            return QSimCNOT.BitwiseOr(this.ExternAliases.GetHashCode(),
                                      QSimCNOT.GetMappers(this.StepSize)

                                      );

        }

        #endregion



    }

    #endregion
}
