/*
 * A grid cell that compares by value: ==, Equals and the hash all use both x and y, and + adds the
 * parts, so (2,3) + (1,-1) gives (3,2).
 */
using System;

namespace Abandoned.Structs
{
    /// <summary>
    /// A room's cell on the map grid.
    /// </summary>
    [Serializable]
    public struct Coordinate
    {
        public int x;
        public int y;

        public Coordinate(int x, int y)
        {
            this.x = x;
            this.y = y;
        }

        public static Coordinate operator +(Coordinate a, Coordinate b)
        {
            return new Coordinate(a.x + b.x, a.y + b.y);
        }

        public static bool operator ==(Coordinate a, Coordinate b)
        {
            return a.x == b.x && a.y == b.y;
        }

        public static bool operator !=(Coordinate a, Coordinate b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            return obj is Coordinate other && this == other;
        }

        public override int GetHashCode()
        {
            // Weighting x by 397 keeps (1,0) and (0,1) apart, hashing to 397 and 1.
            return x * 397 ^ y;
        }
    }
}
