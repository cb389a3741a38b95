/*
 * Turns keyboard and mouse input in the Navisworks view into Orient actions, but only while the
 * Orient add-in reports IsShowing. Keys and clicks on the exit and snapshot buttons drawn by
 * OrientRenderArrow revert the view by rerunning the add-in's Execute, reveal hidden items, toggle
 * grids or save a viewpoint folder. Clicking an arrow rotates it and requests a redraw. The button
 * hit areas are read from the render plugin's bitmaps on every mouse down, so they match wherever
 * OverlayRender last placed them. Saving puts a copy of the viewpoint stored by the add-in
 * together with a copy of the current view carrying arrow redlines.
 */
using Autodesk.Navisworks.Api;
using Autodesk.Navisworks.Api.Plugins;
using Veldalin.Plugins.Navisworks.ClashManager.ViewPoint;
using System;
using System.Drawing;
using System.Windows.Interop;
using WF = System.Windows.Forms;

namespace Veldalin.Plugins.Navisworks.ClashManager.Orient
{
  [Plugin("Veldalin.Plugins.Navisworks.Orient.CancelWatcher", "DORDENO")]
  public class OrientCancelWatcher:InputPlugin
  {
    OrientPlugin _orientAddIn;
    public OrientCancelWatcher()
      :base()
    {
      // The add-in is looked up once, at construction, and the same instance serves every later
      // event.
      _orientAddIn = (OrientPlugin)(object)PluginHost.GetPluginRecord("Veldalin.Plugins.Navisworks.Orient", "DORDENO");
    }
    public override bool KeyUp(View view, KeyModifiers modifier, ushort key, double timeOffset)
    {
      if(_orientAddIn.IsShowing)
      {
        if(key == 27 && modifier == KeyModifiers.Shift) // ESC Key
        {
          RevertOrient();
        }
        else if(key == 72 && modifier == KeyModifiers.Shift) // H key
        {
          _orientAddIn.OrientFunctions.ShowHiddenModelItems();
        }
        else if(key == 83 && modifier == KeyModifiers.Shift) // Shift + S key
        {
          SaveViewPointWithRedlines();
        }
        else if(key == 71) // Toggle Grids - G key
        {
          Autodesk.Navisworks.Api.Application.Options.Grids.Enabled = !Autodesk.Navisworks.Api.Application.Options.Grids.Enabled;
        }
      }

      return base.KeyUp(view, modifier, key, timeOffset);
    }
    public override bool MouseDown(View view, KeyModifiers modifiers, ushort button, int x, int y, double timeOffset)
    {      
      RectangleF exitButtonRectangle = ((OrientRenderArrow)(object)PluginHost.GetPluginRecord("Veldalin.Plugins.Navisworks.Orient.RenderArrow", "DORDENO"))
       .ExitButton.CurrentScreenArea;
      RectangleF snapShotButtonRectangle = ((OrientRenderArrow)(object)PluginHost.GetPluginRecord("Veldalin.Plugins.Navisworks.Orient.RenderArrow", "DORDENO"))
       .SnapShotButton.CurrentScreenArea;
      PointF mouseDownCoordinate = new PointF(x, y);
      bool redrawPoints = false;
      if(_orientAddIn.IsShowing)
      {
        // The exit button is tested before the snapshot button, so a point inside both rectangles
        // reverts rather than saves.
        if(PolygonUtils.IsInConvexPolygon(ClashManagerUtils.ConvertRectangleToPoints(exitButtonRectangle), mouseDownCoordinate))
        {
          RevertOrient();
          return true;
        }

        if(PolygonUtils.IsInConvexPolygon(ClashManagerUtils.ConvertRectangleToPoints(snapShotButtonRectangle), mouseDownCoordinate))
        {
          SaveViewPointWithRedlines();
          return true;
        }

        // Every arrow hit by the click turns by 45 degrees, so overlapping arrows all rotate, and
        // eight clicks add 360.
        foreach(Arrow arrow in _orientAddIn.OrientFunctions.Arrows)
        {

          if(arrow.WasClicked(mouseDownCoordinate))
          {
            arrow.Rotation += 45;
            redrawPoints = true;
          }
        }
        // A redraw is requested only when at least one arrow changed. Returning true marks the
        // click as handled.
        if(redrawPoints == true)
        {
          Autodesk.Navisworks.Api.Application.ActiveDocument.ActiveView.RequestDelayedRedraw(ViewRedrawRequests.Render);
          return true;
        }
      }
      // Clicks that miss the buttons and arrows, and any click while Orient is hidden, fall
      // through to the base handler.
      return base.MouseUp(view, modifiers, button, x, y, timeOffset);
    }

    private void SaveViewPointWithRedlines()
    {
      ViewPointDialog dialog = new ViewPointDialog(DateTime.Now.ToString("yyyy-MM-dd") + " Orient");
      // Setting the Navisworks main window as owner keeps the dialog in front of and tied to that
      // window.
      var wih = new WindowInteropHelper(dialog);
      wih.Owner = Autodesk.Navisworks.Api.Application.Gui.MainWindow.Handle;
      var res = dialog.ShowDialog();
      // ShowDialog returns a nullable bool, so both false and null go to the not-saved message.
      if(res == true) // Accepted Scenario
      {
        // The entered title is made unique before it becomes the folder's display name.
        string validatedName = ClashManagerUtils.MakeViewPointDisplayNameUnique(dialog.ViewPointTitle);
        var groupSavedViewPoints = new FolderItem() { DisplayName = validatedName };
        var originalViewpoint = _orientAddIn.OrientFunctions.PreviousViewpointWithRedlines;
        // Copies are added to the folder rather than the add-in's own viewpoint objects.
        groupSavedViewPoints.Children.Add(originalViewpoint.CreateCopy());
        var newViewpoint = _orientAddIn.OrientFunctions.GetArrowRedlinesViewpointOnCurrentView("Orient - Plan View", true);
        groupSavedViewPoints.Children.Add(newViewpoint.CreateCopy());
        Autodesk.Navisworks.Api.Application.ActiveDocument.SavedViewpoints.AddCopy(groupSavedViewPoints);
      }
      else
      {
        WF.MessageBox.Show("The viewpoint was not saved.", "No Viewpoint Saved",
      WF.MessageBoxButtons.OK, WF.MessageBoxIcon.Asterisk);

      }
    }

    /// <summary>
    /// Reverting is handed to the add-in's Execute, which both the Shift+Esc key and the exit
    /// button use.
    /// </summary>
    private void RevertOrient()
    {
      _orientAddIn.Execute();
    }
  }
}
