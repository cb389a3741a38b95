/*
 * Navisworks render plugin that owns the single HeatMap instance and draws it as an overlay while
 * it is showing. When an image is available, it also draws a tag button bitmap on top. The
 * constructor loads the button image from an embedded resource and pre-renders a set of numbered
 * bitmaps, each registered with Navisworks. Other classes reach the HeatMap by looking this plugin
 * up through PluginHost.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Reflection;
using Autodesk.Navisworks.Api;
using Autodesk.Navisworks.Api.Plugins;
using static System.String;
using Application = Autodesk.Navisworks.Api.Application;
using Graphics = Autodesk.Navisworks.Api.Graphics;

namespace Veldalin.Plugins.Navisworks.ClashManager.HeatMap
{
    [Plugin( "Veldalin.Plugins.Navisworks.HeatMap.Render", "DORDENO",
        DisplayName = "RenderHeatMap" )]
    public class HeatMapPlugin : RenderPlugin
    {
        public HeatMapPlugin()
        {
            HeatMap = new HeatMap();

            Assembly thisExe = Assembly.GetExecutingAssembly();

            // SingleOrDefault returns null when no resource name matches, and then TagButton stays
            // null and OverlayRender skips the button. It throws InvalidOperationException if more
            // than one name matches.
            string tmp = thisExe.GetManifestResourceNames().SingleOrDefault( x => x.Contains( "Publish-HotSpots.bmp" ) );

            if(!IsNullOrWhiteSpace( tmp ))
            {
                Bitmap bitmap = new Bitmap( thisExe.GetManifestResourceStream( tmp ), true );
                TagButton = new RegisteredBitmap( Application.RegisterBitmap( bitmap ), bitmap );
            }

            RegisteredNumberBitmaps = CreateNumberBitmaps();
        }

        public HeatMap HeatMap { get; }
        public RegisteredBitmap TagButton { get; }
        public Dictionary<int, RegisteredBitmap> RegisteredNumberBitmaps { get; }

        public override void OverlayRender( View view, Graphics graphics )
        {
            if(HeatMap != null && HeatMap.Showing)
            {
                HeatMap.Draw( view, graphics );

                if(TagButton != null)
                {
                    // The button's screen area is recalculated from the current view on every
                    // render pass before the bitmap is drawn at that area.
                    TagButton.SetScreenAreaFromView( view, 100, 300, ScreenReference.TopLeft, 10, 10 );

                    graphics.Bitmap( TagButton.AutodeskIndex,
                        new Point2D( TagButton.CurrentScreenArea.Left, TagButton.CurrentScreenArea.Top ),
                        (uint)TagButton.CurrentScreenArea.Width, (uint)TagButton.CurrentScreenArea.Height, 1 );
                }
            }
        }

        /// <summary>
        /// Renders the numbers 1 to 30 as outlined white text and keys each registered bitmap by
        /// its number. For example, i = 0 gives key 1 and the text "1".
        /// </summary>
        private Dictionary<int, RegisteredBitmap> CreateNumberBitmaps()
        {
            Dictionary<int, RegisteredBitmap> tmp = new Dictionary<int, RegisteredBitmap>();

            Pen pen = new Pen( Brushes.Black, 10 );

            for(int i = 0; i < 30; i++)
            {
                // Each number gets its own 400 by 800 canvas, and the text is centred in the full
                // canvas by the StringFormat below.
                Bitmap bmp = new Bitmap( 400, 800 );

                StringFormat stringFormat = new StringFormat
                {
                    Alignment = StringAlignment.Center,
                    LineAlignment = StringAlignment.Center
                };

                RectangleF r = new RectangleF( 0, 0, bmp.Width, bmp.Height );

                string numberText = ( i + 1 ).ToString();

                GraphicsPath graphicsPath = new GraphicsPath();
                // The style argument 0 is FontStyle.Regular. The string becomes a vector path, so
                // it can be both stroked and filled.
                graphicsPath.AddString( numberText, FontFamily.GenericSansSerif, 0, emSize: 200.0f, r, stringFormat );

                System.Drawing.Graphics graphics = System.Drawing.Graphics.FromImage( bmp );
                graphics.SmoothingMode = SmoothingMode.None;
                graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
                graphics.PixelOffsetMode = PixelOffsetMode.HighQuality;

                // The 10-pixel black stroke is drawn first and the white fill second. The fill
                // covers the inner half of the stroke, leaving white digits with a black edge.
                graphics.DrawPath( pen, graphicsPath );
                graphics.FillPath( Brushes.White, graphicsPath );

                graphics.Flush();
                graphicsPath.Dispose();

                tmp.Add( i + 1, new RegisteredBitmap( Application.RegisterBitmap( bmp ), bmp ) );
            }

            return tmp;
        }
    }
}
