using System;
using System.Collections.Generic;
using System.Linq;
using KangarooSolver;
using Grasshopper.Kernel;
using Rhino.Geometry;
using System.Threading.Tasks;

namespace Isopod
{
  /// <summary>
  /// Turns a field and a list of points into a Kangaroo goal that moves the points toward the
  /// field's zero set.
  /// </summary>
  public class FieldGoal : GH_Component
  {
    /// <summary>
    /// Each implementation of GH_Component must provide a public 
    /// constructor without any arguments.
    /// Category represents the Tab in which the component will appear, 
    /// Subcategory the panel. If you use non-existing tab or panel names, 
    /// new tabs/panels will automatically be created.
    /// </summary>
    public FieldGoal()
      : base("OnIsosurf", "OnIsosurf",
          "Pull a point onto the zero set of a field",
          "Kangaroo2", "Goals-On")
    {
    }

    /// <summary>
    /// Registers all the input parameters for this component.
    /// </summary>
    protected override void RegisterInputParams(GH_InputParamManager pManager)
    {
      pManager.AddGenericParameter("Field", "F", "field", GH_ParamAccess.item);
      pManager.AddPointParameter("Points", "Pts", "points to pull", GH_ParamAccess.list);
      pManager.AddNumberParameter("Strength", "Strength", "Strength", GH_ParamAccess.item, 1);
    }

    /// <summary>
    /// Registers all the output parameters for this component.
    /// </summary>
    protected override void RegisterOutputParams(GH_OutputParamManager pManager)
    {
      pManager.Register_GenericParam("OnIsosurf", "O", "Goal out");
    }

    /// <summary>
    /// This is the method that actually does the work.
    /// </summary>
    /// <param name="DA">The DA object can be used to retrieve data from input parameters and 
    /// to store data in output parameters.</param>
    protected override void SolveInstance(IGH_DataAccess DA)
    {
      //Inputs
      double strength = 1;
      List<Point3d> pPts = new List<Point3d>();
      // All three inputs must be read. If any one fails, the component outputs no goal.
      if(DA.GetData(0, ref field) && DA.GetDataList(1, pPts) && DA.GetData(2, ref strength))
      {
        //create goal
        DA.SetData(0, new PullToField(field, pPts, strength));
      }
    }

    /// <summary>
    /// The Exposure property controls where in the panel a component icon 
    /// will appear. There are seven possible locations (primary to septenary), 
    /// each of which can be combined with the GH_Exposure.obscure flag, which 
    /// ensures the component will only be visible on panel dropdowns.
    /// </summary>
    public override GH_Exposure Exposure
    {
      get { return GH_Exposure.primary; }
    }

    /// <summary>
    /// Provides an Icon for the component.
    /// </summary>
    protected override System.Drawing.Bitmap Icon
    {
      get
      {
        return Isopod.Properties.Resources.fieldpull;
      }
    }

    /// <summary>
    /// Gets the unique ID for this component. Do not change this ID after release.
    /// </summary>
    public override Guid ComponentGuid
    {
      get { return new Guid("EBADD154-3D86-45E3-A95C-B909454A1C36"); }
    }

    /// <summary>
    /// Returns a step of −value along the unit normal. For a field whose value is the distance to
    /// its zero set, this lands P on that set. Otherwise, repeated solver steps approach it.
    /// </summary>
    public static Vector3d Project(IField f, Point3d P)
    {
      Vector3d n = f.NormalAt(P, 1e-7);
      double val = f.ValueAt(P);
      return -n * val;
    }

    /// <summary>
    /// Holds one move and one weight per point. Its arrays are sized from the input list and filled
    /// in order.
    /// </summary>
    public class PullToField : GoalObject
    {
      IField f;

      public PullToField(IField f, List<Point3d> P, double strength)
      {
        this.f = f;
        // Kangaroo matches these start positions to particles and fills PIndex, so Move[i] belongs
        // to PPos[i].
        PPos = P.ToArray();

        Move = new Vector3d[P.Count];
        Weighting = new double[P.Count];
        // Every point gets the same strength as its weight.
        for (int i = 0; i < P.Count; i++) Weighting[i] = strength;
      }

      public override void Calculate(List<Particle> p)
      {

        // Each iteration writes only Move[i]. The field is sampled concurrently, five times per
        // point.
        Parallel.For(0, PIndex.Length, i =>
        {
            Move[i] = Project(f, p[PIndex[i]].Position);
        });
      }
    }

    IField field;
  }
}
