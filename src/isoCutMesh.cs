namespace Isopod
{
  using System;
  using System.Collections.Generic;
  using System.Linq;
  using Grasshopper.Kernel;
  using Rhino.Geometry;
  using System.Threading.Tasks;
  using System.Numerics;

  /// <summary>
  /// Cuts a mesh with the zero of a 3d field.
  /// </summary>
  public class isoCutMesh : GH_Component
  {
    /// <summary>
    /// Each implementation of GH_Component must provide a public 
    /// constructor without any arguments.
    /// Category represents the Tab in which the component will appear, 
    /// Subcategory the panel. If you use non-existing tab or panel names, 
    /// new tabs/panels will automatically be created.
    /// </summary>
    public isoCutMesh()
      : base("IsoCutMesh", "IsoCutMesh",
          "Cut a mesh with the isosurface of a field",
          "Isopod", "          Meshing")
    {
    }

    public override Guid ComponentGuid
    {
      get { return new Guid("AA8B912E-7A2A-4FFE-9597-EBBB9C3F278F"); }
    }

    protected override void RegisterInputParams(GH_InputParamManager pManager)
    {
      pManager.AddMeshParameter("Mesh", "Mesh", "Mesh to cut", GH_ParamAccess.item);
      pManager.AddGenericParameter("Field", "Field", "Field to cut at the zero of", GH_ParamAccess.item);
    }

    protected override void RegisterOutputParams(GH_OutputParamManager pManager)
    {
      pManager.AddMeshParameter("Mesh", "M", "Mesh out", GH_ParamAccess.item);
    }

    protected override void SolveInstance(IGH_DataAccess DA)
    {
      Mesh mesh = null;
      if (!DA.GetData(0, ref mesh)) return;
      // The input mesh is shared upstream, so the culling and triangulation below work on a copy.
      mesh = mesh.DuplicateMesh();

      if (!DA.GetData(1, ref f)) return;

      // Culling renumbers vertices before vals is sized, so vals lines up with the final vertex
      // list.
      mesh.Vertices.CullUnused();
      // Classification below reads only corners A, B and C, so every face must be a triangle.
      mesh.Faces.ConvertQuadsToTriangles();
      // Crossing points blend the normals of their edge's ends, so a mesh without normals gets them.
      if (mesh.Normals.Count == 0) mesh.Normals.ComputeNormals();

      int nIter = 12;
      double dist = 0.001;

      double[] vals = new double[mesh.Vertices.Count];
      Parallel.For(0, mesh.Vertices.Count, i =>
      {
        vals[i] = f.ValueAt(mesh.Vertices.Point3dAt(i));
      });

      // Keeping every original vertex means original face indices stay valid in tmesh. Crossing
      // points are appended after them.
      Mesh tmesh = mesh.DuplicateMesh();
      tmesh.Faces.Clear();

      // Holds one slot per topology edge, set to -1 when the edge is not crossed.
      int[] edgePts = new int[mesh.TopologyEdges.Count];
      for (int e = 0; e < mesh.TopologyEdges.Count; e++)
      {
        Rhino.IndexPair V = mesh.TopologyEdges.GetTopologyVertices(e);
        // Values, points and normals are per mesh vertex, so each end is read at its first one.
        V = new Rhino.IndexPair(mesh.TopologyVertices.MeshVertexIndices(V.I)[0], mesh.TopologyVertices.MeshVertexIndices(V.J)[0]);
        // An edge is crossed when its ends lie on opposite sides of zero. A value of exactly 0
        // counts as non-negative.
        if ((vals[V.I] < 0) != (vals[V.J] < 0))
        {
          Point3d nP = Utils.rootFind(f, mesh.Vertices.Point3dAt(V.I), mesh.Vertices.Point3dAt(V.J), vals[V.I], vals[V.J], nIter, dist);
          double t = nP.DistanceTo(mesh.Vertices.Point3dAt(V.I)) / mesh.Vertices.Point3dAt(V.I).DistanceTo(mesh.Vertices.Point3dAt(V.J));
          edgePts[e] = tmesh.Vertices.Add(nP);
          Vector3f normal = mesh.Normals[V.J] * (float)t + mesh.Normals[V.I] * (float)(1 - t);
          normal.Unitize();
          // Adding one normal per new vertex keeps Normals aligned with Vertices.
          tmesh.Normals.Add(normal);
        }
        else edgePts[e] = -1;
      }

      for (int i = 0; i < mesh.Faces.Count; i++)
      {
        MeshFace face = mesh.Faces[i];
        // Bits 1, 2 and 4 flag corners A, B and C as non-negative. For example, A<0, B≥0, C<0
        // gives 2. A result of 0 keeps the face whole, and 7 drops it.
        int type = ((vals[face.A] < 0) ? 0 : 1) + ((vals[face.B] < 0) ? 0 : 2) + ((vals[face.C] < 0) ? 0 : 4);
        if (type == 0)
        {
          tmesh.Faces.AddFace(face);
          continue;
        }
        if (type >= 7) continue;

        List<int> newPts = new List<int>();
        // Walks A→B→C→A, keeping negative corners and inserting crossing points in order, which
        // preserves winding. One negative corner yields a triangle and two yield a quad.
        for (int j = 0; j < 3; j++)
        {
          bool negative = vals[face[j]] < 0;
          bool nextNegative = vals[face[(j + 1) % 3]] < 0;
          if (negative) newPts.Add(face[j]);
          if (negative != nextNegative)
          {
            int edge = mesh.TopologyEdges.GetEdgeIndex(mesh.TopologyVertices.TopologyVertexIndex(face[j]), mesh.TopologyVertices.TopologyVertexIndex(face[(j + 1) % 3]));
            int crossing = edgePts[edge];
            if (crossing != -1) newPts.Add(crossing);
          }
        }
        tmesh.Faces.AddFace(newPts.Count == 3 ? new MeshFace(newPts[0], newPts[1], newPts[2]) : new MeshFace(newPts[0], newPts[1], newPts[2], newPts[3]));
      }

      // Drops original vertices that were only used by removed faces.
      tmesh.Vertices.CullUnused();
      DA.SetData(0, tmesh);
    }

    public override GH_Exposure Exposure { get { return GH_Exposure.secondary; } }

    protected override System.Drawing.Bitmap Icon
    {
      get
      {
        return Isopod.Properties.Resources.isotrim;
      }
    }

    IField f;
  }
}
