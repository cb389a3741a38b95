/*
 * Holds a bitmap together with the screen rectangle it should occupy in a view.
 * SetScreenAreaFromView picks a target width from the view's width and scales both image
 * dimensions by the same factor, which keeps the aspect ratio. It then places the rectangle
 * relative to a view corner or centered on a point, and stores the result in CurrentScreenArea for
 * drawing code to use. CurrentScreenArea is empty until that method has been called.
 */
using Autodesk.Navisworks.Api;

using System.Drawing;

namespace Veldalin.Plugins.Navisworks.ClashManager
{
        public class RegisteredBitmap
        {
                public RegisteredBitmap(int autodeskIndex, Bitmap bitmap)
                {
                        AutodeskIndex = autodeskIndex;
                        Bitmap = bitmap;
                }

                public Bitmap Bitmap { get; private set; }
                public int AutodeskIndex { get; private set; }
                public RectangleF CurrentScreenArea { get; private set; }

                /// <summary>
                /// Keep images at a constant size based on the current view
                /// </summary>
                public void SetScreenAreaFromView(View view, int minWidth, int maxWidth, ScreenReference screenReference, int xOffset, int yOffset)
                {
                        // One factor scales both dimensions, so width reaches the target and
                        // height follows proportionally.
                        double screenScale = GetScreenScale(view.Width, Bitmap.Width, minWidth, maxWidth);

                        RectangleF screenArea = new RectangleF(0, 0, (float)(Bitmap.Width * screenScale), (float)(Bitmap.Height * screenScale));
                        // Bottom cases place the rectangle yOffset above Y 0, and Top cases place
                        // it yOffset below view.Height, so Y 0 is the bottom edge of the view.
                        switch (screenReference)
                        {
                                case ScreenReference.TopLeft:
                                        screenArea.X = xOffset;
                                        screenArea.Y = (view.Height - screenArea.Height) - yOffset;
                                        break;
                                case ScreenReference.TopRight:
                                        screenArea.X = (view.Width - screenArea.Width) - xOffset;
                                        screenArea.Y = (view.Height - screenArea.Height) - yOffset;
                                        break;
                                case ScreenReference.BottomLeft:
                                        screenArea.X = xOffset;
                                        screenArea.Y = yOffset;
                                        break;
                                case ScreenReference.BottomRight:
                                        screenArea.X = (view.Width - screenArea.Width) - xOffset;
                                        screenArea.Y = yOffset;
                                        break;
                                case ScreenReference.CenterOnPoint:
                                        // Here the offsets are the center point, so half the size
                                        // is subtracted.
                                        screenArea.X = xOffset - (screenArea.Width / 2);
                                        screenArea.Y = yOffset - (screenArea.Height / 2);
                                        break;
                                // Any other reference value leaves the rectangle at (0,0).
                                default:
                                        break;
                        }

                        CurrentScreenArea = screenArea;
                }


                /// <summary>
                /// Steps the target length through five bands of screen length: under 1000, 2000,
                /// 3000 and 4000, then maxLength. Example: min 100 and max 200 give a step of 25; a
                /// 2500-wide view targets 150, and a 50-wide image scales by 3. Integer division
                /// truncates the step.
                /// </summary>
                private double GetScreenScale(int screenLength, int imageLength, int minLength, int maxLength)
                {
                        int actualScreenLength;
                        int lengthIncrements = (maxLength - minLength) / 4;
                        if (screenLength < 1000)
                                actualScreenLength = minLength;
                        else if (screenLength < 2000)
                                actualScreenLength = minLength + (lengthIncrements);
                        else if (screenLength < 3000)
                                actualScreenLength = minLength + 2 * (lengthIncrements);
                        else if (screenLength < 4000)
                                actualScreenLength = minLength + 3 * (lengthIncrements);
                        else
                                actualScreenLength = maxLength;


                        // The division is in double, so a zero-width image yields an infinite
                        // scale rather than an exception.
                        return (double)actualScreenLength / (double)imageLength;
                }


        }
}
