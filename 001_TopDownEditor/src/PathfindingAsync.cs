/*
 * Plain data holders for route finding. One holds a route's end points, a flag and a callback for
 * the computed stack of points, and two pair a route or a path with a MovementComponent.
 */
using Microsoft.Xna.Framework;
using System;
using System.Collections.Generic;

namespace TopDownEditor
{
    public class RouteToCalculate
    {
        public Point start;
        public Point end;
        public bool ignoreThrowCollision;
        public Action<Stack<Point>> calculatedRoute;
    }

    public class PathRequest
    {
        public RouteToCalculate Data { get; set; }
        public MovementComponent Target { get; set; }
    }

    public class PathResult
    {
        public Stack<Point> Path { get; set; }
        public MovementComponent Target { get; set; }
    }


}
