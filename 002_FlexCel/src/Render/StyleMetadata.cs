/*
 * Declares four small internal enumerations for the rendering code, with three, three, four and
 * five named members.
 */
using System;
using FlexCel.Core;
using System.Diagnostics.CodeAnalysis;

namespace FlexCel.Render
{
	internal enum ErrorCodes { CreatorMaps, OutputModel, Mechanism }

	internal enum HttpEntity { TimeProvider, FdPinvokeImpl, Token }

	internal enum ParameterType { RunOnce, RunCount, BaseDictionary, Import }

	internal enum ScriptHost { FinallyBlock, Tablename, VNodeEndPoint, VS2010Solution, UtcNow }
}
