/*
 * Navisworks input plugin that forwards mouse clicks and key presses to the heat map while it is
 * showing. The heat map's render plugin is looked up once, in the constructor, and kept for every
 * later event. Both overrides return whatever the base implementation returns, whether or not the
 * heat map handled the event.
 */
using System.Drawing;
using Autodesk.Navisworks.Api;
using Autodesk.Navisworks.Api.Plugins;
using Application = Autodesk.Navisworks.Api.Application;
using KeyModifiers = Autodesk.Navisworks.Api.KeyModifiers;

namespace Veldalin.Plugins.Navisworks.ClashManager.HeatMap
{
    [Plugin( "Veldalin.Plugins.Navisworks.HeatMap.Input", "DORDENO",
        DisplayName = "HeatMap Input" )]
    public class HeatMapInput : InputPlugin
    {
        private readonly HeatMapPlugin _heatMapRenderer;

        public HeatMapInput()
        {
            _heatMapRenderer =
                (HeatMapPlugin)PluginHost.GetPluginRecord( "Veldalin.Plugins.Navisworks.HeatMap.Render", "DORDENO" );
        }

        public override bool MouseUp( View view, KeyModifiers modifiers, ushort button, int x, int y,
            double timeOffset )
        {
            if(_heatMapRenderer.HeatMap != null && _heatMapRenderer.HeatMap.Showing)
            {
                // The view's integer pixel coordinates become a PointF, which is the form the heat
                // map's click handler takes.
                PointF pt = new PointF { X = x, Y = y };
                _heatMapRenderer.HeatMap.HeatMapClickHandler( pt );
            }

            return base.MouseUp( view, modifiers, button, x, y, timeOffset );
        }

        public override bool KeyUp( View view, KeyModifiers modifier, ushort key, double timeOffset )
        {
            if(_heatMapRenderer.HeatMap.Showing)
            {
                // Keys other than G and ESC fall through with no effect on the heat map.
                switch(key)
                {
                    case 0x47: // G key to toggle grid.
                        Application.Options.Grids.Enabled = !Application.Options.Grids.Enabled;
                        break;
                    case 0x1B: // ESC key
                        // When Shift, Ctrl or Alt is held, ESC does not toggle the map.
                        if(modifier == KeyModifiers.kNone)
                        {
                            _heatMapRenderer.HeatMap.ToggleMap();
                        }

                        break;
                }
            }

            return base.KeyUp( view, modifier, key, timeOffset );
        }
    }
}
