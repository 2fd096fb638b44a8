// Stand-in for the dynamics engine: the mass part of a body's mass matrix.
namespace System.Physics.RidgedBody.NewtonDynamics.Api
{
    public struct MassMatrix
    {
        public MassMatrix(double mass)
        {
            Mass = mass;
        }

        public double Mass { get; }
    }
}
