using Grasshopper;
using System.Numerics;
using Rhino.Geometry;
using Grasshopper.Kernel;
using KangarooSolver;
using Rhino.Display;

namespace Isopod
{
  /// <summary>
  /// Represents a field of complex values.
  /// </summary>
  public abstract class ComplexField : IComplexField
  {
    /// <summary>
    /// Retrieves the value of the IComplexField at a given position.
    /// </summary>
    /// <param name="P">Position at which to sample the IField</param>
    public abstract Complex ValueAt(Point3d P);

    /// <summary>
    /// Constructs an instance of the field.
    /// </summary>
    protected ComplexField() 
    {
    }
  }
}
