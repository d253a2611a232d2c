// Stand-in for the Kangaroo solver's goal and particle types: only the members that the plug-in
// uses. The solving loop is the caller's part.
using System.Collections.Generic;
using Rhino.Geometry;

namespace KangarooSolver
{
  public class Particle
  {
    public Point3d Position;
  }

  public class GoalObject
  {
    public Point3d[] PPos;
    public int[] PIndex;
    public Vector3d[] Move;
    public double[] Weighting;

    public virtual void Calculate(List<Particle> p)
    {
    }
  }
}
