// The host's part, as Grasshopper would do it through the stand-ins of stubs/: hands the example's
// fields to each of the plug-in's components, solves each once and prints what comes out.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Grasshopper.Kernel;
using Isopod;
using KangarooSolver;
using Rhino.Display;
using Rhino.Geometry;

/// <summary>
/// Distance from the sphere of radius 3 about (5, 5, 0): negative inside.
/// </summary>
class Sphere : Field
{
  /// <summary>
  /// Positive outside the sphere: (9, 5, 0) lies 4 from the centre and gives 1, (5, 6, 1) gives
  /// about -1.586, and (1, 1, 2) lies 6 away and gives 3.
  /// </summary>
  public override double ValueAt(Point3d P) { return P.DistanceTo(new Point3d(5, 5, 0)) - 3; }
}

/// <summary>
/// x + i·y of the point.
/// </summary>
class XPlusIY : ComplexField
{
  public override System.Numerics.Complex ValueAt(Point3d P) { return new System.Numerics.Complex(P.X, P.Y); }
}

/// <summary>
/// Receives what a component draws; its DisplayPipeline keeps the shaded meshes so Draw can read
/// them back.
/// </summary>
class Preview : IGH_PreviewArgs
{
  public DisplayPipeline Display { get; } = new DisplayPipeline();
}

static class Program
{
  /// <summary>
  /// Puts the inputs on the component (a list item by item; null leaves an input empty) and solves it.
  /// </summary>
  static GH_Component Solve(GH_Component component, params object[] inputs)
  {
    // Argument i fills the component's i-th registered input, so arguments follow the component's
    // input order; an extra argument throws.
    for (int i = 0; i < inputs.Length; i++)
    {
      // A list such as the points goes in item by item; a string is not an IList, so a texture
      // path stays one item.
      if (inputs[i] is IList items) component.Params.Input[i].VolatileData.AddRange(items.Cast<object>());
      else if (inputs[i] != null) component.Params.Input[i].VolatileData.Add(inputs[i]);
    }
    component.ComputeData();
    return component;
  }

  static Mesh Grid()
  {
    // Ten by ten quads over 0 to 10 in x and y: 121 vertices and 100 faces, with the sphere's
    // centre in the middle.
    return Mesh.CreateFromPlane(Plane.WorldXY, new Interval(0, 10), new Interval(0, 10), 10, 10);
  }

  static void Draw(GH_Component component)
  {
    Preview preview = new Preview();
    component.DrawViewportMeshes(preview);
    foreach ((Mesh mesh, DisplayMaterial material) in preview.Display.ShadedMeshes)
    {
      // For the 121-vertex grid n / 2 is 60, the vertex at (5, 5).
      int n = mesh.Vertices.Count;
      Console.WriteLine($"{component.Name}: drew {n} vertices with {Path.GetFileName(material.GetBitmapTexture().FileName)}; " +
        $"texture coordinates at vertices 0, {n / 2}, {n - 1}: {mesh.TextureCoordinates[0]} | {mesh.TextureCoordinates[n / 2]} | {mesh.TextureCoordinates[n - 1]}; " +
        $"clipping box {component.ClippingBox.Min} to {component.ClippingBox.Max}; {component.Params.Output.Sum(o => o.VolatileData.Count)} output item(s)");
    }
  }

  static void Main()
  {
    Sphere sphere = new Sphere();
    string textures = Path.Combine(AppContext.BaseDirectory, "Textures");
    // Null leaves the third input empty, so the component reads that input's default.
    Draw(Solve(new FieldTexture(), sphere, Grid(), null, Path.Combine(textures, "gradient.png")));
    Draw(Solve(new FieldTexture2(), sphere, Grid(), 0.1, Path.Combine(textures, "rainbow.png")));
    // The complex field, the mesh, four empty inputs left to their defaults, then the texture path
    // as the seventh input.
    Draw(Solve(new ComplexTexture(), new XPlusIY(), Grid(), null, null, null, null, Path.Combine(textures, "checker.png")));

    List<Point3d> points = new List<Point3d> { new Point3d(9, 5, 0), new Point3d(5, 6, 1), new Point3d(1, 1, 2) };
    // Inputs are the field, the point list and the weight; the first item of the first output is
    // the goal.
    GoalObject goal = (GoalObject)Solve(new FieldGoal(), sphere, points, 1.0).Params.Output[0].VolatileData[0];
    List<Particle> particles = goal.PPos.Select(p => new Particle { Position = p }).ToList();
    // Particles follow PPos order, so PIndex is the identity here; it maps each goal point to its
    // particle.
    goal.PIndex = Enumerable.Range(0, particles.Count).ToArray();
    for (int round = 0; round < 3; round++)
    {
      goal.Calculate(particles);
      // Calculate fills Move, and Move[i] belongs to the particle that PIndex[i] names.
      for (int i = 0; i < goal.PIndex.Length; i++) particles[goal.PIndex[i]].Position += goal.Move[i];
    }
    for (int i = 0; i < particles.Count; i++)
      Console.WriteLine($"OnIsosurf: {points[i]} (value {sphere.ValueAt(points[i]):0.######}) -> {particles[i].Position} (value {sphere.ValueAt(particles[i].Position):0.######})");

    Mesh grid = Grid();
    Console.WriteLine($"IsoCutMesh: {grid.Vertices.Count} vertices, {grid.Faces.Count} faces in");
    Mesh cut = (Mesh)Solve(new isoCutMesh(), grid, sphere).Params.Output[0].VolatileData[0];
    // Largest field value over the cut's vertices; Max needs at least one vertex.
    double largest = Enumerable.Range(0, cut.Vertices.Count).Max(i => sphere.ValueAt(cut.Vertices.Point3dAt(i)));
    Console.WriteLine($"IsoCutMesh: {cut.Vertices.Count} vertices, {cut.Faces.Count} faces out; largest field value on them {largest:0.######}");
  }
}
