using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Grasshopper.Kernel;
using Isopod;
using KangarooSolver;
using Rhino.Display;
using Rhino.Geometry;
using Xunit;

public class ComponentTests
{
  class Fn : Field
  {
    readonly Func<Point3d, double> f;
    public Fn(Func<Point3d, double> f) { this.f = f; }
    public override double ValueAt(Point3d P) { return f(P); }
  }

  class XPlusIY : ComplexField
  {
    public override System.Numerics.Complex ValueAt(Point3d P) { return new System.Numerics.Complex(P.X, P.Y); }
  }

  class Preview : IGH_PreviewArgs
  {
    public DisplayPipeline Display { get; } = new DisplayPipeline();
  }

  /// <summary>
  /// On a Quad mesh, X gives back the numbers the quad was built from.
  /// </summary>
  static readonly Fn X = new Fn(P => P.X);
  /// <summary>
  /// Negative inside the sphere of radius 2 about the origin.
  /// </summary>
  static readonly Fn Sphere = new Fn(P => P.DistanceTo(Point3d.Origin) - 2);

  /// <summary>Runs the component as Grasshopper does; a null input stays empty. Gives the first output's data.</summary>
  static List<object> Solve(GH_Component component, params object[] inputs)
  {
    for (int i = 0; i < inputs.Length; i++)
      if (inputs[i] != null) component.Params.Input[i].VolatileData.Add(inputs[i]);
    component.ComputeData();
    // Null when the component registers no outputs, which the FieldTexture test relies on.
    return component.Params.Output.FirstOrDefault()?.VolatileData;
  }

  static Mesh Quad(params double[] xs)
  {
    Mesh mesh = new Mesh();
    // Quad(0.375, …) puts its first vertex at (0.375, 0.140625, 0).
    foreach (double x in xs) mesh.Vertices.Add(x, x * x, 0);
    mesh.Faces.AddFace(0, 1, 2, 3);
    return mesh;
  }

  static (Mesh mesh, string texture) Drawn(GH_Component component)
  {
    Preview preview = new Preview();
    component.DrawViewportMeshes(preview);
    (Mesh mesh, DisplayMaterial material) = Assert.Single(preview.Display.ShadedMeshes);
    return (mesh, material.GetBitmapTexture().FileName);
  }

  static double[] V(Mesh mesh)
  {
    Assert.All(mesh.TextureCoordinates, t => Assert.Equal(0, t.X));
    return mesh.TextureCoordinates.Select(t => Math.Round((double)t.Y, 5)).ToArray();
  }

  [Fact]
  public void FieldTextureBouncesTheScaledValueAndDrawsTheMesh()
  {
    FieldTexture component = new FieldTexture();
    Assert.Null(Solve(component, X, Quad(0.375, 0.625, -0.375, 0.1), 0.05, "/textures/gradient.png"));
    (Mesh mesh, string texture) = Drawn(component);
    // Expected v for the field values 0.375, 0.625, -0.375 and 0.1, in vertex order.
    Assert.Equal(new[] { 0.875, 0.625, 0.125, 0.6 }, V(mesh));
    Assert.Equal("/textures/gradient.png", texture);
    Assert.Equal(mesh.GetBoundingBox(false).Max, component.ClippingBox.Max);
    Assert.Equal(mesh.GetBoundingBox(false).Min, component.ClippingBox.Min);
  }

  [Fact]
  public void FieldTexture2ScalesTheValueAndOutputsTheDrawnMesh()
  {
    FieldTexture2 component = new FieldTexture2();
    Mesh mesh = (Mesh)Assert.Single(Solve(component, X, Quad(0.375, 0.625, -0.375, 0.1), 2.0, "/textures/rainbow.png"));
    // v is twice the field value, with no clamping to 0..1: -0.375 gives -0.75.
    Assert.Equal(new[] { 0.75, 1.25, -0.75, 0.2 }, V(mesh));
    // The output mesh and the drawn mesh are expected to be the same object.
    Assert.Same(mesh, Drawn(component).mesh);
  }

