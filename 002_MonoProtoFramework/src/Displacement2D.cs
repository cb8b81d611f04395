/*
 * Constant-acceleration kinematics measured from a fixed start time: displacement is v·t + ½·a·t²
 * and velocity is v + a·t. No position is kept, so callers add the returned change to their own
 * origin.
 */
using Microsoft.Xna.Framework;

namespace MonoProtoFramework {
    class Displacement2D {
        Vector2 initial_velocity;
        Vector2 constant_acceleration;
        double start_time;

        public Displacement2D(Vector2 vel, Vector2 acc, double starttime) {
            initial_velocity = vel;
            constant_acceleration = acc;
            start_time = starttime;
        }

        public Vector2 GetChangeInPosition(double current_time) {
            double deltat = current_time - start_time;
            // E.g. vel (10,0), acc (0,9.8), t=2 gives (20,0)+(0,19.6) = (20,19.6).
            return initial_velocity * (float)deltat + 0.5f * constant_acceleration * (float)deltat * (float)deltat;
        }

        public Vector2 GetFinalVelocity(double current_time) {
            float deltat_current = (float)(current_time - start_time);
            Vector2 current_velocity = initial_velocity + constant_acceleration * deltat_current;
            return current_velocity;
        }
    }
}
