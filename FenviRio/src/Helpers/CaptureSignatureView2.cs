/*
 * Captures a signature like the other signature view, but with extra rules. The stroke cache
 * starts as a 100×100 bitmap. On resize it is rescaled to the view's width and the parent's
 * height. Touch points are clamped to that size. Each finished stroke keeps its own Path in paths.
 * getBitmap returns the parent rendered at full size, which getBytes and SaveSignature encode as
 * PNG. A new stroke or ClearCanvas empties undonePaths.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Views;
using Debug = System.Diagnostics.Debug;

namespace FenviRio.Helpers
{
    public class CaptureSignatureView2 : View
    {

        /// <summary>
        /// Cache of finished strokes. It is replaced on resize and on ClearCanvas, and mCanvas is
        /// always rebuilt to draw into the current one.
        /// </summary>
        public Bitmap mBitmap;
        public Canvas mCanvas;
        public Path mPath;
        public Paint mBitmapPaint;
        /// <summary>
        /// Size of the cache bitmap and the upper limits for clamping touch points; both start at
        /// 100.
        /// </summary>
        float myWidth;
        float myHeight;
        public Paint mPaint;
        public MaskFilter mEmboss;
        public MaskFilter mBlur;
        private Paint tile;
        private static float TOUCH_TOLERANCE = 4;
        private float mX, mY;

        public List<Path> paths = new List<Path>();
        public List<Paint> paints = new List<Paint>();
        /// <summary>
        /// Emptied when a new stroke starts and on ClearCanvas.
        /// </summary>
        public List<Path> undonePaths = new List<Path>();
        public List<Paint> undonePaints = new List<Paint>();

        private bool IsEmpty = true;
		 
		public CaptureSignatureView2(Context context) : base(context)
        {
            mPath = new Path();
            mBitmapPaint = new Paint(PaintFlags.AntiAlias);

            mPaint = new Paint()
            {
                AntiAlias = true,
                Dither = true,
                Color = Color.Black,
                StrokeJoin = Paint.Join.Round,
                StrokeCap = Paint.Cap.Round,
            };

            mPaint.SetStyle(Paint.Style.Stroke);

            mEmboss = new EmbossMaskFilter(new float[] { 1, 1, 1 }, 0.4f, 6, 3.5f);
            mBlur = new BlurMaskFilter(8f, BlurMaskFilter.Blur.Normal);
            myHeight = 100;
            myWidth = 100;
            // Creating the cache here means mCanvas exists before the first layout pass.
            mBitmap = Bitmap.CreateBitmap((int)myWidth, (int)myHeight, Bitmap.Config.Argb8888);
            mCanvas = new Canvas(mBitmap);
            tile = new Paint();
			
			
        }

        protected override void OnSizeChanged(int w, int h, int oldw, int oldh)
        {
           

            base.OnSizeChanged(w, h, oldw, oldh);

            // The myHeight field sizes the bitmap and is used for touch clamping and clearCanvasCache.
            myHeight = ((View) Parent).Height; //Get available height from parent view
            if (myHeight <= 0)
                myHeight = 20;

            // Width comes from this view while height comes from the parent, so the cache can
            // differ from the view's own height.
            myWidth = w;
            if (mBitmap != null)
            {	
				// Rescaling stretches the strokes already cached. A new canvas is needed because
				// the old one still draws into the previous bitmap.
				mBitmap = Bitmap.CreateScaledBitmap(mBitmap, (int)myWidth, (int)myHeight, true);
				mCanvas = new Canvas(mBitmap); // later strokes are cached in the new bitmap
            }
			
        }

        protected override void OnDraw(Android.Graphics.Canvas canvas)
        {
			base.OnDraw (canvas);
			
			canvas.DrawColor (Android.Graphics.Color.White);
            canvas.DrawBitmap (mBitmap, 0, 0, mBitmapPaint);
			
			// Redraws every stored stroke on top of the cache, then the stroke in progress.
			foreach (Path p in paths)
			{
				canvas.DrawPath (p, mPaint);
			}
			canvas.DrawPath (mPath, mPaint);
		
        }

        private void touch_start(float x, float y)
        {
            this.undonePaths.Clear();
            this.mPath.Reset();
			this.mPath.MoveTo(x, y);
			this.mX = x;
			this.mY = y; 	
		}

        private void touch_move(float x, float y)
        {
            float dx = System.Math.Abs(x - mX);
            float dy = System.Math.Abs(y - mY);

            if (dx >= TOUCH_TOLERANCE || dy >= TOUCH_TOLERANCE)
            {
				// Smoothed segment: the control point is the previous touch and the end is the
				// midpoint. Example: (0,0) to (8,2) adds a curve ending at (4,1).
				this.mPath.QuadTo(this.mX, this.mY, (x + this.mX) / 2.0f, (y + this.mY) / 2.0f);

				this.mX = x;
				this.mY = y;
			}
        }

        private void touch_up()
        {
			// Ends the stroke at the last accepted point and then draws it into the cache, so it
			// survives a resize or redraw.
			this.mPath.LineTo (this.mX, this.mY);
			
			this.mCanvas.DrawPath (this.mPath, this.mPaint);
			
			this.paths.Add (this.mPath);
			this.paints.Add (this.mPaint);
		
            // A fresh Path, instead of a Reset, keeps each entry in paths as its own stroke for
            // OnDraw.
            this.mPath = new Path();
            IsEmpty = false;
       	}


        public override bool OnTouchEvent(MotionEvent e)
        {          
            base.OnTouchEvent(e);

            var mx = e.GetX();
            var my = e.GetY();

            // Only the upper bounds are clamped. Example: with myHeight 20, a touch at y=35
            // becomes 20; negative coordinates pass through unchanged.
            if (mx > this.myWidth)
            {
                mx = this.myWidth;
            }
            if (my > this.myHeight)
            {
                my = this.myHeight;
            }

            // Stops the third ancestor from intercepting drags; the view must sit at least three
            // levels deep.
            this.Parent.Parent.Parent.RequestDisallowInterceptTouchEvent(true);

            switch (e.Action)
            {
                case MotionEventActions.Down:
                    this.touch_start(mx, my);
                    this.Invalidate();
                    break;
                case MotionEventActions.Move:
                    this.touch_move(mx, my);
                    this.Invalidate();
                    break;
                case MotionEventActions.Up:
                    this.touch_up();
                    this.Invalidate();
                    break;
            }
            return true;
        }

        public Bitmap getBitmap(){
            View layout = (View)Parent;
            // Unlike the first signature view, the render is not rescaled; its size is the
            // parent's current size.
            Bitmap b = Bitmap.CreateBitmap(layout.Width, layout.Height, Bitmap.Config.Argb8888);
            
            Canvas canvas = new Canvas(b);
            layout.Layout(layout.Left, layout.Top, layout.Right, layout.Bottom);
            layout.Draw(canvas);

            return b;
        }

        public byte[] getBytes(){
            byte[] data;
            using (var stream = new System.IO.MemoryStream())
            {
                getBitmap().Compress(Bitmap.CompressFormat.Png, 100, stream);                                     
                data = stream.ToArray(); 
            }

            return data;
        }

        public bool IsCanvasEmpty()
        {
            return IsEmpty;
        }

        private void clearCanvasCache()
        {
            // A new transparent bitmap at the current size throws away every cached stroke.
            mBitmap = Bitmap.CreateBitmap((int)myWidth, (int)myHeight, Bitmap.Config.Argb8888); //recreate bitmapchache;            
            mCanvas = new Canvas(mBitmap); //reset canvas
        }

        public void ClearCanvas()
        {
            IsEmpty = true; 
			paths.Clear();
            undonePaths.Clear();
            clearCanvasCache();
            Invalidate();
            Invalidate();

        }

        /// <summary>
        /// Failures from creating or writing the file are not caught and reach the caller.
        /// </summary>
        public void SaveSignature(string fileName)
        {
            Bitmap bitmap = getBitmap();
            if (bitmap != null)
            {
                using (var stream = new System.IO.MemoryStream())
                {
                    bitmap.Compress(Android.Graphics.Bitmap.CompressFormat.Png, 100, stream);
                    if (stream != null && stream.Length > 0)
                    {
                        //save the file
                        using (var file = new Java.IO.File(fileName))
                        {
                    
                            file.CreateNewFile();
                            using (Java.IO.OutputStream os = new Java.IO.FileOutputStream(file))
                                os.Write(stream.ToArray());
                            
                        }
                    }
                }
            }
        }

    }
}
