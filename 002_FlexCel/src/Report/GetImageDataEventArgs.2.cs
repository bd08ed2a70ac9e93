using System.Collections.Generic;
using FlexCel.Core;
using FlexCel.Render;

namespace FlexCel.Report;
#region Event Handlers

/// <summary>
/// Signature for a GetImageData event.
/// </summary>
public delegate void GetImageDataEventHandler(object? sender, GetImageDataEventArgs e);

/// <summary>
/// Signature for a GetInclude event.
/// </summary>
public delegate void GetIncludeEventHandler(object? sender, GetIncludeEventArgs e);
#endregion
