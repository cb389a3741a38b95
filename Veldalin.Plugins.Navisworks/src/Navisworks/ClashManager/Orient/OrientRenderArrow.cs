/*
 * Draws Orient's on-screen overlay while the add-in is showing: an exit button near the top left,
 * a snapshot button near the bottom left with a "Shift+S" label, and every arrow held by the
 * add-in's OrientFunctions. The two button bitmaps are loaded from embedded resources and
 * registered with Navisworks once, in the constructor. Each render sets the buttons'
 * CurrentScreenArea, which OrientCancelWatcher reads to hit-test clicks.
 */
using Autodesk.Navisworks.Api;
using Autodesk.Navisworks.Api.Plugins;
using System;
using System.Drawing;
using System.Linq;
using System.Reflection;

namespace Veldalin.Plugins.Navisworks.ClashManager.Orient
{
  [Plugin("Veldalin.Plugins.Navisworks.Orient.RenderArrow", "DORDENO", DisplayName = "RenderArrow")]
  public class OrientRenderArrow:RenderPlugin
  {
    public RegisteredBitmap ExitButton { get; private set; }
    public RegisteredBitmap SnapShotButton { get; private set; }

    public OrientRenderArrow()
      :base()
    {
      Assembly assemblyRA = Assembly.GetExecutingAssembly();
      // SingleOrDefault throws if several resource names contain the text. If none do, the name is
      // null and GetManifestResourceStream fails before any bitmap is built.
      string resourceNameRA = assemblyRA.GetManifestResourceNames().SingleOrDefault(x => x.Contains("Exit-Orient.bmp"));
      Bitmap bitmapRA = new Bitmap(assemblyRA.GetManifestResourceStream(resourceNameRA), true);

      this.ExitButton = new RegisteredBitmap(Autodesk.Navisworks.Api.Application.RegisterBitmap(bitmapRA), bitmapRA);

      string resourceName = assemblyRA.GetManifestResourceNames().SingleOrDefault(x => x.Contains("SnapShot.png"));
      Bitmap bitmap = new Bitmap(assemblyRA.GetManifestResourceStream(resourceName), true);

      this.SnapShotButton = new RegisteredBitmap(Autodesk.Navisworks.Api.Application.RegisterBitmap(bitmap), bitmap);
    }

    public override void OverlayRender(View view, Autodesk.Navisworks.Api.Graphics graphics)
    {
      OrientPlugin _orientAddIn = (OrientPlugin)(object)PluginHost.GetPluginRecord("Veldalin.Plugins.Navisworks.Orient", "DORDENO");
      if(_orientAddIn.IsShowing)
      {
        // A button whose registration index is -1 is neither placed nor drawn, so its screen area
        // keeps its previous value.
        if(this.ExitButton != null && this.ExitButton.AutodeskIndex != -1)
        {
          this.ExitButton.SetScreenAreaFromView(view, 100, 300, ScreenReference.TopLeft, 10, 10);
          ClashManagerUtils.Bitmap(graphics, this.ExitButton, 1);
        }
        if(this.SnapShotButton != null && this.SnapShotButton.AutodeskIndex != -1)
        {
          this.SnapShotButton.SetScreenAreaFromView(view, 100, 200, ScreenReference.BottomLeft, 10, 10);
          ClashManagerUtils.Bitmap(graphics, this.SnapShotButton, 1);
          // The label is drawn in white on each render, right after the snapshot button.
          var _snapShotKeyFont = new TextFontInfo("", 20, 1, false, false);
          Point2D textPoint = new Point2D(0, 0);
          graphics.Color(Autodesk.Navisworks.Api.Color.White, 1);
          graphics.Text2D(_snapShotKeyFont, "Shift+S", textPoint, 30, 0);
        }

        // Arrows are drawn after the buttons, so they appear on top where the two overlap.
        foreach(Arrow arrow in _orientAddIn.OrientFunctions.Arrows)
        {
          arrow.Draw(view, graphics);
        }
      }
    }
  }
}
