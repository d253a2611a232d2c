/*
 * Maps a complex field onto a mesh as texture coordinates, outputs the mesh and previews it with
 * an image. SolveInstance samples the field at every vertex in parallel. It turns the scaled real
 * part into u and the scaled imaginary part into v. It then stores the mesh, display material and
 * bounding box that DrawViewportMeshes and ClippingBox read on redraw.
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
  /// Displays a texture from a complex field
  /// </summary>
  public class ComplexTexture : Grasshopper.Kernel.Components.GH_CustomPreviewComponent
  {
    /// <summary>
    /// Initializes a new instance of the ComplexTexture class.
    /// </summary>
    public ComplexTexture()
    {
      Name = "ComplexTexture";
      NickName = "CTex";
      Category = "Isopod";
      SubCategory = "Display";
    }

    protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
    {
      pManager.AddGenericParameter("Field", "field", "Field to display", GH_ParamAccess.item);
      pManager.AddMeshParameter("Mesh", "mesh", "Mesh to apply texture to", GH_ParamAccess.item);
      pManager[1].Optional = true;
      pManager.AddNumberParameter("ScaleR", "scaleR", "Scale for real part", GH_ParamAccess.item, 5);
      pManager.AddNumberParameter("ScaleI", "scaleI", "Scale for imaginary part", GH_ParamAccess.item, 5);
      pManager.AddNumberParameter("OffsetR", "OffsetR", "Offset for real part", GH_ParamAccess.item, 0);
      pManager.AddNumberParameter("OffsetI", "OffsetI", "Offset for imaginary part", GH_ParamAccess.item, 0);
      pManager.AddTextParameter("Path", "path", "Filepath for image to use as texture", GH_ParamAccess.item);
      pManager[6].Optional = true;
    }

    protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
    {
      pManager.AddMeshParameter("Mesh", "M", "Mesh with texture coordinates", GH_ParamAccess.item);
    }

    protected override void SolveInstance(IGH_DataAccess DA)
    {
      string path = "";
      if (!DA.GetData(0, ref field)) return;
      // Without an input mesh, a 10 by 10 square on world XY divided 235 times each way is used,
      // so only the field is required.
      if (!DA.GetData(1, ref mesh)) mesh = RH.Mesh.CreateFromPlane(RH.Plane.WorldXY, new RH.Interval(0, 10), new RH.Interval(0, 10), 235, 235);
      // The input mesh is shared upstream, so its texture coordinates are set on a copy.
      else mesh = mesh.DuplicateMesh();
      double scaleR = 5;
      DA.GetData(2, ref scaleR);
      double scaleI = 5;
      DA.GetData(3, ref scaleI);
      // Dividing by π means a change of π in a part moves its coordinate by the entered scale:
      // with the default 5, a real part of π gives u = 5.
      scaleR = scaleR / Math.PI;
      scaleI = scaleI / Math.PI;
      double offsetR = 0;
      DA.GetData(4, ref offsetR);
      double offsetI = 0;
      DA.GetData(5, ref offsetI);

      if (!DA.GetData(6, ref path))
      {
        // Without a path, the first file in the package folder under the user's application data
        // (subfolders included) whose path contains "checker" is used; if none is found the solve
        // stops with no output.
        string folder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\McNeel\Rhinoceros\packages\8.0\Isopod\";
        string[] files = Directory.Exists(folder) ? Directory.EnumerateFiles(folder, "*", SearchOption.AllDirectories).Where(f => f.Contains("checker")).ToArray() : null;
        if (files == null || files.Count() == 0) return;
        path = files.First();
      }
      // Sizing the list first lets each parallel iteration set only its own index.
      mesh.TextureCoordinates.Count = mesh.Vertices.Count;

      Parallel.For(0, mesh.Vertices.Count, i =>
      {
        double x = field.ValueAt(mesh.Vertices.Point3dAt(i)).Real;
        double y = field.ValueAt(mesh.Vertices.Point3dAt(i)).Imaginary;
        x *= scaleR;
        y *= scaleI;
        // Offsets are subtracted after scaling, so they are in texture units: real part π, scale 5
        // and offset 1 give u = 4.
        mesh.TextureCoordinates.SetTextureCoordinate(i, new RH.Point2f((float)(x - offsetR), (float)(y - offsetI)));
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
        return bbox;
      }
    }
    protected override Bitmap Icon
    {
      get
      {
        return Isopod.Properties.Resources.complex;
      }
    }

    public override GH_Exposure Exposure
    {
      get
      {
        return GH_Exposure.secondary;
      }
    }

    public override Guid ComponentGuid { get { return new Guid("7F5466A8-B4D9-45FA-A6EB-70125DDD2525"); } }

    /// <summary>
    /// Written by SolveInstance and read by the preview members.
    /// </summary>
    RH.Mesh mesh;
    IComplexField field;
    RH.BoundingBox bbox;
    Rhino.Display.DisplayMaterial dMat;
  }
}