  [Fact]
  public void ComplexTextureMapsRealAndImaginaryParts()
  {
    // Inputs are the field, the mesh, an empty third input, 2.0, 0.3, -0.2 and the texture path.
    Mesh mesh = (Mesh)Assert.Single(Solve(new ComplexTexture(), new XPlusIY(), Quad(0.5, 1, -1, 2), null, 2.0, 0.3, -0.2, "/textures/checker.png"));
    // Vertex 0 is (0.5, 0.25): 0.5 · 5 / π ≈ 0.796, minus 0.3 gives about 0.50.
    Assert.Equal(0.80 - 0.3, mesh.TextureCoordinates[0].X, 2);
    for (int i = 0; i < 4; i++)
    {
      Assert.Equal(mesh.Vertices[i].X * 5 / Math.PI - 0.3, mesh.TextureCoordinates[i].X, 5);
      Assert.Equal(mesh.Vertices[i].Y * 2 / Math.PI + 0.2, mesh.TextureCoordinates[i].Y, 5);
    }
  }

  [Fact]
  public void FieldGoalPullsPointsOntoTheZeroSetInOneStep()
  {
    // Sphere values are 1, about -1.293 and 1.
    Point3d[] points = { new Point3d(3, 0, 0), new Point3d(0, 0.5, 0.5), new Point3d(-1, 2, 2) };
    FieldGoal component = new FieldGoal();
    // The points go in item by item; the null passed below leaves this input as it is.
    component.Params.Input[1].VolatileData.AddRange(points.Cast<object>());
    GoalObject goal = (GoalObject)Assert.Single(Solve(component, Sphere, null, 0.7));
    Assert.Equal(points, goal.PPos);
    // One weight per point, the 0.7 input repeated.
    Assert.Equal(new[] { 0.7, 0.7, 0.7 }, goal.Weighting);

    // The solver's part: particles in another order, matched to the goal's points through PIndex.
    List<Particle> particles = points.Reverse().Select(p => new Particle { Position = p }).ToList();
    goal.PIndex = new[] { 2, 1, 0 };
    goal.Calculate(particles);
    for (int i = 0; i < 3; i++) particles[goal.PIndex[i]].Position += goal.Move[i];
    Assert.All(particles, p => Assert.Equal(0, Sphere.ValueAt(p.Position), 6));
  }

