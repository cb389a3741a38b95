/*
 * Snapshots the document background's style and colours when built, and writes them back later.
 * SaveSettings reads one, two or four colours depending on whether the style is solid, vertical
 * gradient or quarter gradient. ApplySavedSettings sets the style and then the same colour slots
 * in the same order, so the colours array matches the saved style. Any other style stores no
 * colours, and restoring it only sets the style.
 */
using Autodesk.Navisworks.Api;
using Autodesk.Navisworks.Api.Interop;

namespace Veldalin.Plugins.Navisworks.ClashManager.Orient
{
    public class BackgroundCopier
    {
        /// <summary>
        /// Length 1, 2 or 4 following backgroundStyle; null when the style is none of the three
        /// handled ones.
        /// </summary>
        private Color[] colors;
        private LcOpBackgroundBackgroundStyle backgroundStyle;

        public BackgroundCopier(LcOpBackgroundElement background)
        {
            // Reads the settings at construction time, so create the copier before changing the
            // background.
            SaveSettings(background.GetSettings());
        }

        /// <summary>
        /// Expects editable settings, as OrientFunctions gets from EditSettings; colours indexes
        /// line up with the slots read in SaveSettings, e.g. quarter gradient index 2 is
        /// bottom-left.
        /// </summary>
        public void ApplySavedSettings(ref LcOpBackground background)
        {
            // The style is restored even when no colours were saved for it.
            background.SetStyle(this.backgroundStyle);
            switch(this.backgroundStyle)
            {
                case LcOpBackgroundBackgroundStyle.eLcOpBackgroundSolidColor:
                    background.SetColor(LcOpBackgroundColorIndex.eLcOpBackgroundColorSolid, this.colors[0]);
                    break;
                case LcOpBackgroundBackgroundStyle.eLcOpBackgroundVerticalGradient:
                    background.SetColor(LcOpBackgroundColorIndex.eLcOpBackgroundColorTop, this.colors[0]);
                    background.SetColor(LcOpBackgroundColorIndex.eLcOpBackgroundColorBottom, this.colors[1]);
                    break;
                case LcOpBackgroundBackgroundStyle.eLcOpBackgroundQuarterGradient:
                    background.SetColor(LcOpBackgroundColorIndex.eLcOpBackgroundColorTopLeft, this.colors[0]);
                    background.SetColor(LcOpBackgroundColorIndex.eLcOpBackgroundColorTopRight, this.colors[1]);
                    background.SetColor(LcOpBackgroundColorIndex.eLcOpBackgroundColorBottomLeft, this.colors[2]);
                    background.SetColor(LcOpBackgroundColorIndex.eLcOpBackgroundColorBottomRight, this.colors[3]);
                    break;
            }
        }

        private void SaveSettings(LcOpBackground nativeBackground)
        {
            backgroundStyle = nativeBackground.GetStyle();
            switch(backgroundStyle)
            {
                case LcOpBackgroundBackgroundStyle.eLcOpBackgroundSolidColor:
                    this.colors = new Color[]
                    {
                        nativeBackground.GetColor(LcOpBackgroundColorIndex.eLcOpBackgroundColorSolid),
                    };
                    break;
                case LcOpBackgroundBackgroundStyle.eLcOpBackgroundVerticalGradient:
                    this.colors = new Color[]
                    {
                        nativeBackground.GetColor(LcOpBackgroundColorIndex.eLcOpBackgroundColorTop),
                        nativeBackground.GetColor(LcOpBackgroundColorIndex.eLcOpBackgroundColorBottom),
                    };
                    break;
                case LcOpBackgroundBackgroundStyle.eLcOpBackgroundQuarterGradient:
                    this.colors = new Color[]
                    {
                        nativeBackground.GetColor(LcOpBackgroundColorIndex.eLcOpBackgroundColorTopLeft),
                        nativeBackground.GetColor(LcOpBackgroundColorIndex.eLcOpBackgroundColorTopRight),
                        nativeBackground.GetColor(LcOpBackgroundColorIndex.eLcOpBackgroundColorBottomLeft),
                        nativeBackground.GetColor(LcOpBackgroundColorIndex.eLcOpBackgroundColorBottomRight),
                    };
                    break;
            }
        } 

    }
}
