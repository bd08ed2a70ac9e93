using System;


#nullable disable
namespace FlexCel.Core;

/// <summary>
/// Icon set of a conditional format. Each value is the code stored in the xls file plus one.
/// </summary>
public enum TCondFmtIconSet
{
	/// <summary>
	/// No icons.
	/// </summary>
	None = 0,

	/// <summary>
	/// 3 arrows.
	/// </summary>
	Set3Arrows = 1,

	/// <summary>
	/// 3 gray arrows.
	/// </summary>
	Set3ArrowsGray = 2,

	/// <summary>
	/// 3 flags.
	/// </summary>
	Set3Flags = 3,

	/// <summary>
	/// 3 traffic lights without rim.
	/// </summary>
	Set3TrafficLights1 = 4,

	/// <summary>
	/// 3 traffic lights with rim.
	/// </summary>
	Set3TrafficLights2 = 5,

	/// <summary>
	/// 3 signs.
	/// </summary>
	Set3Signs = 6,

	/// <summary>
	/// 3 circled symbols.
	/// </summary>
	Set3Symbols = 7,

	/// <summary>
	/// 3 symbols.
	/// </summary>
	Set3Symbols2 = 8,

	/// <summary>
	/// 4 arrows.
	/// </summary>
	Set4Arrows = 9,

	/// <summary>
	/// 4 gray arrows.
	/// </summary>
	Set4ArrowsGray = 10,

	/// <summary>
	/// Red to black.
	/// </summary>
	Set4RedToBlack = 11,

	/// <summary>
	/// 4 ratings.
	/// </summary>
	Set4Rating = 12,

	/// <summary>
	/// 4 traffic lights.
	/// </summary>
	Set4TrafficLights = 13,

	/// <summary>
	/// 5 arrows.
	/// </summary>
	Set5Arrows = 14,

	/// <summary>
	/// 5 gray arrows.
	/// </summary>
	Set5ArrowsGray = 15,

	/// <summary>
	/// 5 ratings.
	/// </summary>
	Set5Rating = 16,

	/// <summary>
	/// 5 quarters.
	/// </summary>
	Set5Quarters = 17,

	/// <summary>
	/// 3 stars.
	/// </summary>
	Set3Stars = 18,

	/// <summary>
	/// 3 triangles.
	/// </summary>
	Set3Triangles = 19,

	/// <summary>
	/// 5 boxes.
	/// </summary>
	Set5Boxes = 20,

	/// <summary>
	/// Same as None.
	/// </summary>
	NoIcons = None,

	/// <summary>
	/// Same as Set3Stars.
	/// </summary>
	ThreeStars = Set3Stars,

	/// <summary>
	/// Same as Set3Triangles.
	/// </summary>
	ThreeTriangles = Set3Triangles,

	/// <summary>
	/// Same as Set5Boxes.
	/// </summary>
	FiveBoxes = Set5Boxes,

	/// <summary>
	/// Same as Set3Stars.
	/// </summary>
	Stars3 = Set3Stars,

	/// <summary>
	/// Same as Set3Triangles.
	/// </summary>
	Triangles3 = Set3Triangles,

	/// <summary>
	/// Same as Set5Boxes.
	/// </summary>
	Boxes5 = Set5Boxes,
}
