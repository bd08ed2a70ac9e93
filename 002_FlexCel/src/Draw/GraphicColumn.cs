namespace FlexCel.Draw
{
    using System;

    internal class CV_LineSection : FlexCel.Core.LeafCmplx128
    {
        private System.Drawing.Graphics HeartbeatInfo;
        private System.Drawing.StringFormat WuQuantizer;
        private System.Drawing.StringFormat AddAccessor;
        private System.Collections.Generic.Stack<System.Drawing.Drawing2D.GraphicsState> Milliseconds;
        private FlexCel.Core.TUIBrush RootNamespaces;
        private FlexCel.Core.TUIBrush InsertedText;
        private FlexCel.Core.TUIPen Pending;
        private int FixedString;

        internal CV_LineSection(System.Drawing.Graphics Expiration)
        {
            HeartbeatInfo = Expiration;
            Milliseconds = new System.Collections.Generic.Stack<System.Drawing.Drawing2D.GraphicsState>();
        }

        private System.Drawing.StringFormat LeftShift(FlexCel.Core.TFlxReadingOrder RequestCount)
        {
            switch (RequestCount)
            {
                case FlexCel.Core.TFlxReadingOrder.Context:
                    return WuQuantizer;

                case FlexCel.Core.TFlxReadingOrder.LeftToRight:
                    return WuQuantizer;

                case FlexCel.Core.TFlxReadingOrder.RightToLeft:
                    return AddAccessor;

                default:
                    return WuQuantizer;
            }
        }

        public void SetLength()
        {
            // Calls are counted, so only the first one creates the shared brushes, pen and string
            // formats. Each call must be paired with one RemoveAt.
            FixedString += 1;
            if (FixedString > 1) return;

            RootNamespaces = FlexCel.Core.TUISolidBrush.Create(FlexCel.Core.Colors.Black);
            InsertedText = FlexCel.Core.TUISolidBrush.Create(FlexCel.Core.Colors.White);
            Pending = FlexCel.Core.TUIPen.Create(FlexCel.Core.Colors.Black);

            // GenericTypographic returns a new instance on each access, so the clone is edited and
            // the temporary copy is disposed.
            using (System.Drawing.StringFormat Temp = System.Drawing.StringFormat.GenericTypographic)
            {
                WuQuantizer = (System.Drawing.StringFormat)Temp.Clone();
                try
                {
                    WuQuantizer.Alignment = System.Drawing.StringAlignment.Near;
                    WuQuantizer.Trimming = System.Drawing.StringTrimming.None;
                    WuQuantizer.FormatFlags |= (System.Drawing.StringFormatFlags.MeasureTrailingSpaces | System.Drawing.StringFormatFlags.NoClip);
                    WuQuantizer.FormatFlags &= ~System.Drawing.StringFormatFlags.NoWrap;
                    // Text is anchored by its bottom at the given Y, so callers pass the
                    // baseline-side coordinate.
                    WuQuantizer.LineAlignment = System.Drawing.StringAlignment.Far;
                }
                catch
                {
                    // A half-built format is disposed and nulled before rethrowing, so RemoveAt
                    // will not dispose it twice.
                    WuQuantizer.Dispose();
                    WuQuantizer = null;
                    throw;
                }

                // The right-to-left format is cloned from the finished left-to-right one, so it
                // inherits every setting above and only adds the direction flag.
                AddAccessor = (System.Drawing.StringFormat)WuQuantizer.Clone();
                try
                {
                    AddAccessor.FormatFlags |= System.Drawing.StringFormatFlags.DirectionRightToLeft;
                }
                catch
                {
                    AddAccessor.Dispose();
                    AddAccessor = null;
                    throw;
                }
            }
        }

        public void RemoveAt()
        {
            FixedString -= 1;
            // Objects are freed only when the counter returns to zero. An extra call drives the
            // counter below zero, and a later SetLength then does not rebuild them.
            if (FixedString > 0) return;

            //Remove no longer needed objects from memory.
            if (RootNamespaces != null) RootNamespaces.Dispose();
            RootNamespaces = null;
            if (InsertedText != null) InsertedText.Dispose();
            InsertedText = null;
            if (Pending != null) Pending.Dispose();
            Pending = null;
            if (WuQuantizer != null) WuQuantizer.Dispose();
            WuQuantizer = null;
            if (AddAccessor != null) AddAccessor.Dispose();
            AddAccessor = null;
        }

        public FlexCel.Core.TUIRectangle AnyChar
        {
            get
            {
                return (FlexCel.Core.TUIRectangle)HeartbeatInfo.ClipBounds;
            }
        }

        /// <summary>
        /// Rotates the matrix around a point. 
        /// Positive values rotates the object counter-clockwise.
        /// </summary>
        /// <param name="EscapeExample">X center for Rotation.</param>
        /// <param name="SignalDesign">Y center for Rotation.</param>
        /// <param name="WhereDid">Degress to rotate the matrix</param>
        public void FromOrdinal(double EscapeExample, double SignalDesign, double WhereDid)
        {
            if (FlexCel.Core.UnfocusEffect.HasObjectType(EscapeExample, SignalDesign))
            {
                return;
            }

            // Graphics.Transform returns a copy, so it has to be modified and then assigned back.
            // The copy is disposed after the assignment.
            using (System.Drawing.Drawing2D.Matrix Temp = HeartbeatInfo.Transform)
            {
                // The angle is negated because GDI+ rotates clockwise in screen coordinates while
                // this API takes counter-clockwise degrees. Prepend applies the rotation before
                // the existing transform.
                Temp.RotateAt((float)-WhereDid, new System.Drawing.PointF((float)EscapeExample, (float)SignalDesign), System.Drawing.Drawing2D.MatrixOrder.Prepend);
                HeartbeatInfo.Transform = Temp;
            }
        }

        /// <summary>
        /// Transforms a point according to the current matrix.
        /// </summary>
        /// <param name="RemoteValue">Point to transform.</param>
        public FlexCel.Core.TPointF BlobTypeHeader(FlexCel.Core.TPointF RemoteValue)
        {
            FlexCel.Core.UnfocusEffect.TestAppendText(ref RemoteValue);

            using (System.Drawing.Drawing2D.Matrix Temp = HeartbeatInfo.Transform)
            {
                float[] Elements = Temp.Elements;
                // The affine transform is applied by hand: the elements are [m11, m12, m21, m22,
                // dx, dy], so x' = m11*x + m21*y + dx.
                return new FlexCel.Core.TPointF(Elements[0] * RemoteValue.X + Elements[2] * RemoteValue.Y + Elements[4],
                    Elements[1] * RemoteValue.X + Elements[3] * RemoteValue.Y + Elements[5]);
            }
        }

        public FlexCel.Core.TPointF LoggerTest(FlexCel.Core.TPointF RemotePath, double[] IsConstant)
        {
            // The array must have at least six elements in the same order as Matrix.Elements.
            return new FlexCel.Core.TPointF(IsConstant[0] * RemotePath.X + IsConstant[2] * RemotePath.Y + IsConstant[4],
                IsConstant[1] * RemotePath.X + IsConstant[3] * RemotePath.Y + IsConstant[5]);

        }

        public double[] UnclosedTest()
        {
            using (System.Drawing.Drawing2D.Matrix Temp = HeartbeatInfo.Transform)
            {
                return ServiceAdded.WriteData(Temp.Elements);
            }
        }

        /// <summary>
        /// Scales the matrix.
        /// </summary>
        /// <param name="PathType">X coordinate of scale factor.</param>
        /// <param name="FindCmd">Y coordinate of scale factor.</param>
        public void AssignValue(double PathType, double FindCmd)
        {
            using (System.Drawing.Drawing2D.Matrix Temp = HeartbeatInfo.Transform)
            {
                Temp.Scale((float)PathType, (float)FindCmd, System.Drawing.Drawing2D.MatrixOrder.Prepend);
                HeartbeatInfo.Transform = Temp;
            }
        }

        /// <summary>
        /// Saves the state of the current graphics object.
        /// Use OutputTypes method to restore the saved state.
        /// </summary>
        public void TestMod()
        {
            GenTypedArgs();
        }

        /// <summary>
        /// Restores the state saved by the TestMod method.
        /// </summary>
        public void OutputTypes()
        {
            GetPayload();
        }

        /// <summary>
        /// Saves the state of the current graphics object.
        /// Use GetPayload method to restore the saved state.
        /// </summary>
        public void GenTypedArgs()
        {
            // The states are kept on a stack, so saves and restores must nest. A restore with no
            // matching save makes Pop throw.
            Milliseconds.Push(HeartbeatInfo.Save());
        }

        /// <summary>
        /// Restores the state saved by the GenTypedArgs method.
        /// </summary>
        public void GetPayload()
        {
            HeartbeatInfo.Restore(Milliseconds.Pop());
        }

        public void SameMag(
            FlexCel.Core.Int128 DropRestrictTo,
            FlexCel.Core.TUIFont GoalValue,
            FlexCel.Core.TUIBrush RangeCount,
            ref double GotoBackward, double CopyPre,
            bool IsExtensionID, double EndListID,
            FlexCel.Core.MyEndpoints Timespan
            )
        {
            if (FlexCel.Core.UnfocusEffect.HasObjectType(GotoBackward, CopyPre))
            {
                return;
            }
            // Newlines are swapped for NUL so that DrawString keeps the text on one line.
            String RuleOut = DropRestrictTo.UrlTemplate.Value.Replace('\n', '\0');

            FlexCel.Core.TFlxReadingOrder ReadOrder = DropRestrictTo.BIPowerOfTen();
            double StartX = NewDocument(RuleOut, GoalValue, ref GotoBackward, CopyPre, IsExtensionID, EndListID, ReadOrder, Timespan);

            HeartbeatInfo.DrawString(RuleOut, ((TGdipUIFont)(object)GoalValue).Handle, ((IGdipUIBrush)(object)RangeCount).Handle, (float)StartX, (float)CopyPre, LeftShift(ReadOrder));
        }

        private double NewDocument(string InitialValue, FlexCel.Core.TUIFont ConditionValue, ref double ProviderSrc,
            double SchemaSrc, bool RealId, double VirtualId, FlexCel.Core.TFlxReadingOrder Fields, FlexCel.Core.MyEndpoints InSummary)
        {
            // The starting X is kept because the ref X is moved past the text only when RealId is
            // set, so callers can draw a run of segments in sequence.
            double XMin = ProviderSrc;
            if (RealId)
            {
                FlexCel.Core.Int128 XValue = new FlexCel.Core.Int128((FlexCel.Core.TRichString)InitialValue, Fields);
                double Delta = WriteMeta(XValue, ConditionValue, new FlexCel.Core.TPointF(ProviderSrc, SchemaSrc), InSummary).Width;

                if (Fields == FlexCel.Core.TFlxReadingOrder.RightToLeft)
                {
                    ProviderSrc -= Delta;
                }
                else
                {
                    ProviderSrc += Delta;
                }
            }
            if (Fields == FlexCel.Core.TFlxReadingOrder.RightToLeft)
            {
                // For right-to-left text the drawing starts at the original X plus VirtualId,
                // while the ref X moves left by the measured width.
                return XMin + VirtualId;
            }
            return XMin;
        }

        public double BuildBehavior(double X, FlexCel.Core.TFlxReadingOrder Places)
        {
            return Places == FlexCel.Core.TFlxReadingOrder.RightToLeft ? -X : X;
        }

        public void Parses(
            FlexCel.Core.Int128 PartName,
            FlexCel.Core.TUIFont Length,
            FlexCel.Core.TUIPen PutX,
            FlexCel.Core.TUIBrush GetY,
            ref double MessageOrdinal,
            double Width,
            bool IsDefType, double IsImplementing,
            FlexCel.Core.MyEndpoints Filename
            )
        {
            if (FlexCel.Core.UnfocusEffect.HasObjectType(MessageOrdinal, Width))
            {
                return;
            }
            String Text = PartName.UrlTemplate.Value.Replace('\n', '\0');

            FlexCel.Core.TFlxReadingOrder ReadOrder = PartName.BIPowerOfTen();
            double X = NewDocument(Text, Length, ref MessageOrdinal, Width, IsDefType, IsImplementing, ReadOrder, Filename);

            if (GetY != null)
            {
                HeartbeatInfo.DrawString(Text, ((TGdipUIFont)(object)Length).Handle, ((IGdipUIBrush)(object)GetY).Handle, (float)X, (float)Width, LeftShift(ReadOrder));
            }

            if (PutX != null)
            {
                using (System.Drawing.Drawing2D.GraphicsPath Path = new System.Drawing.Drawing2D.GraphicsPath())
                {
                    // The outline is built from the same text, position and format as the filled
                    // text, so the pen stroke lines up with the fill.
                    Path.AddString(Text, ((TGdipUIFont)(object)Length).FontFamily, (int)Length.Style, (float)Length.SizeInPoints, new System.Drawing.PointF((float)X, (float)Width), LeftShift(ReadOrder));
                    HeartbeatInfo.DrawPath(((TGdipUIPen)(object)PutX).Handle, Path);
                }
            }
        }

        public FlexCel.Core.TUISize WriteMeta(FlexCel.Core.Int128 Address, FlexCel.Core.TUIFont Microseconds,
            FlexCel.Core.TPointF Customer, FlexCel.Core.MyEndpoints Light1)
        {
            FlexCel.Core.UnfocusEffect.TestAppendText(ref Customer);

            string Text = Address.UrlTemplate.Value.Replace('\n', '\0');
            return (FlexCel.Core.TUISize)HeartbeatInfo.MeasureString(Text, ((TGdipUIFont)(object)Microseconds).Handle, new System.Drawing.PointF((float)Customer.X, (float)Customer.Y), LeftShift(Address.BIPowerOfTen()));
        }

        /// <summary>
        /// Measures a string, returning its width and height.
        /// </summary>
        /// <param name="ForceLevel">Text to measure.</param>
        /// <param name="NewRelease">Font to use in measuring.</param>
        /// <returns>The width and height of the text.</returns>
        public FlexCel.Core.TUISize TcpProxyTest(FlexCel.Core.Int128 ForceLevel, FlexCel.Core.TUIFont NewRelease, FlexCel.Core.MyEndpoints SecretKey)
        {
            if (string.IsNullOrEmpty((string)ForceLevel.UrlTemplate))
            {
                // Empty text is measured as a fixed placeholder so the height stays that of a line
                // in this font, and the width is then set to zero.
                FlexCel.Core.TUISize Test = TestFalseFalse(FlexCel.Core.Int128.SpinOutHigh, NewRelease, SecretKey);
                Test.Width = 0;
                return Test;
            }

            return TestFalseFalse(ForceLevel, NewRelease, SecretKey);
        }

        /// <summary>
        /// Measures the height (including the descent) of a text.
        /// </summary>
        /// <param name="SetTo">Text to measure.</param>
        /// <param name="MoveTo">Font to use in measuring.</param>
        /// <returns>The width and height of the text.</returns>
        public FlexCel.Core.TUISize TestFalseFalse(FlexCel.Core.Int128 SetTo, FlexCel.Core.TUIFont MoveTo, FlexCel.Core.MyEndpoints PropCode)
        {
            String RuleOut = SetTo.UrlTemplate.Value.Replace('\n', '\0');

            return (FlexCel.Core.TUISize)HeartbeatInfo.MeasureString(RuleOut, ((TGdipUIFont)(object)MoveTo).Handle, new System.Drawing.PointF(0, 0), LeftShift(SetTo.BIPowerOfTen()));
        }

        /// <summary>
        /// Returns the descent of a font.
        /// This is useful to vertical align two texts with different font heights.
        /// </summary>
        /// <param name="FixedFinancial">Font to use in measuring.</param>
        /// <returns>The descent of the font.</returns>
        public double TrimGenId(FlexCel.Core.TUIFont FixedFinancial)
        {
            return FixedFinancial.FontDescent();
        }

        /// <summary>
        /// Returns the line height for a given font.
        /// </summary>
        /// <param name="FilterChain">Font to use in measurement.</param>
        /// <returns>The line height of the given font.</returns>
        public double TryRaven(FlexCel.Core.TUIFont FilterChain)
        {
            return FilterChain.FontLinespacing();
        }

        public void IsInMemory(FlexCel.Core.TUIPen DefinitionType, FlexCel.Core.TPointF[] MyPriority)
        {
            if (DefinitionType == null || MyPriority == null || MyPriority.Length <= 1) return;

            System.Drawing.PointF[] Ppts = ServiceAdded.UpdateNotebook(MyPriority);
            if (Ppts == null) return;

            HeartbeatInfo.DrawLines(((TGdipUIPen)(object)DefinitionType).Handle, Ppts);
        }

        internal static void ForwardChar3(ref double SomeNode, ref double StateStack, ref double QueryOrder, ref double CurrentStepOut)
        {
            // A negative width or height is flipped, and the origin moves by that amount, so the
            // rectangle covers the same area. Example: x=10, w=-4 becomes x=6, w=4.
            if (QueryOrder < 0)
            {
                QueryOrder = -QueryOrder;
                SomeNode = SomeNode - QueryOrder;
            }

            if (CurrentStepOut < 0)
            {
                CurrentStepOut = -CurrentStepOut;
                StateStack = StateStack - CurrentStepOut;
            }
        }

        /// <summary>
        /// Draws a filled rectangle with a brush.
        /// </summary>
        /// <param name="CmdIdArgs">Brush used to fill the rectangle.</param>
        /// <param name="ContactImpl">Area to fill.</param>
        public void HeaderMotion(FlexCel.Core.TUIBrush CmdIdArgs, FlexCel.Core.TUIRectangle ContactImpl)
        {
            // The rectangle is made positive before the check, so that check sees the normalised
            // extent.
            ContactImpl.MakePositive();
            if (FlexCel.Core.UnfocusEffect.DependsOnMsmq(ref ContactImpl)) return;
            if (CmdIdArgs == null) return;

            HeartbeatInfo.FillRectangle(((IGdipUIBrush)(object)CmdIdArgs).Handle, (System.Drawing.RectangleF)ContactImpl);
        }

        /// <summary>
        /// Draws a filled rectangle with a brush.
        /// </summary>
        /// <param name="NumberKo">Brush used to fill the rectangle.</param>
        /// <param name="IncludedMethods">Area to fill.</param>
        public void AddRow(FlexCel.Core.TUIBrush NumberKo, FlexCel.Core.TUIRectangle IncludedMethods, FlexCel.Core.TClippingStyle SupportedMember)
        {
            IncludedMethods.MakePositive();
            if (FlexCel.Core.UnfocusEffect.DependsOnMsmq(ref IncludedMethods)) return;
            if (NumberKo == null) return;

            // With a clipping style other than None nothing is filled: the rectangle only changes
            // the clip region.
            if (SupportedMember == FlexCel.Core.TClippingStyle.None)
            {
                HeartbeatInfo.FillRectangle(((IGdipUIBrush)(object)NumberKo).Handle, (System.Drawing.RectangleF)IncludedMethods);
                return;
            }

            using (System.Drawing.Drawing2D.GraphicsPath Path = new System.Drawing.Drawing2D.GraphicsPath())
            {
                Path.AddRectangle((System.Drawing.RectangleF)IncludedMethods);

                switch (SupportedMember)
                {
                    case FlexCel.Core.TClippingStyle.Exclude:
                        HeartbeatInfo.SetClip(Path, System.Drawing.Drawing2D.CombineMode.Exclude);
                        break;

                    case FlexCel.Core.TClippingStyle.Include:
                        HeartbeatInfo.SetClip(Path, System.Drawing.Drawing2D.CombineMode.Intersect);
                        break;
                }
            }
        }

        /// <summary>
        /// Draws a filled rectangle with a brush.
        /// </summary>
        /// <param name="OnNext">Brush used to fill the rectangle.</param>
        /// <param name="SchemaServer">X Coordinate of the upper left corner of the rectangle to fill.</param>
        /// <param name="ApprovedValue">Y Coordinate of the upper left corner of the rectangle to fill.</param>
        /// <param name="BufferedValue">Width of the rectangle to fill.</param>
        /// <param name="BinaryProperty">Height of the rectangle to fill</param>
        public void ReadFromFile(FlexCel.Core.TUIBrush OnNext,
            double SchemaServer, double ApprovedValue, double BufferedValue, double BinaryProperty)
        {
            ForwardChar3(ref SchemaServer, ref ApprovedValue, ref BufferedValue, ref BinaryProperty);
            if (FlexCel.Core.UnfocusEffect.RegisterArray(ref SchemaServer, ref ApprovedValue, ref BufferedValue, ref BinaryProperty)) return;
            if (OnNext == null) return;

            HeartbeatInfo.FillRectangle(((IGdipUIBrush)(object)OnNext).Handle, (float)SchemaServer, (float)ApprovedValue, (float)BufferedValue, (float)BinaryProperty);
        }
        
        /// <summary>
        /// Draws the outline of a rectangle with a pen.
        /// </summary>
        /// <param name="SameTimeFlag">Pen used to draw the rectangle.</param>
        /// <param name="PriceCNumber">X Coordinate of the upper left corner of the rectangle.</param>
        /// <param name="ReadOnlyState">Y Coordinate of the upper left corner of the rectangle.</param>
        /// <param name="SchemaFilling">Width of the rectangle.</param>
        /// <param name="EnqueueValue">Height of the rectangle.</param>
        public void GetLogger(FlexCel.Core.TUIPen SameTimeFlag,
            double PriceCNumber, double ReadOnlyState, double SchemaFilling, double EnqueueValue)
        {
            ForwardChar3(ref PriceCNumber, ref ReadOnlyState, ref SchemaFilling, ref EnqueueValue);
            if (FlexCel.Core.UnfocusEffect.RegisterArray(ref PriceCNumber, ref ReadOnlyState, ref SchemaFilling, ref EnqueueValue)) return;
            if (SameTimeFlag == null) return;

            HeartbeatInfo.DrawRectangle(((TGdipUIPen)(object)SameTimeFlag).Handle, (float)PriceCNumber, (float)ReadOnlyState, (float)SchemaFilling, (float)EnqueueValue);
        }

        /// <summary>
        /// Draws the outline of a rectangle with a pen.
        /// </summary>
        /// <param name="ProductFilter">Pen used to draw the rectangle.</param>
        /// <param name="WrappedSource">Brush used to fill the rectangle before drawing the pen.</param>
        /// <param name="ExpirationInfo">X Coordinate of the upper left corner of the rectangle to draw.</param>
        /// <param name="CountAsBlock">Y Coordinate of the upper left corner of the rectangle to draw.</param>
        /// <param name="QueryOrder">Width of the rectangle to draw.</param>
        /// <param name="ErrorsName">Height of the rectangle to draw.</param>
        public void Repeat1(FlexCel.Core.TUIPen ProductFilter,
            FlexCel.Core.TUIBrush WrappedSource,
            double ExpirationInfo, double CountAsBlock, double QueryOrder, double ErrorsName)
        {
            ForwardChar3(ref ExpirationInfo, ref CountAsBlock, ref QueryOrder, ref ErrorsName);
            if (FlexCel.Core.UnfocusEffect.RegisterArray(ref ExpirationInfo, ref CountAsBlock, ref QueryOrder, ref ErrorsName)) return;

            // The fill is done before the outline so the pen stroke stays visible on top of the
            // brush.
            if (WrappedSource != null)
            {
                HeartbeatInfo.FillRectangle(((IGdipUIBrush)(object)WrappedSource).Handle, (float)ExpirationInfo, (float)CountAsBlock, (float)QueryOrder, (float)ErrorsName);
            }

            if (ProductFilter != null)
            {
                HeartbeatInfo.DrawRectangle(((TGdipUIPen)(object)ProductFilter).Handle, (float)ExpirationInfo, (float)CountAsBlock, (float)QueryOrder, (float)ErrorsName);
            }
        }

        /// <summary>
        /// Draws a bezier defined by its control points.
        /// </summary>
        /// <param name="ExceptionFilter">Pen used to draw the bezier.</param>
        /// <param name="IncludeKey">Brush used to fill the bezier.</param>
        /// <param name="LimitDate">Array of points defining the lines that.</param>
        public void CreateBuilder(FlexCel.Core.TUIPen ExceptionFilter, FlexCel.Core.TUIBrush IncludeKey, FlexCel.Core.TPointF[] LimitDate)
        {
            TestRed(ExceptionFilter, IncludeKey, LimitDate, FlexCel.Core.TClippingStyle.None);
        }

        /// <summary>
        /// Draws a bezier defined by its control points.
        /// </summary>
        /// <param name="OnShare">Pen used to draw the bezier.</param>
        /// <param name="GetResponse">Brush used to fill the bezier.</param>
        /// <param name="OldKey">Array of points defining the lines that.</param>
        /// <param name="SetString">Defines if and what to clip after drawing the lines.</param>
        public void TestRed(FlexCel.Core.TUIPen OnShare,
            FlexCel.Core.TUIBrush GetResponse,
            FlexCel.Core.TPointF[] OldKey, FlexCel.Core.TClippingStyle SetString)
        {
            InfoMessage(OnShare, GetResponse, new FlexCel.Core.TPointF[][] { OldKey }, SetString);
        }


       /// <summary>
        /// Draws a bezier defined by its control points.
        /// </summary>
        /// <param name="SaveState">Pen used to draw the bezier.</param>
        /// <param name="InnerCode">Brush used to fill the bezier.</param>
        /// <param name="LimitName">Arrays of points defining the lines that.</param>
        /// <param name="ToTop">Defines if and what to clip after drawing the lines.</param>
        public void InfoMessage(FlexCel.Core.TUIPen SaveState,
            FlexCel.Core.TUIBrush InnerCode,
            FlexCel.Core.TPointF[][] LimitName, FlexCel.Core.TClippingStyle ToTop)
        {
            if (LimitName == null || LimitName.Length < 1) return;

            if (InnerCode != null)
            {
                using (System.Drawing.Drawing2D.GraphicsPath Path = new System.Drawing.Drawing2D.GraphicsPath())
                {
                    // Each point array becomes a separate closed figure in one path, so the
                    // figures are filled together under the path's fill mode.
                    for (int CountY = 0; CountY < LimitName.Length; CountY++)
                    {
                        System.Drawing.PointF[] Ppts = GetTables(ref LimitName[CountY]);
                        if (Ppts == null) continue;

                        Path.StartFigure();
                        Path.AddBeziers(Ppts);
                        Path.CloseFigure();

                    }

                    // If every figure was skipped, an empty path would clip away everything or
                    // fill nothing, so the method returns before doing either.
                    if (Path.PointCount == 0) return;

                    switch (ToTop)
                    {
                        case FlexCel.Core.TClippingStyle.Exclude:
                            HeartbeatInfo.SetClip(Path, System.Drawing.Drawing2D.CombineMode.Exclude);
                            break;

                        case FlexCel.Core.TClippingStyle.Include:
                            HeartbeatInfo.SetClip(Path, System.Drawing.Drawing2D.CombineMode.Intersect);
                            break;

                        default:
                            HeartbeatInfo.FillPath(((IGdipUIBrush)(object)InnerCode).Handle, Path);
                            break;
                    }
                }
            }

            // When the call only sets clipping, no outline is drawn.
            if (SaveState != null && ToTop == FlexCel.Core.TClippingStyle.None)
            {
                for (int CountY = 0; CountY < LimitName.Length; CountY++)
                {
                    System.Drawing.PointF[] Ppts = GetTables(ref LimitName[CountY]);
                    if (Ppts == null) continue;

                    HeartbeatInfo.DrawBeziers(((TGdipUIPen)(object)SaveState).Handle, Ppts);
                }
            }
        }

        /// <summary>
        /// Gets an array to use with bezier methods.
        /// </summary>
        private static System.Drawing.PointF[] GetTables(ref FlexCel.Core.TPointF[] DataDef)
        {
            // Bezier input needs 4 points plus 3 per extra segment; other lengths are padded by
            // repeating the last point. Example: 5 points pad to 7, 8 pad to 10, 2 pad to 4.
            if (DataDef.Length < 4 || (DataDef.Length - 4) % 3 != 0)
            {
                int ResultId = 4;
                if (DataDef.Length > ResultId)
                {
                    // Rounds up to the next valid bezier count: (Length - 5) / 3 * 3 is integer
                    // division, so lengths 5, 6 and 7 all give 7.
                    ResultId = 7 + (DataDef.Length - 5) / 3 * 3;
                }

                FlexCel.Core.TPointF[] DataHex = new FlexCel.Core.TPointF[ResultId];
                System.Array.Copy(DataDef, DataHex, DataDef.Length);

                for (int CountY = DataDef.Length; CountY < ResultId; CountY++)
                {
                    DataHex[CountY] = DataDef[DataDef.Length - 1];
                }

                DataDef = DataHex;
            }

            System.Drawing.PointF[] Ppts = ServiceAdded.UpdateNotebook(DataDef);
            return Ppts;
        }

        public void TestReset(FlexCel.Core.TUIPen ClientWhich, FlexCel.Core.TUIBrush CamelMin, FlexCel.Core.TPointF[] UserRow)
        {
            SetSkip(ClientWhich, CamelMin, UserRow, FlexCel.Core.TClippingStyle.None);
        }

        /// <summary>
        /// Draws a polygon defined by an array of points connected by lines.
        /// </summary>
        /// <param name="ResponseType">Pen used to draw the polygon.</param>
        /// <param name="AttributeTable">Brush used to fill the polygon.</param>
        /// <param name="LookupState">Array of points defining the lines that form the polygon.</param>
        public void SetSkip(FlexCel.Core.TUIPen ResponseType, FlexCel.Core.TUIBrush AttributeTable, FlexCel.Core.TPointF[] LookupState, FlexCel.Core.TClippingStyle CastMode)
        {
            System.Drawing.PointF[] Ppts = ServiceAdded.UpdateNotebook(LookupState);
            if (Ppts == null) return;

            if (AttributeTable != null)
            {
                if (CastMode == FlexCel.Core.TClippingStyle.None)
                    HeartbeatInfo.FillPolygon(((IGdipUIBrush)(object)AttributeTable).Handle, Ppts);
                else
                {
                    using (System.Drawing.Drawing2D.GraphicsPath Path = new System.Drawing.Drawing2D.GraphicsPath())
                    {
                        // The path is not closed explicitly. Filling it and using it as a clip
                        // region both treat it as closed.
                        Path.AddLines(Ppts);
                        switch (CastMode)
                        {
                            case FlexCel.Core.TClippingStyle.Exclude:
                                HeartbeatInfo.SetClip(Path, System.Drawing.Drawing2D.CombineMode.Exclude);
                                break;

                            case FlexCel.Core.TClippingStyle.Include:
                                HeartbeatInfo.SetClip(Path, System.Drawing.Drawing2D.CombineMode.Intersect);
                                break;
                        }
                    }
                }
            }
            // The polygon outline is drawn only in None mode, after any fill.
            if (ResponseType != null && CastMode == FlexCel.Core.TClippingStyle.None)
                HeartbeatInfo.DrawPolygon(((TGdipUIPen)(object)ResponseType).Handle, Ppts);
        }

        public void ShowNodes(FlexCel.Core.TUIPen AverageDate, FlexCel.Core.TPointF[] ProPosition)
        {
            if (AverageDate == null) return;

            System.Drawing.PointF[] Ppts = ServiceAdded.UpdateNotebook(ProPosition);
            if (Ppts == null) return;

            HeartbeatInfo.DrawBeziers(((TGdipUIPen)(object)AverageDate).Handle, Ppts);
        }

        public void LoadLayout(FlexCel.Core.TUIImage Req,
            FlexCel.Core.TUIRectangle IsNode,
            FlexCel.Core.TUIRectangle FixedName,
            long WidthCount, int MojeIme, int KraljevoList,
            int CountMD5,
            FlexCel.Core.TUIColor ArabAttribute, System.IO.Stream ProxyKey)
        {
            if (FlexCel.Core.UnfocusEffect.DependsOnMsmq(ref FixedName)) return;
            if (FlexCel.Core.UnfocusEffect.DependsOnMsmq(ref IsNode)) return;

            if (Req.Height <= 0 || Req.Width <= 0) return;
            // 65536 is the neutral value for that argument, because Adjust is false only when all
            // the inputs keep their defaults.
            bool Adjust = MojeIme != 0 || KraljevoList != 65536 || CountMD5 != 0 || ArabAttribute != FlexCel.Core.TUIColor.Empty;

            System.Drawing.Imaging.ImageAttributes ImgAttributes = null;

            try
            {
                if (WidthCount != -1)
                {
                    long Transparent = WidthCount;
                    // The long holds red in the low byte, green in the next and blue in the third,
                    // so 0x0000FF gives pure red. A value of -1 means no colour key.
                    System.Drawing.Color ColorKey = System.Drawing.Color.FromArgb((int)(Transparent & 0xFF), (int)((Transparent & 0xFF00) >> 8), (int)((Transparent & 0xFF0000) >> 16));

                    ImgAttributes = new System.Drawing.Imaging.ImageAttributes();
                    // Using the same colour as the low and high bound of the key makes exactly
                    // that one colour transparent.
                    ImgAttributes.SetColorKey(ColorKey, ColorKey);
                }

                if (CountMD5 != 0)
                {
                    if (ImgAttributes == null) ImgAttributes = new System.Drawing.Imaging.ImageAttributes();
                    // Gamma is fixed point with 65536 as 1.0, so 0x18000 gives a gamma of 1.5. The
                    // uint cast reads negative ints as large unsigned values.
                    ImgAttributes.SetGamma((float)(uint)CountMD5 / 0x10000);
                }

                // The plain DrawImage call is used only when the whole source image is drawn with
                // no colour changes. Any cropping or adjustment goes through the path that uses
                // the three-point destination.
                if (!Adjust && FixedName.Top == 0 && FixedName.Left == 0 && FixedName.Width == Req.Width && FixedName.Height == Req.Height && ImgAttributes == null)
                {
                    bool OnLogError = false;
                    try
                    {
                        HeartbeatInfo.DrawImage(((TGdipUIImage)(object)Req).Handle, (System.Drawing.RectangleF)IsNode);
                    }
                    catch (System.Runtime.InteropServices.ExternalException FCallError)
                    {
                        if (FlexCel.Core.FlexCelTrace.LogOnType)
                        {
                            FlexCel.Core.FlexCelTrace.Unpublish(new FlexCel.Core.TRenderMetafileError(FCallError.Message));
                        }

                        OnLogError = true;
                    }

                    if (OnLogError)
                    {
                        using (System.Drawing.Image Image1 = TGdipUIImage.RasterizeWMF(((TGdipUIImage)(object)Req).Handle))
                        {
                            HeartbeatInfo.DrawImage(Image1, (System.Drawing.RectangleF)IsNode);
                        }
                    }
                }
                else
                {
                    System.Drawing.Image NewGolden = ((TGdipUIImage)(object)Req).Handle;

                    try
                    {
                        // Wmf and Unknown pictures are rasterized before drawing, because the
                        // ImageAttributes and source-rectangle overload is used here.
                        if (Req.RawFormat == FlexCel.Core.TXlsImgType.Wmf || Req.RawFormat == FlexCel.Core.TXlsImgType.Unknown)
                        {
                            NewGolden = TGdipUIImage.RasterizeWMF(((TGdipUIImage)(object)Req).Handle);
                        }

                        if (Adjust)
                        {
                            if (ArabAttribute != FlexCel.Core.TUIColor.Empty)
                                TGdipUIImage.MakeImageGray(ref ImgAttributes, ArabAttribute);
                            else
                                TGdipUIImage.AdjustImage(ref ImgAttributes, MojeIme, KraljevoList);
                        }
                        // The three points give the upper-left, upper-right and lower-left corners
                        // of the destination, so GDI+ infers the parallelogram.
                        System.Drawing.PointF[] Dst = new System.Drawing.PointF[] { new System.Drawing.PointF((float)IsNode.Left, (float)IsNode.Top), new System.Drawing.PointF((float)IsNode.Right, (float)IsNode.Top), new System.Drawing.PointF((float)IsNode.Left, (float)IsNode.Bottom) };
                        HeartbeatInfo.DrawImage(NewGolden, Dst, (System.Drawing.RectangleF)FixedName, System.Drawing.GraphicsUnit.Pixel, ImgAttributes);


                    }
                    finally
                    {
                        // Only the image that was rasterized here is disposed. The caller's image
                        // handle stays owned by the caller.
                        if (NewGolden != ((TGdipUIImage)(object)Req).Handle) NewGolden.Dispose();
                    }
                }
            }
            finally
            {
                // ImgAttributes can be created by either the colour key or the gamma step, so it
                // is disposed once here however the drawing ends.
                if (ImgAttributes != null)
                {
                    ImgAttributes.Dispose();
                }
            }
        }

        /// <summary>
        /// Draws a straight line defined by an initial and a final coordinate.
        /// </summary>
        /// <param name="IntegerField">Pen used to draw the line.</param>
        /// <param name="LocaleDop">Initial X coordinate.</param>
        /// <param name="RefDrop">Initial Y coordinate.</param>
        /// <param name="SizeMD5">Final X coordinate.</param>
        /// <param name="TablesMD5">Final Y coordinate.</param>
        public void WrapComment(FlexCel.Core.TUIPen IntegerField, double LocaleDop, double RefDrop, double SizeMD5, double TablesMD5)
        {
            FlexCel.Core.UnfocusEffect.BinaryText(ref LocaleDop, ref RefDrop);
            FlexCel.Core.UnfocusEffect.BinaryText(ref SizeMD5, ref TablesMD5);

            if (IntegerField == null) return;

            HeartbeatInfo.DrawLine(((TGdipUIPen)(object)IntegerField).Handle, (float)LocaleDop, (float)RefDrop, (float)SizeMD5, (float)TablesMD5);
        }

        /// <summary>
        /// Sets a rectangular clipping region for this Graphics based in the existing clip (Intersection).
        /// </summary>
        /// <param name="InternalImpl">Rectangle that has to be used as the new clip.</param>
        public void GetResolver(FlexCel.Core.TUIRectangle InternalImpl)
        {
            FlexCel.Core.UnfocusEffect.DependsOnMsmq(ref InternalImpl);
            // Intersect narrows the current clip, so repeated calls can only make it smaller until
            // ResetClip or a Replace.
            HeartbeatInfo.SetClip((System.Drawing.RectangleF)InternalImpl, System.Drawing.Drawing2D.CombineMode.Intersect);
        }

        /// <summary>
        /// Sets a rectangular clipping region for this Graphics replacing the existing clip (Replace).
        /// </summary>
        /// <param name="SecondaryImpl">Rectangle that has to be used as the new clip.</param>
        public void ForwardTo(FlexCel.Core.TUIRectangle SecondaryImpl)
        {
            FlexCel.Core.UnfocusEffect.DependsOnMsmq(ref SecondaryImpl);
            // Replace discards the previous clip entirely, including any clip from states saved on
            // the stack.
            HeartbeatInfo.SetClip((System.Drawing.RectangleF)SecondaryImpl, System.Drawing.Drawing2D.CombineMode.Replace);
        }

        /// <summary>
        /// Removes the clipping region of this Graphics.
        /// </summary>
        public void PositionMenu()
        {
            HeartbeatInfo.ResetClip();
        }

        public void SetCairoColor(double FirstDate, double DateSrc, double ExtraValue, double RangeOnly, string InitialName, string SchemaId)
        {
        }

        public void AsHandled(double StateValue, double SecondaryMsg, double SmartDop, double EmptyNode, int FromStream, double RegularDate, double FixedFinancial)
        {
        }

        public void BoxArg(double YType, double RankInfo, double FileDisplayed, double StateChange, string SvcCode)
        {
        }

        public void UpdateMetadata(FlexCel.Core.Whatever VirtualColumn, string FixedKey)
        {
        }

        public void ProcessNext(int DataCallback, int RosterFilter)
        {
        }

        public void ShouldBeSelect()
        {
        }

        public void ReadDictionary()
        {
        }

        public void SmartBind(int SetOption, int PublicParam)
        {
        }

        public int Relation
        {
            get
            {
                return 0;
            }
        }

        public FlexCel.Core.TUIBrush OptionSet
        {
            get
            {
                return RootNamespaces;
            }
        }

        public FlexCel.Core.TUIBrush ExtentCount
        {
            get
            {
                return InsertedText;
            }
        }

        public FlexCel.Core.TUIPen CursorId
        {
            get
            {
                return Pending;
            }
        }

        public bool Border
        {
            get
            {
                return false;
            }
        }
    }

    internal static class ServiceAdded
    {
        /// <summary>
        /// Gets an array of PointF to use with the GraphicsPath object.
        /// </summary>
        public static System.Drawing.PointF[] UpdateNotebook(FlexCel.Core.TPointF[] VendorName)
        {
            bool DataCount = true;
            // A null array throws here, so callers must pass a non-null array.
            System.Drawing.PointF[] DrawPolygons = new System.Drawing.PointF[VendorName.Length];

            for (int CountY = 0; CountY < VendorName.Length; CountY++)
            {
                // One point for which TestAppendText returns false is enough to make the whole
                // array drawable.
                if (!FlexCel.Core.UnfocusEffect.TestAppendText(ref VendorName[CountY])) DataCount = false;
                DrawPolygons[CountY] = new System.Drawing.PointF((float)VendorName[CountY].X, (float)VendorName[CountY].Y);
            }
            // The result is null when every TestAppendText call returned true, so callers treat
            // null as nothing to draw and skip the call.
            if (DataCount)
                return null;
            return DrawPolygons;
        }

        internal static double[] WriteData(float[] EndPoint)
        {
            // A null matrix element array yields an empty array instead of null.
            if (EndPoint == null)
                return new double[0];
            double[] EventFlags = new double[EndPoint.Length];
            for (int CountY = 0; CountY < EndPoint.Length; CountY++)
            {
                EventFlags[CountY] = EndPoint[CountY];
            }
            return EventFlags;
        }

        internal static System.Drawing.Color[] FindRoot(FlexCel.Core.TUIColor[] EventData)
        {
            if (EventData != null)
            {
                System.Drawing.Color[] EndSubscriber = new System.Drawing.Color[EventData.Length];
                for (int num = 0; num < EventData.Length; num++)
                {
                    EndSubscriber[num] = (System.Drawing.Color)EventData[num];
                }
                return EndSubscriber;
            }
            // A null colour array converts to an empty array, and the same holds in the opposite
            // direction below.
            return new System.Drawing.Color[0];
        }

        internal static FlexCel.Core.TUIColor[] WriteImage(System.Drawing.Color[] NewLookup)
        {
            if (NewLookup != null)
            {
                FlexCel.Core.TUIColor[] XmlFields = new FlexCel.Core.TUIColor[NewLookup.Length];
                for (int CountY = 0; CountY < NewLookup.Length; CountY++)
                {
                    XmlFields[CountY] = (FlexCel.Core.TUIColor)NewLookup[CountY];
                }
                return XmlFields;
            }
            return new FlexCel.Core.TUIColor[0];
        }

        internal static System.Drawing.Drawing2D.ColorBlend FindOneAs(FlexCel.Core.TUIColorBlend NumSection)
        {
            // The blend is sized from Count, so positions and colours map one to one by index.
            System.Drawing.Drawing2D.ColorBlend SourceField = new System.Drawing.Drawing2D.ColorBlend(NumSection.Count);
            for (int num = 0; num < NumSection.Count; num++)
            {
                SourceField.Positions[num] = (float)NumSection[num].Position;
                SourceField.Colors[num] = (System.Drawing.Color)NumSection[num].Color;
            }
            return SourceField;
        }

        internal static FlexCel.Core.TUIColorBlend OptionsAsync(System.Drawing.Drawing2D.ColorBlend AnyLocale)
        {
            // The length comes from Positions, so Colors is assumed to be at least that long.
            FlexCel.Core.TUIColorBlend StateProp = new FlexCel.Core.TUIColorBlend(AnyLocale.Positions.Length);
            for (int num = 0; num < AnyLocale.Positions.Length; num++)
            {
                StateProp[num] = new FlexCel.Core.TUIGradientStop(AnyLocale.Positions[num], (FlexCel.Core.TUIColor)AnyLocale.Colors[num]);
            }
            return StateProp;
        }
    }


}
