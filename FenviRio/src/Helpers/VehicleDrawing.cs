/*
 * A view that records finger strokes as a drawing and can export it. OnTouchEvent feeds
 * touch_start, touch_move and touch_up, which grow mPath into a smoothed curve. When the finger
 * lifts, the curve is drawn into mCanvas and appended to paths. OnDraw paints white, then the
 * offscreen bitmap, every stored path and the stroke in progress. getBitmap, getBytes and
 * SaveVehicle capture the parent view, and the last two encode it as PNG.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using R = FenviRio.Resource;

using Java.IO;
using Java.Lang;

using Object = Java.Lang.Object;

namespace FenviRio.Helpers
{
    class VehicleDrawing : View
    {
        public Bitmap mBitmap;
        public Canvas mCanvas;
        public Path mPath;
        public Paint mBitmapPaint;
        /// <summary>
        /// The minimum movement in pixels, on either axis, before a move adds a segment.
        /// </summary>
        private static float TOUCH_TOLERANCE = 4;
        private float myWidth;
        private float myHeight;
        public Paint mPaint;
        public MaskFilter mEmboss;
        public MaskFilter mBlur;
        private Paint tile;

        private float mX, mY;

        public List<Path> paths = new List<Path>();
        public List<Paint> paints = new List<Paint>();
        public List<Path> undonePaths = new List<Path>();
        public List<Paint> undonePaints = new List<Paint>();
        private bool IsEmpty = true;

        public VehicleDrawing(Context context) : base(context)
        {
            mPath = new Path();
            mBitmapPaint = new Paint(PaintFlags.Dither);
            mPaint = new Paint()
            {
                AntiAlias = true,
                Dither = true,
                Color = Color.Black,
                StrokeJoin = Paint.Join.Round,
                StrokeCap = Paint.Cap.Round
            };

            mPaint.SetStyle(Paint.Style.Stroke);
            mEmboss = new EmbossMaskFilter(new float[] { 1, 1, 1 }, 0.4f, 6, 3.5f);
            mBlur = new BlurMaskFilter(8, BlurMaskFilter.Blur.Normal);

            // A 100 by 100 bitmap serves until OnSizeChanged supplies real dimensions.
            myHeight = 100;
            myWidth = 100;
            mBitmap = Bitmap.CreateBitmap((int)myWidth, (int)myHeight, Bitmap.Config.Argb8888);
            mCanvas = new Canvas(mBitmap);
            tile = new Paint();
        }

        protected override void OnSizeChanged(int w, int h, int oldw, int oldh)
        {
            base.OnSizeChanged(w, h, oldw, oldh);
            // The height comes from the parent, not from h; before the parent is laid out it falls
            // back to 20.
            int newHeight = ((View)this.Parent).Height;
            if (newHeight <= 0)
            {
                newHeight = 20;
            }
            myWidth = w;
            myHeight = newHeight;
            if (mBitmap != null)
            {
                // Rescaling keeps what is already in the bitmap; touch clamping and a cleared
                // bitmap use the new height.
                mBitmap = Bitmap.CreateScaledBitmap(mBitmap, (int)myWidth, newHeight, true);
            }
        }

        protected override void OnDraw(Canvas canvas)
        {
            base.OnDraw(canvas);
            canvas.DrawColor(Color.White);

            canvas.DrawBitmap(mBitmap, 0, 0, mBitmapPaint);

            foreach (var path in paths)
            {
                canvas.DrawPath(path, mPaint);
            }

            canvas.DrawPath(mPath, mPaint);
        }

        private void touch_start(float x, float y)
        {
            undonePaths.Clear();
            mPath.Reset();
            mPath.MoveTo(x, y);
            mX = x;
            mY = y;
        }
        private void touch_move(float x, float y)
        {
            float dx = System.Math.Abs(x - mX);
            float dy = System.Math.Abs(y - mY);

            // Example: from (10,10), a move to (12,13) is ignored (dx 2, dy 3), while a move to
            // (15,10) adds a curve with control point (10,10) that ends at the midpoint (12.5,10).
            if (dx >= TOUCH_TOLERANCE || dy >= TOUCH_TOLERANCE)
            {
                mPath.QuadTo(mX, mY, (x + mX) / 2, (y + mY) / 2);
                mX = x;
                mY = y;
            }
        }
        private void touch_up()
        {
            // The last segment runs to the last accepted point, which can differ by under 4 pixels
            // per axis from where the finger lifted.
            mPath.LineTo(mX, mY);
            // commit the path to our offscreen
            mCanvas.DrawPath(mPath, mPaint);
            // kill this so we don't double draw
            paths.Add(mPath);
            paints.Add(mPaint);
            // Each finished stroke gets its own Path object in paths, while paints holds the same
            // mPaint object for every entry.
            mPath = new Path();
            IsEmpty = false;
        }

        public override bool OnTouchEvent(MotionEvent e)
        {
            base.OnTouchEvent(e);
            float x = e.GetX();
            float y = e.GetY();

            // Only the right and bottom edges are clamped, to the size set in OnSizeChanged.
            if (x > myWidth)
            {
                x = myWidth;
            }

            if (y > myHeight)
            {
                y = myHeight;
            }

            // Stops the great-grandparent, and every view above it, from taking over the gesture
            // as a scrolling container would; the view needs at least three ancestors.
            this.Parent.Parent.Parent.RequestDisallowInterceptTouchEvent(true);

            switch (e.Action)
            {
                case MotionEventActions.Down:
                    touch_start(x, y);
                    Invalidate();
                    break;
                case MotionEventActions.Move:
                    touch_move(x, y);
                    Invalidate();
                    break;
                case MotionEventActions.Up:
                    touch_up();
                    Invalidate();
                    break;
            }
            // Returning true for every event, Down included, keeps the rest of the gesture coming
            // here; other actions, such as Cancel, change nothing.
            return true;
        }


        public Bitmap getBitmap()
        {
            // Everything the parent draws is captured at the parent's size, not just the strokes.
            View view = (View)this.Parent;
            Bitmap bitmap = Bitmap.CreateBitmap(view.Width, view.Height, Bitmap.Config.Argb8888);
            Canvas canvas = new Canvas(bitmap);
            view.Layout(view.Left, view.Top, view.Right, view.Bottom);
            view.Draw(canvas);
            return bitmap;
        }

        public byte[] getBytes()
        {
            using (var ms = new System.IO.MemoryStream())
            {
                getBitmap().Compress(Bitmap.CompressFormat.Png, 100, ms);

                return ms.ToArray();
            }
        }

        public bool IsCanvasEmpty()
        {

            return IsEmpty;
        }

        private void clearCanvasCache()
        {
            // A new blank bitmap at the current size replaces the offscreen one, and mCanvas is
            // rebuilt to draw into it.
            mBitmap = Bitmap.CreateBitmap((int)myWidth, (int)myHeight, Bitmap.Config.Argb8888);
            mCanvas = new Canvas(mBitmap);
        }
        public void ClearCanvas()
        {
            IsEmpty = true;
            paths.Clear();
            undonePaths.Clear();
            clearCanvasCache();
            this.Invalidate();
            this.Invalidate();
        }
        public void SaveVehicle(string fileName)
        {
            Bitmap bm = getBitmap();
            if (bm != null)
            {
                using (var ms = new System.IO.MemoryStream())
                {
                    bm.Compress(Bitmap.CompressFormat.Png, 100, ms);
                    if (ms != null)
                        if (ms.Length > 0)
                        {
                            using (var ioFile = new Java.IO.File(fileName))
                            {

                                // CreateNewFile leaves an existing file in place, and the output
                                // stream then overwrites its contents; the folder must already
                                // exist.
                                ioFile.CreateNewFile();
                                using (var os = new Java.IO.FileOutputStream(ioFile))
                                    os.Write(ms.ToArray());
                            }
                        }
                }
            }

        }
    }
}
