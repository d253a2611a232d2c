using System.Numerics;
using Rhino.Geometry;

namespace Isopod
{
  /// <summary>
  /// A complex function of a point.
  /// </summary>
  public interface IComplexField
  {
    Complex ValueAt(Point3d P);
  }
}
