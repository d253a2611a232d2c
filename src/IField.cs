using Rhino.Geometry;

namespace Isopod
{
  /// <summary>
  /// A scalar function of a point.
  /// </summary>
  public interface IField
  {
    double ValueAt(Point3d P);

    Vector3f NormalAt(Point3d P, double sampleDistance);
  }
}
