/*
 * Two-coordinate value used for annotation vertices. Its empty constructor leaves both coordinates
 * at zero.
 */
using System;

namespace Models
{
    public class Point
    {
        public Double X { get; set; }
        public Double Y { get; set; }

        public Point ()
        {

        }
        public Point (Double X, Double Y)
        {
            this.X = X;
            this.Y = Y;
        }
    }
}
