using Grasshopper;
using Rhino.Geometry;
using Grasshopper.Kernel;
using KangarooSolver;
using Rhino.Display;

namespace Isopod
{
  /// <summary>
  /// Represents a scalar field.
  /// </summary>
  public abstract class Field : IField
  {
    /// <summary>
    /// Retrieves the value of the IField at a given position.
    /// </summary>
    /// <param name="P">Position at which to sample the IField</param>
    public abstract double ValueAt(Point3d P);

    /// <summary>
    /// Returns the normal vector of the positional grad of the field. Samples 
    /// in the tetrahedral directions evenly spaced around the radius given.
    /// </summary>
    /// <param name="P">position to evaluate normal at.</param>
    /// <param name="sampleDistance">radius at which to sample around the
    /// evaluation point.</param>
    public virtual Vector3f NormalAt(Point3d P, double sampleDistance)
    {
      // These are the four corner directions of a tetrahedron. They sum to zero, so a constant
      // field contributes nothing.
      Vector3d[] n = new Vector3d[] 
      { new Vector3d(1, -1, -1), 
        new Vector3d(-1, -1, 1),
        new Vector3d(-1, 1, -1),
        new Vector3d(1, 1, 1)};

      // The products of each direction with itself sum to 4·I, so this sum ≈ 4·h·grad f. Samples
      // lie √3·sampleDistance from P because the directions are not unit length.
      Vector3d normal = new Vector3d(
        n[0] * ValueAt(P + n[0] * sampleDistance) +
        n[1] * ValueAt(P + n[1] * sampleDistance) +
        n[2] * ValueAt(P + n[2] * sampleDistance) +
        n[3] * ValueAt(P + n[3] * sampleDistance)
        );
      // Only the direction is kept. If all four samples are equal, the sum is zero and no
      // direction results.
      normal.Unitize();

      return (Vector3f)normal;
    }

    /// <summary>
    /// Constructs an instance of the field.
    /// </summary>
    protected Field() 
    {
    }
  }
}
