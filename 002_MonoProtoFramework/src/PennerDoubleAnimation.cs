/*
 * Easing curves that turn an elapsed time t into a value that starts at b and heads toward b + c
 * over duration d. Each method first scales t by d into a fraction of the duration. Each curve's
 * shape comes from a polynomial, exponential, circular, sine or piecewise formula of that
 * fraction. The Equations enum lists the same names as the methods.
 */
using System;

namespace MonoProtoFramework
{
    /// <summary>
    /// Robert Penner's easing equations. Each takes t: current time, b: start value,
    /// c: change in value, d: duration, and returns the eased value at t.
    /// </summary>
    public static class PennerDoubleAnimation
    {
        /// <summary>
        /// The equations this class offers, by name.
        /// </summary>
        public enum Equations
        {
            Linear,
            QuadEaseOut,
            CubicEaseIn,
            CubicEaseOut,
            QuartEaseOut,
            ExpoEaseOut,
            CircEaseInOut,
            ElasticEaseOut,
            BackEaseIn,
            BackEaseOut,
            BackEaseInOut,
            BounceEaseOut,
        }

        public static double Linear(double t, double b, double c, double d)
        {
            return c * t / d + b;
        }

        public static double QuadEaseOut(double t, double b, double c, double d)
        {
            // t is reassigned to the fraction f, so this is c*f*(2-f): for t=1 and d=2, f=0.5
            // gives b + 0.75c.
            return -c * (t /= d) * (t - 2) + b;
        }

        public static double CubicEaseIn(double t, double b, double c, double d)
        {
            return c * (t /= d) * t * t + b;
        }

        public static double CubicEaseOut(double t, double b, double c, double d)
        {
            // t becomes f-1, so the curve is (f-1)^3+1: at f=0.5 that is -0.125+1, giving b +
            // 0.875c.
            return c * ((t = t / d - 1) * t * t + 1) + b;
        }

        public static double QuartEaseOut(double t, double b, double c, double d)
        {
            return -c * ((t = t / d - 1) * t * t * t - 1) + b;
        }

        public static double ExpoEaseOut(double t, double b, double c, double d)
        {
            // The exponential form only reaches c*(1-1/1024) at t=d, so the end point is returned
            // exactly.
            return (t == d) ? b + c : c * (-Math.Pow(2, -10 * t / d) + 1) + b;
        }

        public static double CircEaseInOut(double t, double b, double c, double d)
        {
            // t is rescaled so the first half of the duration runs 0 to 1 and the second 1 to 2;
            // the second branch subtracts 2 to reuse the same circle.
            if ((t /= d / 2) < 1)
                return -c / 2 * (Math.Sqrt(1 - t * t) - 1) + b;
            return c / 2 * (Math.Sqrt(1 - (t -= 2) * t) + 1) + b;
        }

        public static double ElasticEaseOut(double t, double b, double c, double d)
        {
            // At t=0 the sine term is sin(-pi/2) = -1, so the result is -c+c+b = b; the last step
            // returns b + c exactly.
            if ((t /= d) == 1)
                return b + c;
            double p = d * 0.3;
            double s = p / 4;
            return c * Math.Pow(2, -10 * t) * Math.Sin((t * d - s) * (2 * Math.PI) / p) + c + b;
        }

        public static double BackEaseIn(double t, double b, double c, double d = 1)
        {
            // The curve dips below b before rising: at f=0.5 it gives about b - 0.088c.
            return c * (t /= d) * t * ((1.70158 + 1) * t - 1.70158) + b;
        }

        public static double BackEaseOut(double t, double b, double c, double d = 1)
        {
            return c * ((t = t / d - 1) * t * ((1.70158 + 1) * t + 1.70158) + 1) + b;
        }

        public static double BackEaseInOut(double t, double b, double c, double d)
        {
            double s = 1.70158 * 1.525;
            if ((t /= d / 2) < 1)
                return c / 2 * (t * t * ((s + 1) * t - s)) + b;
            return c / 2 * ((t -= 2) * t * ((s + 1) * t + s) + 2) + b;
        }

        public static double BounceEaseOut(double t, double b, double c, double d)
        {
            // Four parabolas, split at 1, 2 and 2.5 over 2.75; 7.5625 is 2.75 squared, so the
            // first reaches c at its boundary, and each later branch shifts t to its segment and
            // adds that segment's floor.
            if ((t /= d) < (1 / 2.75))
                return c * (7.5625 * t * t) + b;
            else if (t < (2 / 2.75))
                return c * (7.5625 * (t -= (1.5 / 2.75)) * t + .75) + b;
            else if (t < (2.5 / 2.75))
                return c * (7.5625 * (t -= (2.25 / 2.75)) * t + .9375) + b;
            else
                return c * (7.5625 * (t -= (2.625 / 2.75)) * t + .984375) + b;
        }
    }
}