  [Fact]
  public void IsoCutMeshKeepsTheNegativeSideAndCutsOnTheZeroSet()
  {
    // Spacing 0.6 over -3..3, so the radius-2 circle crosses many edges.
    Mesh grid = Mesh.CreateFromPlane(Plane.WorldXY, new Interval(-3, 3), new Interval(-3, 3), 10, 10);
    Mesh cut = (Mesh)Assert.Single(Solve(new isoCutMesh(), grid, Sphere));
    // The component cuts the edges of the grid's triangles.
    grid.Faces.ConvertQuadsToTriangles();
    int crossings = Enumerable.Range(0, grid.TopologyEdges.Count).Count(e =>
    {
      Rhino.IndexPair ends = grid.TopologyEdges.GetTopologyVertices(e);
      return Sphere.ValueAt(grid.TopologyVertices[ends.I]) < 0 != Sphere.ValueAt(grid.TopologyVertices[ends.J]) < 0;
    });
    double[] values = Enumerable.Range(0, cut.Vertices.Count).Select(i => Sphere.ValueAt(cut.Vertices.Point3dAt(i))).ToArray();
    Assert.All(values, v => Assert.True(v < 0.001));
    // One output vertex on the zero set per crossing edge, so neighbouring triangles share each
    // cut vertex.
    Assert.Equal(crossings, values.Count(v => Math.Abs(v) < 0.001));
    Assert.Equal(cut.Vertices.Count, cut.Normals.Count);
    Assert.True(cut.Faces.Count > 0 && cut.IsValid);

    // Two triangles that share no vertex, so topology vertices are not mesh vertices, with normal Z
    // at x = 0 and X at x = 2.
    Mesh unwelded = new Mesh();
    // The first triangle's kept part has four corners and the second's three, yet the shared
    // diagonal's cut at (0.5, 1.5) is expected only once.
    foreach (Point3d p in new[] { new Point3d(0, 0, 0), new Point3d(2, 0, 0), new Point3d(0, 2, 0), new Point3d(2, 0, 0), new Point3d(2, 2, 0), new Point3d(0, 2, 0) })
    {
      unwelded.Vertices.Add(p);
      unwelded.Normals.Add(p.X == 0 ? Vector3f.ZAxis : Vector3f.XAxis);
    }
    unwelded.Faces.AddFace(0, 1, 2);
    unwelded.Faces.AddFace(3, 4, 5);
    cut = (Mesh)Assert.Single(Solve(new isoCutMesh(), unwelded, new Fn(P => P.X - 0.5)));
    Assert.Equal(new[] { 0, 0, 0, 0.5, 0.5, 0.5 }, cut.Vertices.Select(v => Math.Round((double)v.X, 5)).Order());
    Assert.True(cut.Faces.Count == 2 && cut.IsValid);
    // Each cut lies a quarter of the way from x = 0, so its normal blends Z and X in that ratio.
    Assert.All(Enumerable.Range(0, cut.Vertices.Count).Where(i => cut.Vertices[i].X > 0.25), i =>
    {
      // Blending Z and X as 0.75 and 0.25 gives (0.25, 0, 0.75), whose length is √0.625, so the
      // unit normal is (1, 0, 3) / √10.
      Assert.Equal(1 / Math.Sqrt(10), cut.Normals[i].X, 5);
      Assert.Equal(3 / Math.Sqrt(10), cut.Normals[i].Z, 5);
    });

    // A mesh without normals gets them.
    cut = (Mesh)Assert.Single(Solve(new isoCutMesh(), Quad(0.375, 0.625, -0.375, 0.1), X));
    Assert.Equal(cut.Vertices.Count, cut.Normals.Count);
  }

  [Fact]
  public void NormalAtIsTheUnitGradient()
  {
    // The gradient (2, -1, 2) has length 3; since the field is linear, the sample distance does
    // not change the result.
    Vector3f n = new Fn(P => 2 * P.X - P.Y + 2 * P.Z).NormalAt(new Point3d(1, 2, 3), 0.01);
    Assert.Equal(2 / 3.0, n.X, 5);
    Assert.Equal(-1 / 3.0, n.Y, 5);
    Assert.Equal(2 / 3.0, n.Z, 5);
  }

  [Fact]
  public void WithoutMeshOrPathATextureUsesThePlaneAndThePackageFile()
  {
    // On Unix, .NET takes ApplicationData from XDG_CONFIG_HOME, so the package folder is made
    // under a fresh temporary directory.
    Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Directory.CreateTempSubdirectory().FullName);
    string package = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\McNeel\Rhinoceros\packages\8.0\Isopod\";
    Directory.CreateDirectory(Path.Combine(package, "textures"));
    File.WriteAllText(Path.Combine(package, "other.png"), "");
    FieldTexture2 component = new FieldTexture2();
    // Only the field is given, with no mesh or path, and rainbow.png does not exist yet, so no
    // output is expected; other.png alone is not enough.
    Assert.Empty(Solve(component, X));

    string texture = Path.Combine(package, "textures", "rainbow.png");
    File.WriteAllText(texture, "");
    // ComputeData clears the empty output first, so the single item comes from this second solve.
    component.ComputeData();
    Mesh mesh = (Mesh)Assert.Single(component.Params.Output[0].VolatileData);
    Assert.Equal(236 * 236, mesh.Vertices.Count);
    // The material keeps the file name with its separators made '/' and doubled ones merged.
    Assert.Equal(texture.Replace('\\', '/').Replace("//", "/"), Drawn(component).texture);
  }

  [Fact]
  public void AnItemThatIsNotAFieldGivesNoOutput()
  {
    // A string is not a Field, so GetData returns false; empty output is expected rather than an
    // exception.
    Assert.Empty(Solve(new FieldGoal(), "sphere", new Point3d(1, 0, 0)));
  }
}
