using System;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;

using RMA.OpenNURBS;
using RMA.Rhino;

namespace CurveComponents
{
  /// <summary>
  /// Represents a Grasshopper Component that projects curves onto breps.
  /// This component is registered as a curve utility component,
  /// and it can handle standard rhino curve objects.
  /// </summary>
  public class Component_ProjectCurves : GH_Component
  {
    /// <summary>
    /// Initializes a new instance of the Component_ProjectCurves class.
    /// </summary>
    public Component_ProjectCurves()
      : base("Project", "Project", "Project a curve onto a BRep.", "Curve", "Util") { }

    #region Registration

    /// <summary>
    /// Registers all the input parameters for this component.
    /// </summary>
    protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
    {
      pManager.Register_CurveParam("Curve", "C", "Curve to project", false);
      pManager.Register_BRepParam("BRep", "B", "BRep to project onto", false);
      // The direction defaults to world Z, so curves are projected vertically when no vector is
      // supplied.
      pManager.Register_VectorParam("Direction", "D", "Projection direction", new On3dVector(0, 0, 1), false);
    }

    /// <summary>
    /// Registers all the output parameters for this component.
    /// </summary>
    protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
    {
      pManager.Register_CurveParam("Curve", "C", "Projected curves");
    }

    #endregion

    /// <summary>
    /// This is the method that actually does the work.
    /// </summary>
    protected override void SolveInstance(IGH_DataAccess DA)
    {
      GH_Curve C = null;
      GH_Brep B = null;
      GH_Vector P = null;
      if (!DA.GetData(0, out C)) return;
      if (!DA.GetData(1, out B)) return;
      if (!DA.GetData(2, out P)) return;
      if (!C.IsValid) return;
      if (!B.IsValid) return;
      if (!P.IsValid) return;

      // A zero vector gives no projection direction, so the component returns with a warning
      // instead of calling the projector.
      if (P.Length() == 0)
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Projection vector is zero-length");
        return;
      }

      // A single brep and a single curve are passed, so the index outputs can only refer to index
      // 0, and they are not read.
      bool rc = RhUtil.RhinoProjectCurvesToBreps(
        new IOnBrep[] { B.BRep },
        new IOnCurve[] { C.Curve },
        P,
        out OnCurve[] wires,
        out Arrayint wireCurveIndices,
        out Arrayint brepIndices,
        RhUtil.RhinoApp().ActiveDoc().AbsoluteTolerance());

      if (rc)
      {
        // Success with a null result array is treated as "no projection". It gives an empty output
        // and no message.
        if (wires == null)
        {
          return;
        }

        DA.SetDataList(0, wires);

        return;
      }

      // This is reached only when the projection call reports failure; the successful paths return
      // above.
      AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Curve project failed inside Rhino core");
    }

    #region Internals

    /// <summary>
    /// Gets the unique ID for this component. Do not change!
    /// </summary>
    public override Guid ComponentGuid
    {
      // Saved definitions find this component by this ID.
      get { return new Guid("{D7EE52FF-89B8-4d1a-8662-3E0DD391D0AF}"); }
    }

    /// <summary>
    /// Gets the icon for this component.
    /// </summary>
    protected override System.Drawing.Bitmap Internal_Icon_24x24
    {
      get { return Properties.Resources.Custom_24x24_Project; }
    }

    #endregion
  }
}
