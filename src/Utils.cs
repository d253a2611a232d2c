using System;
using Rhino.Geometry;

namespace Isopod
{
  public static class Utils
  {
    /// <summary>
    /// Finds the point of segment AB where f is zero by false position, given the values at the
    /// ends, which lie on opposite sides of zero. Stops once |f| is under dist, or after nIter steps.
    /// </summary>
    public static Point3d rootFind(IField f, Point3d A, Point3d B, double valA, double valB, int nIter, double dist)
    {
      Point3d P = A;
      for (int i = 0; i < nIter; i++)
      {
        P = A + (B - A) * (valA / (valA - valB));
        double val = f.ValueAt(P);
        if (Math.Abs(val) < dist) return P;
        if ((val < 0) == (valA < 0)) { A = P; valA = val; }
        else { B = P; valB = val; }
      }
      return P;
    }
  }
}
