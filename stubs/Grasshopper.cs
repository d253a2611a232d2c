// Stand-in for Grasshopper, the host that loads the plug-in's components: its component base
// classes, parameters and data access, and the host's part of running a component once.
// Parameters hold their data in a plain list; nothing is drawn.
using System;
using System.Collections.Generic;
using System.Drawing;
using Rhino.Display;
using Rhino.Geometry;

namespace Grasshopper.Kernel
{
  public enum GH_ParamAccess { item, list, tree }

  public enum GH_Exposure { primary, secondary }

  public interface IGH_DataAccess
  {
    bool GetData<T>(int index, ref T destination);
    bool GetDataList<T>(int index, List<T> list);
    bool SetData(int index, object data);
  }

  public interface IGH_PreviewArgs
  {
    DisplayPipeline Display { get; }
  }

  public class GH_Param
  {
    public bool Optional;
    public object Default;
    public readonly List<object> VolatileData = new List<object>();
  }

  public class GH_ComponentParamServer
  {
    public readonly List<GH_Param> Input = new List<GH_Param>();
    public readonly List<GH_Param> Output = new List<GH_Param>();
  }

  public abstract class GH_Component
  {
    public string Name, NickName, Description, Category, SubCategory;
    public bool Locked;
    public readonly GH_ComponentParamServer Params = new GH_ComponentParamServer();

    protected GH_Component() : this(null, null, null, null, null)
    {
    }

    protected GH_Component(string name, string nickname, string description, string category, string subCategory)
    {
      Name = name;
      NickName = nickname;
      Description = description;
      Category = category;
      SubCategory = subCategory;
      RegisterInputParams(new GH_InputParamManager(Params.Input));
      RegisterOutputParams(new GH_OutputParamManager(Params.Output));
    }

    protected abstract void RegisterInputParams(GH_InputParamManager pManager);
    protected abstract void RegisterOutputParams(GH_OutputParamManager pManager);
    protected abstract void SolveInstance(IGH_DataAccess DA);
    public abstract Guid ComponentGuid { get; }
    public virtual GH_Exposure Exposure { get { return GH_Exposure.primary; } }
    protected virtual Bitmap Icon { get { return null; } }
    public virtual BoundingBox ClippingBox { get { return BoundingBox.Empty; } }

    public virtual void DrawViewportMeshes(IGH_PreviewArgs args)
    {
    }

    /// <summary>
    /// Clears the outputs and solves the component once over the data on its inputs.
    /// </summary>
    public void ComputeData()
    {
      foreach (GH_Param output in Params.Output) output.VolatileData.Clear();
      // Calls SolveInstance exactly once, unlike Grasshopper, which calls it once per iteration
      // when inputs with item access hold several items.
      SolveInstance(new DataAccess(Params));
    }

    class DataAccess : IGH_DataAccess
    {
      readonly GH_ComponentParamServer server;

      public DataAccess(GH_ComponentParamServer server)
      {
        this.server = server;
      }

      public bool GetData<T>(int index, ref T destination)
      {
        GH_Param input = server.Input[index];
        object item = input.VolatileData.Count > 0 ? input.VolatileData[0] : input.Default;
        // Takes only the first item and needs it to be a T already; Grasshopper also converts
        // compatible data, such as an integer to a double.
        if (!(item is T value)) return false;
        destination = value;
        return true;
      }

      public bool GetDataList<T>(int index, List<T> list)
      {
        int count = list.Count;
        foreach (object item in server.Input[index].VolatileData)
          if (item is T value) list.Add(value);
        return list.Count > count;
      }

      public bool SetData(int index, object data)
      {
        server.Output[index].VolatileData.Add(data);
        return true;
      }
    }

    public class GH_InputParamManager
    {
      readonly List<GH_Param> inputs;

      public GH_InputParamManager(List<GH_Param> inputs)
      {
        this.inputs = inputs;
      }

      public GH_Param this[int index] { get { return inputs[index]; } }

      void Add(object defaultValue)
      {
        inputs.Add(new GH_Param { Default = defaultValue });
      }

      public void AddGenericParameter(string name, string nickname, string description, GH_ParamAccess access) { Add(null); }
      public void AddMeshParameter(string name, string nickname, string description, GH_ParamAccess access) { Add(null); }
      public void AddPointParameter(string name, string nickname, string description, GH_ParamAccess access) { Add(null); }
      public void AddTextParameter(string name, string nickname, string description, GH_ParamAccess access) { Add(null); }
      public void AddNumberParameter(string name, string nickname, string description, GH_ParamAccess access, double defaultValue) { Add(defaultValue); }
    }

    public class GH_OutputParamManager
    {
      readonly List<GH_Param> outputs;

      public GH_OutputParamManager(List<GH_Param> outputs)
      {
        this.outputs = outputs;
      }

      public void AddMeshParameter(string name, string nickname, string description, GH_ParamAccess access) { outputs.Add(new GH_Param()); }
      public void Register_GenericParam(string name, string nickname, string description) { outputs.Add(new GH_Param()); }
    }
  }
}

namespace Grasshopper.Kernel.Components
{
  public abstract class GH_CustomPreviewComponent : GH_Component
  {
  }
}
