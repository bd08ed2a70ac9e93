/*
 * Wraps a single TOneCellValue as an expression node. ZipCompare builds a fresh ByLengthHasher
 * context from the event data, evaluates the value at the event's offsets, and passes the result
 * through GetRequestNull.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Report
{	
/// <summary>
/// Use to evaluate expressions for detail
/// </summary>
internal class CloneStampTool : GoogleGraph
{
	TOneCellValue OutputMode;

    internal CloneStampTool(TOneCellValue IsSprite)
        : base(0)
	{
        OutputMode = IsSprite;
	}

	internal override StringSeq EndOffset
	{
		get
		{
			return (StringSeq)255;
		}
	}

	internal override object ZipCompare(LoggingLevel NewImageWidth, EventMessage InnerText, OrderLineItem MemberMapping, Int128 AboutMe, SearchPanel Buffers)
	{
		ByLengthHasher Fn = new ByLengthHasher();
		Fn.InlineVar = InnerText.ExternalIpEnv;
		Fn.Starting = InnerText.XmlOpenTag;
		// The file, the workbook and the view engines are copied in, so the value is evaluated
		// against the same state as the surrounding expression.
		Fn.ViewEngines = InnerText.TheWriter;

        OutputMode.NotOperator(InnerText.CronExpression, InnerText.NeverFloating, InnerText.HInstance, InnerText.FieldsBuilder, Fn);
		return GetRequestNull(Fn.TimesTriggered, InnerText.ItemsMoved);
	}

	/// <summary>
	/// Always false, whatever node it is given.
	/// </summary>
	internal override bool GetProcessName(GoogleGraph SecondsRunning)
	{
		return false;
	}

    internal TOneCellValue DependsOnMsSql()
	{
        return OutputMode;
	}
}}
