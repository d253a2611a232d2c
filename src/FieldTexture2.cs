/*
 * Colours a mesh by a scalar field through a texture image, outputs the textured mesh and previews
 * it. SolveInstance samples the field at every vertex in parallel and multiplies each value by the
 * scale. It uses the result directly as the v coordinate, keeping u at 0. The mesh, material and
 * bounding box it stores are what DrawViewportMeshes and ClippingBox read.
 */
using Grasshopper.Kernel;
using Rhino.Display;
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using RH = Rhino.Geometry;

namespace Isopod
{
  /// <summary>
  /// Displays a texture from a scalar field
  /// </summary>
  public class FieldTexture2 : Grasshopper.Kernel.Components.GH_CustomPreviewComponent
  {
    /// <summary>
    /// Initializes a new instance of the FieldTexture2 class.
    /// </summary>
    public FieldTexture2()
    {
      Name = "FieldTexture2";
      NickName = "FTex";
      Category = "Isopod";
      SubCategory = "Display";
    }

    protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
    {
      pManager.AddGenericParameter("Field", "field", "Field to display", GH_ParamAccess.item);
      pManager.AddMeshParameter("Mesh", "mesh", "Mesh to apply texture to", GH_ParamAccess.item);
      pManager[1].Optional = true;
      pManager.AddNumberParameter("Scale", "scale", "Scale for texture", GH_ParamAccess.item, 1);
      pManager.AddTextParameter("Path", "path", "Filepath for image to use as texture", GH_ParamAccess.item);
      pManager[3].Optional = true;
    }

    protected override void RegisterOutputParams(GH_OutputParamManager pManager)
    {
      pManager.AddMeshParameter("Mesh", "M", "Mesh with texture coordinates", GH_ParamAccess.item);
    }

    protected override void SolveInstance(IGH_DataAccess DA)
    {
      string path = "";
      if (!DA.GetData(0, ref field)) return;
      // Without an input mesh, a 10 by 10 square on world XY divided 235 times each way is
      // textured instead.
      if (!DA.GetData(1, ref mesh)) mesh = RH.Mesh.CreateFromPlane(RH.Plane.WorldXY, new RH.Interval(0, 10), new RH.Interval(0, 10), 235, 235);
      // The input mesh is shared upstream, so its texture coordinates are set on a copy.
      else mesh = mesh.DuplicateMesh();
      double scale = 1;
      DA.GetData(2, ref scale);

      if (!DA.GetData(3, ref path))
      {
        string folder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\McNeel\Rhinoceros\packages\8.0\Isopod\";
        // The default image is the first file under the package folder whose path contains
        // "rainbow"; if the folder or a match is missing the solve stops with no output.
        string[] files = Directory.Exists(folder) ? Directory.EnumerateFiles(folder, "*", SearchOption.AllDirectories).Where(f => f.Contains("rainbow")).ToArray() : null;
        if (files == null || files.Count() == 0) return;
        path = files.First();
      }
      // Sizing the list up front lets each parallel iteration write only its own index.
      mesh.TextureCoordinates.Count = mesh.Vertices.Count;

      Parallel.For(0, mesh.Vertices.Count, i =>
      {
        double y = field.ValueAt(mesh.Vertices.Point3dAt(i));
        y *= scale;
        // No folding or clamping is applied: with scale 1, a value of 0.3 gives v = 0.3 and a
        // value of −2 gives v = −2.
        mesh.TextureCoordinates.SetTextureCoordinate(i, new RH.Point2f(0, (float)y));
      });

      Rhino.DocObjects.Material mat = new Rhino.DocObjects.Material();
      mat.SetBitmapTexture(path);

      dMat = new Rhino.Display.DisplayMaterial(mat);
      bbox = mesh.GetBoundingBox(false);
      DA.SetData(0, mesh);
    }

    public override void DrawViewportMeshes(IGH_PreviewArgs args)
    {
      // Nothing is drawn while locked or before a mesh has been stored.
      if (Locked || mesh == null) return;
      args.Display.DrawMeshShaded(mesh, dMat);
    }

    public override RH.BoundingBox ClippingBox
    {
      get
      {
        // This is the box from the latest solve, so the viewport does not clip the preview.
        return bbox;
      }
    }

    public override GH_Exposure Exposure
    {
      get
      {
        return GH_Exposure.secondary;
      }
    }
    protected override Bitmap Icon
    {
      get
      {
        return Isopod.Properties.Resources.radialrainbow;
      }
    }

    public override Guid ComponentGuid { get { return new Guid("02B05D3D-260E-496F-BF21-0DEE02EFC8F2"); } }

    RH.Mesh mesh;
    IField field;
    RH.BoundingBox bbox;
    Rhino.Display.DisplayMaterial dMat;
  }
}
