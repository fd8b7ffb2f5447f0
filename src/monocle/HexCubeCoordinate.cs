using System;
using UnityEngine;

namespace jalvabex.prirovex.monocle
{
/// <summary>
/// Coordinate used in Island battle area for map controlling by pvp royale.
/// </summary>
[Serializable]
    public class HexAxialCoordinate
    {
        public int q;
        public int r;

        public HexAxialCoordinate()
        {
        }

        public HexAxialCoordinate(int column, int row)
        {
            q = column;
            r = row;
        }
    }

/// <summary>
/// Simplified representation for hex-based coordinates. 
/// </summary>
[Serializable]
public class HexCubeCoordinate
{
    public int x;
    public int y;
    public int z;

    public HexCubeCoordinate(int xCoord, int yCoord, int zCoord)
    {
        x = xCoord;
        y = yCoord;
        z = zCoord;

        // Cube coordinates must sum to zero; invalid input is only logged and kept.
        if ((x + y + z) != 0)
        {
            Debug.LogError("HexCubeCoordinate initialized with invalid coordinates");
        }
    }

    /// <summary>
    /// Axial q maps to x and r to z, with y derived so the sum is zero. Example: q 2, r -1 gives y
    /// -1.
    /// </summary>
    public HexCubeCoordinate (HexAxialCoordinate axialCoord)
    {
        x = axialCoord.q;
        z = axialCoord.r;
        y = -x - z;
    }

    /// <summary>
    /// Gets the cube coordinate distance between coordinates A and B
    /// </summary>
    /// <returns>The cube coordinate distance.</returns>
    /// <param name="coordA">Coordinate a.</param>
    /// <param name="coordB">Coordinate b.</param>
    public static int GetCubeCoordinateDistance(HexCubeCoordinate coordA, HexCubeCoordinate coordB)
    {
        // L1 normalization:
        return (Math.Abs(coordA.x - coordB.x) + Math.Abs(coordA.y - coordB.y) + Math.Abs(coordA.z - coordB.z)) / 2;
    }
}
}
