/*
 * Colours a mesh by a scalar field through a texture image and previews it without outputting
 * geometry. SolveInstance samples the field at every vertex in parallel and scales each value. It
 * folds the result into the v texture coordinate with u fixed at 0. It then stores the mesh,
 * material and bounding box for DrawViewportMeshes and ClippingBox.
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
  public class FieldTexture : Grasshopper.Kernel.Components.GH_CustomPreviewComponent
  {
    /// <summary>
    /// Initializes a new instance of the FieldTexture class.
    /// </summary>
    public FieldTexture()
    {
      Name = "FieldTexture";
      NickName = "FTex";
      Category = "Isopod";
      SubCategory = "Display";
    }

    protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
    {
      pManager.AddGenericParameter("Field", "field", "Field to display", GH_ParamAccess.item);
      pManager.AddMeshParameter("Mesh", "mesh", "Mesh to apply texture to", GH_ParamAccess.item);
      pManager[1].Optional = true;
      pManager.AddNumberParameter("Scale", "scale", "Scale for texture", GH_ParamAccess.item, 0.25);
      pManager.AddTextParameter("Path", "path", "Filepath for image to use as texture", GH_ParamAccess.item);
      pManager[3].Optional = true;
    }

    protected override void RegisterOutputParams(GH_OutputParamManager pManager)
    {
    }

    protected override void SolveInstance(IGH_DataAccess DA)
    {
      string path = "";
      if (!DA.GetData(0, ref field)) return;
      if (!DA.GetData(1, ref mesh)) mesh = RH.Mesh.CreateFromPlane(RH.Plane.WorldXY, new RH.Interval(0, 10), new RH.Interval(0, 10), 235, 235);
      // The input mesh is shared upstream, so its texture coordinates are set on a copy.
      else mesh = mesh.DuplicateMesh();
      double scale = 1;
      DA.GetData(2, ref scale);
      // A larger scale input gives a smaller multiplier: the default 0.25 gives 0.05/0.25 = 0.2,
      // and zero or negative input is clamped to 0.00001, giving 5000.
      scale = 0.05/Math.Max(scale, 0.00001);

      if (!DA.GetData(3, ref path))
      {
        string folder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\McNeel\Rhinoceros\packages\8.0\Isopod\";
        // Without a path, the first file under the package folder whose path contains "gradient"
        // is used; if none exists the solve ends before texturing.
        string[] files = Directory.Exists(folder) ? Directory.EnumerateFiles(folder, "*", SearchOption.AllDirectories).Where(f => f.Contains("gradient")).ToArray() : null;
        if (files == null || files.Count() == 0) return;
        path = files.First();
      }
      mesh.TextureCoordinates.Count = mesh.Vertices.Count;

      Parallel.For(0, mesh.Vertices.Count, i =>
      {
        double y = field.ValueAt(mesh.Vertices.Point3dAt(i));
        y *= scale;
        // Scaled values in (−0.125, 0.125) map linearly to v in (0.375, 0.625), with zero at 0.5.
        // Beyond that range the value bounces back and forth with period 0.5, staying in [0.625,
        // 0.875] for positive values and [0.125, 0.375] for negative ones. Example: 0.5 gives
        // |0.625 % 0.5 − 0.25| + 0.625 = 0.75.
        y = y > 0 ? (y < 0.125 ? y + 0.5 : Math.Abs((0.125+y)%0.5 - 0.25)+0.625) : (y > -0.125 ? y+0.5 : -Math.Abs((0.125-y)%0.5 - 0.25)+0.375);
        // u is always 0, so only one column of the image is sampled.
        mesh.TextureCoordinates.SetTextureCoordinate(i, new RH.Point2f(0, (float)y));
      });

      Rhino.DocObjects.Material mat = new Rhino.DocObjects.Material();
      mat.SetBitmapTexture(path);

      dMat = new Rhino.Display.DisplayMaterial(mat);
      bbox = mesh.GetBoundingBox(false);
    }

    public override void DrawViewportMeshes(IGH_PreviewArgs args)
    {
      // Nothing is drawn while locked or before a mesh exists.
      if (Locked || mesh == null) return;
      args.Display.DrawMeshShaded(mesh, dMat);
    }

    public override RH.BoundingBox ClippingBox
    {
      get
      {
        return bbox;
      }
    }
    protected override Bitmap Icon
    {
      get
      {
        return Isopod.Properties.Resources.sdftexicon;
      }
    }

    public override GH_Exposure Exposure
    {
      get
      {
        return GH_Exposure.secondary;
      }
    }

    public override Guid ComponentGuid { get { return new Guid("53582DD4-6859-4455-A54E-178F6AE67290"); } }

    RH.Mesh mesh;
    IField field;
    RH.BoundingBox bbox;
    Rhino.Display.DisplayMaterial dMat;
  }
}
