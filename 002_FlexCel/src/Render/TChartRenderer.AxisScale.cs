/*
 * Works out axis scales for chart rendering. A category axis is first set up from its chart
 * definition: font, formats, fixed limits and steps unless they are flagged automatic, and date
 * units. The flags TheFilePath, CmapType, RecordRead and Preferred32Bit hold "automatic" for min,
 * max, major and minor, and later methods fill in only the values whose flag is set. Value axes
 * pull their limits toward zero, choose a major step that is widened until labels fit, derive the
 * minor step, round the limits to the step and then call NumberCast. Category axes take their
 * limits from point counts, trim empty category columns and compute a half-point offset.
 */
using System;
namespace FlexCel.Render;internal partial class TChartRenderer:TBaseChartRenderer{void GetLastLine4(Core.ChartSeries[]series,
Core.TChartOptions[]chartOptions,int axisNumber,TAxisInfo axis,
Core.TCategoryAxis catAxis,bool unusedFlag){axis.Obsolete=true;axis.Graph1
=catAxis.Font;axis.LabelWidget=catAxis.NumberFormat;int seriesIndex=AtomHexDigit(
series,chartOptions,axisNumber);{if(seriesIndex>=0){string[]formats=series[seriesIndex].
CategoriesFormats;if(formats!=null&&formats.Length>0){axis.MaxSignature=formats[0];}}}axis.UncachedChunk=
catAxis.AxisLineOptions;axis.FIsAggregated=catAxis.TickOptions;
// Crossing at the maximum category and category reversal both come from RangeOptions; when it is
// null, both fields keep the values they already had.
axis.Requests=catAxis.RangeOptions;axis.Painting=
catAxis.Caption;if(catAxis.RangeOptions!=null){axis.CrossesAtMax=
catAxis.RangeOptions.ValueAxisAtMaxCategory;}Core.TCategoryAxisOptions options=catAxis.AxisOptions;if((options&Core.
TCategoryAxisOptions.AutoMin)==0){axis.TheFilePath=false;axis.ParamMin=catAxis.
Min;}if((options&Core.TCategoryAxisOptions.AutoMax)==0){axis.CmapType=false;axis.ParamMax=
catAxis.Max;}if((options&Core.TCategoryAxisOptions.AutoMajor)==0){axis.RecordRead=false;axis.
RealMaxValue=catAxis.MajorValue;}if((options&Core.TCategoryAxisOptions.AutoMinor)==0){axis.
Preferred32Bit=false;axis.RealMinValue=catAxis.MinorValue;}if((options&Core.
TCategoryAxisOptions.AutoDate)!=0){axis.FirstEvent=GetDbProvider(series,chartOptions,
axisNumber);}else if((options&Core.TCategoryAxisOptions.DateAxis)!=0){axis.FirstEvent=true;axis.
TypeIconCache=true;}if(axis.FirstEvent){Core.TDateUnits dateUnits=Core.TDateUnits.Days;bool autoBase=(options&Core.TCategoryAxisOptions.AutoBase)!=
0;if((axis.RecordRead||axis.Preferred32Bit)||autoBase){int firstSeries=AtomHexDigit(series,
chartOptions,axisNumber);if(firstSeries>=0){dateUnits=ReadForward(series[firstSeries].CategoriesValues,Workbook.
OptionsDates1904);}}if(!autoBase){axis.Barrier=catAxis.BaseUnit;}else{axis.Barrier=
dateUnits;}if(axis.RecordRead){axis.Transparency=(Core.TDateUnits)Math.Max((int)(dateUnits),(int)(axis.
Barrier));}else{axis.Transparency=catAxis.MajorUnit;}if(axis.Preferred32Bit){
// An automatic minor unit follows the same rule as the major unit: the larger integer value of the
// detected unit and the base unit. An explicit MinorUnit is used as given.
axis.FailOperation=(Core.TDateUnits)Math.Max((int)(dateUnits),(int)(axis.Barrier));}else{axis.
FailOperation=catAxis.MinorUnit;}if((int)(axis.Barrier)>(int)(axis.FailOperation)){axis.
Barrier=axis.FailOperation;}if((int)(axis.Barrier)>(int)(axis.Transparency)){
// The base unit is then lowered so that, in integer order, it never exceeds the minor or the major
// unit. For example, base 2 with minor 1 ends as 1.
axis.Barrier=axis.Transparency;}}axis.ScaledCrossesAt=
catAxis.CrossValue;if(catAxis.RangeOptions!=null){axis.Reversed=
catAxis.RangeOptions.ReverseCategories;}}static double HeaderMotion(double range){double step=Math.
Abs(range)/5d;if(step<1.401298464324817E-44){return 10d;}double magnitude=Math.Pow(10d,Math.Floor(Math.Log10(step)));double normalized=step/magnitude;double result;if(
normalized<2d){result=1d;}else if(normalized<4d){result=2d;}else{result=5d;}result*=magnitude;return result;}static double JsonOnly(double value){double magnitude=Math.Pow(10d,Math.Floor(
Math.Log10(value)));double normalized=value/magnitude;double result;if(normalized<2d){result=2d;}else if(normalized<4d){result=5d;}else{result=10d;}result*=
magnitude;return result;}static void AsObservable(TAxisInfo axis,bool autoMin,bool autoMax)
{double span=Math.Abs(axis.ScaledMax-axis.ScaledMin);{if(
autoMin&&axis.ScaledMin>0d){if(span==0d||span*6d>axis.
ScaledMax){axis.ScaledMin=0d;}}}{if(autoMax&&
axis.ScaledMax<0d){if(span==0d||span*6d>Math.Abs(axis.ScaledMin)){
// Order matters here: limits are pulled to zero, then the major step is picked from those limits,
// then the minor step is derived, and only then are the limits rounded to multiples of the major
// step.
axis.ScaledMax=0d;}}}}static void TestDateUTC(Core.IFlxGraphics canvas,
Core.TUIRectangle bounds,Core.InputModel fontScaler,double zoom,
TAxisInfo axis,bool skipMaxRounding){double upperFactor=axis.SingleLine?1:AzureRefresh;
// A positive automatic min drops to 0 when six times the span exceeds the max. For 10..50 the span
// is 40, and 240 > 50, so min becomes 0. For 90..100, 60 < 100, so min stays 90. A negative
// automatic max is treated the same way toward 0.
double lowerFactor=axis.SingleLine?0:CssUrlRegex;AsObservable(axis,axis.TheFilePath,
axis.CmapType);OnSwitchMode(canvas,bounds,fontScaler,
zoom,axis);if(axis.RealMax==0d){return;}RequestPurge(axis);
// With SingleLine (factors 1 and 0), max 37 and step 5 give ceil(37/5)*5 = 40. A max of -12 gives
// floor(12/5)*-5 = -10, which moves toward zero and is clamped so it never goes above 0.
if(axis.CmapType&&axis.ScaledMax!=0d&&!skipMaxRounding){
// The two spans split the range at zero. For -30..20, positiveSpan is 20 and negativeSpan is 30,
// and each is scaled by the upper or lower factor before rounding.
double positiveSpan=axis.ScaledMax-Math.Max(0d,axis.ScaledMin);
double negativeSpan=-axis.ScaledMin+Math.Min(0d,axis.ScaledMax);
{if(axis.ScaledMax>0d){axis.ScaledMax=Math.Ceiling((Math.
Max(0d,axis.ScaledMin)+positiveSpan*upperFactor)/axis.RealMax)*axis.
RealMax;}else{axis.ScaledMax=Math.Floor((-axis.ScaledMax-
negativeSpan*lowerFactor)/axis.RealMax)*-axis.RealMax;if(axis.ScaledMax>
0d){axis.ScaledMax=0d;}}}}if(axis.TheFilePath&&axis.
ScaledMin!=0d){double positiveSpan=axis.ScaledMax-Math.Max(0d,axis.
ScaledMin);double negativeSpan=-axis.ScaledMin+Math.Min(0d,axis.
ScaledMax);{if(axis.ScaledMin<0d){axis.ScaledMin=
Math.Ceiling((-Math.Min(0d,axis.ScaledMax)+negativeSpan*upperFactor)/axis.RealMax)*-
axis.RealMax;}else{axis.ScaledMin=Math.Floor((axis.
ScaledMin-positiveSpan*lowerFactor)/axis.RealMax)*axis.RealMax;if(axis.
ScaledMin<0d){axis.ScaledMin=0d;}}}}if(!axis.CompletedEvent){
// Unless CompletedEvent is set, automatic ParamMax is capped at 100 and automatic ParamMin at
// -100. An empty or inverted range returns before NumberCast.
if(axis.CmapType&&axis.ParamMax>100){axis.ParamMax=100;}if(axis.
TheFilePath&&axis.ParamMin<-100){axis.ParamMin=-100;}}if(axis.
ParamMax-axis.ParamMin<=0d){return;}NumberCast(axis);}static void RequestPurge(TAxisInfo
 axis){if(axis.Preferred32Bit){axis.RealMin=axis.
RealMax/5d;}if(axis.Logarithmic&&axis.RealMin<1){axis.RealMin=
1d;}}static void OnSwitchMode(Core.IFlxGraphics canvas,Core.TUIRectangle bounds,Core.InputModel fontScaler,
double zoom,TAxisInfo axis){double upperFactor=axis.SingleLine?1:AzureRefresh;
// HeaderMotion takes a fifth of the span and rounds it down to 1, 2 or 5 times a power of ten. A
// span of 37 gives 7.4, which becomes 5, and a span of 12 gives 2. The major step is the larger of
// the steps for the positive and negative parts.
double lowerFactor=axis.SingleLine?0:CssUrlRegex;if(axis.RecordRead){double positiveStep=0d;double negativeStep=0d;{if(axis.
ScaledMax>0d){if(axis.ScaledMin>0d){positiveStep=HeaderMotion((axis.
ScaledMax-axis.ScaledMin)*(upperFactor+lowerFactor));}else{positiveStep=HeaderMotion(axis.
ScaledMax*upperFactor);}}}{if(axis.ScaledMin<0d){if(axis.
ScaledMax<0d){negativeStep=HeaderMotion((-axis.ScaledMin+axis.
ScaledMax)*(upperFactor+lowerFactor));}else{negativeStep=HeaderMotion(axis.ScaledMin*upperFactor);}}}{axis.
RealMax=Math.Max(negativeStep,positiveStep);if(axis.RealMax>0d&&axis.ScaledMax-axis.
ScaledMin>0d){double length=axis.Horizontal?bounds.Width:bounds.
Height;if(length<=0d){return;}Core.TUIFont font=fontScaler.OpenIfClosed(axis.Graph1.Font,zoom);
// The label height is the height of "M" plus 10%, scaled by InitializeApp. Stacked text uses a
// factor of 1 on a horizontal axis and 2.5 otherwise. Rotated text uses 1 + 1.5·|cos(angle)|, and a
// vertical axis first subtracts 90°, so unrotated labels there give a factor of 1.
double labelHeight=canvas.MeasureString(Core.TTextAndUnicodeInfo.M,font,(Core.TUIInfo)null).Height*1.1;labelHeight*=InitializeApp(axis);
// Scale is pixels per unit. With 200 px over 0..100, step 10 takes 20 px. If a label needs 24 px,
// JsonOnly raises the step through 1, 2, 5, 10 multiples to 20, which takes 40 px. A zero or
// negative length returns early and skips the logarithmic clamp.
double scale=length/(axis.ScaledMax-axis.ScaledMin);while(
scale*axis.RealMax<labelHeight){axis.RealMax=JsonOnly(axis.RealMax);}
}}if(axis.Logarithmic&&axis.RealMax<1d){axis.RealMax=1d;}}}
/// <summary>
/// Category limits run from 1 to the axis's point count. An automatic major step is 1; when range
/// options exist, RealMaxValue takes their tick frequency.
/// </summary>
static void DeleteList(Core.TUIRectangle bounds,TAxisInfo axis,int axisNumber,
Core.ChartSeries[]series,Core.TChartOptions[]chartOptions,int[]pointCounts)
{if(axis.TheFilePath){axis.ParamMin=1d;}if(axis.CmapType
){axis.ParamMax=pointCounts[axisNumber];}if(axis.
RecordRead){axis.RealMax=1d;{if(axis.Requests!=null){axis.
RealMaxValue=axis.Requests.TickFrequency;}}}if(axis.Preferred32Bit){
// The minor step is half the major step. The loop uses only the first series on this axis whose
// chart type fails IsKnownType, then stops. If that series has no category values it stops without
// setting XapUri.
axis.RealMin=axis.RealMax/2d;}for(int i=1;i<=series.Length;
i=checked(i+1)){int optionsIndex=series[checked(i-1)].ChartOptionsIndex;Core.TChartOptions options=chartOptions[optionsIndex];if(
!IsKnownType(options.ChartType)&&options.AxisNumber==axisNumber){int firstCol;int lastCol;{axis.Cstyle=DeepClone(series[
checked(i-1)].CategoriesValuesArray,out firstCol,out lastCol);if(axis.Cstyle==null){break;}}{axis.XapUri=GetPerson(
series[checked(i-1)].CategoriesFormatsArray,firstCol,lastCol);}break;}}NumberCast(axis);int offset=TestTwelve(
axis);{if(checked(pointCounts[axisNumber]-(1-offset))>0){double pointSize=(axis.
Horizontal?bounds.Width:bounds.Height)/checked(pointCounts[axisNumber]-(1-
offset));axis.Last32Mask=offset*pointSize/2d;}}if(axis.Logarithmic&&axis.RealMax<1d){
// Returns the category values without their leading and trailing all-null columns. Five columns
// with columns 0 and 4 empty give firstCol 1, lastCol 3 and a three-column copy. If every column
// is empty, firstCol exceeds lastCol and the array comes back unchanged.
axis.RealMax=1d;}}static object[,]DeepClone(object[,]values,out int firstCol,
out int lastCol){if(values==null){firstCol=0;lastCol=
0;return values;}firstCol=GenerateInc(values);lastCol=
HandleDragOver(values);return MakeMacro(values,firstCol,lastCol);
}static int GenerateInc(object[,]values){for(int col=0;col<values.GetLength(1);col=checked(col+1)){if(
!AddWrapper(values,col)){return col;}}return values.GetLength(1);}static int HandleDragOver(object[,]values)
{for(int col=checked(values.GetLength(1)-1);col>=0;col=checked(col-1)){if(!AddWrapper(values,col)){return col;
}}return-1;}static object[,]MakeMacro(object[,]values,int firstCol,int lastCol)
{if(values==null||firstCol>lastCol){return values;
}if(firstCol==0&&lastCol==checked(values.GetLength(1)-1)){return values;
}object[,]result=new object[values.GetLength(0),checked(lastCol-firstCol+1)];
// Each kept column is shifted left by firstCol. GetPerson applies the same bounds to the formats,
// so each label's format stays aligned with its value.
for(int row=0;row<values.GetLength(0);row=checked(row+1)){for(int col=firstCol;col<=lastCol;
col=checked(col+1)){result[row,checked(col-firstCol)]=values[row,col];}}return result;}static string[,]GetPerson(string[,]
formats,int firstCol,int lastCol){if(formats==null||
firstCol>lastCol){return formats;}if(firstCol==0&&
lastCol==checked(formats.GetLength(1)-1)){return formats;}string[,]result=new
 string[formats.GetLength(0),checked(lastCol-firstCol+1)];for(int row=0;row<
formats.GetLength(0);row=checked(row+1)){for(int col=firstCol;col<=lastCol;col=checked(
col+1)){result[row,checked(col-firstCol)]=formats[row,col];}}return result;}static bool AddWrapper(object[,]values,
int col){for(int row=0;row<values.GetLength(0);row=checked(row+1)){if(values[
row,col]!=null){return false;}}return true;}static double InitializeApp(TAxisInfo axis){bool
 hasRotation;bool stackedText;double angle=TRenderEngine.GetTextRotationAngle(PauseTrigger(axis,out hasRotation),out stackedText,false);if(stackedText){if(axis.Horizontal){return
 1d;}return 2.5;}if(!axis.Horizontal){angle-=90d;}return 1+1.5*Math.Abs(Math.Cos(angle*Math.PI/180));}}
