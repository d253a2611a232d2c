// Stand-in for the RhinoCommon members that the Rhino3dm package lacks: Mesh.CreateFromPlane, and
// a display material and a renderer that keeps what it is asked to draw instead of drawing it.
using System.Collections.Generic;
using Rhino.DocObjects;
using Rhino.Geometry;

public static class MeshCreation
{
  extension(Mesh)
  {
    public static Mesh CreateFromPlane(Plane plane, Interval xInterval, Interval yInterval, int xCount, int yCount)
    {
      Mesh mesh = new Mesh();
      for (int j = 0; j <= yCount; j++)
        for (int i = 0; i <= xCount; i++)
        {
          mesh.Vertices.Add(plane.PointAt(xInterval.ParameterAt((double)i / xCount), yInterval.ParameterAt((double)j / yCount)));
          mesh.Normals.Add(plane.ZAxis);
        }
      for (int j = 0; j < yCount; j++)
        for (int i = 0; i < xCount; i++)
        {
          int a = j * (xCount + 1) + i;
          mesh.Faces.AddFace(a, a + 1, a + xCount + 2, a + xCount + 1);
        }
      return mesh;
    }
  }
}

namespace Rhino.Display
{
  public class DisplayMaterial
  {
    readonly Material material;

    public DisplayMaterial(Material material)
    {
      this.material = material;
    }

    public Texture GetBitmapTexture()
    {
      return material.GetBitmapTexture();
    }
  }

  public class DisplayPipeline
  {
    public readonly List<(Mesh Mesh, DisplayMaterial Material)> ShadedMeshes = new List<(Mesh, DisplayMaterial)>();

    public void DrawMeshShaded(Mesh mesh, DisplayMaterial material)
    {
      ShadedMeshes.Add((mesh, material));
    }
  }
}
