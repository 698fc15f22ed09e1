/*
 * Captures a handwritten signature from touch input. Down, Move and Up events build a smoothed
 * Path. On Up the stroke is drawn permanently into an off-screen bitmap, which OnDraw paints over
 * a white fill before the path still being traced. getBitmap renders the parent view and scales
 * the result to WIDTH×HEIGHT; getBytes encodes that as PNG bytes and SaveSignature writes it to a
 * file. OnSizeChanged must run before any stroke ends or ClearCanvas is called, because both draw
 * through _Canvas, which is created there.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Views;
using Debug = System.Diagnostics.Debug;

namespace FenviRio.Helpers
{
    //View for taking device signatures
    public class CaptureSignatureView : View
    {
       /// <summary>
       /// Off-screen layer that keeps every finished stroke; OnSizeChanged creates it or rescales
       /// it.
       /// </summary>
       private  Bitmap _Bitmap;
       private  Canvas _Canvas;
       private  Path _Path;
       private  Paint _BitmapPaint;
       private  Paint _paint;
       /// <summary>
       /// Last accepted touch point. TouchMove uses it as the curve's control point, and TouchUp
       /// ends the stroke there.
       /// </summary>
       private float _mX, _mY;
       /// <summary>
       /// Moves under 4 pixels on both axes are ignored, which filters out jitter. LineThickness
       /// sets the stroke width in the constructor.
       /// </summary>
       private float TouchTolerance = 4, LineThickness = 8;

        /// <summary>
        /// Becomes false after the first finished stroke and true again on ClearCanvas;
        /// IsCanvasEmpty reports it.
        /// </summary>
        private bool IsEmpty = true;
        /// <summary>
        /// Fixed output size of getBitmap, whatever size the view has on screen.
        /// </summary>
        private int HEIGHT = 200;
        private int WIDTH = 300;
		 
		public List<Path> paths = new List<Path> ();
        public List<Paint> paints = new List<Paint> ();

        public CaptureSignatureView(Context context) : base (context)
        {
            _Path = new Path();
            _BitmapPaint = new Paint(PaintFlags.AntiAlias);

            _paint = new Paint()
            {
                AntiAlias = true,
                Dither = true,
                Color = Color.Black,
            };

            _paint.SetStyle(Paint.Style.Stroke);
            _paint.StrokeJoin = Paint.Join.Round;
            _paint.StrokeCap = Paint.Cap.Round;
            _paint.StrokeWidth = LineThickness;

            
        }

        protected override void OnSizeChanged(int w, int h, int oldw, int oldh)
        {
            base.OnSizeChanged(w, h, oldw, oldh);
           
            // The parent's height is only used when h is 0. If the parent is not laid out yet, 20
            // is used so the bitmap never gets a zero height.
            int myHeight = ((View) Parent).Height; //Get available height from parent view
            if (myHeight <= 0)
                myHeight = 20;

            if (_Bitmap == null)
            {
                _Bitmap = Bitmap.CreateBitmap(w, h > 0 ? h : myHeight, Bitmap.Config.Argb8888);
            }
            else
            {
                // Rescaling keeps the strokes already drawn, stretched to the new size.
                _Bitmap = Bitmap.CreateScaledBitmap(_Bitmap, w, h > 0 ? h : myHeight, true);
            }
            
            if (_Canvas == null)
            {
                _Canvas = new Canvas(_Bitmap);
            }
            else
            {
                // Reuses the existing canvas but points it at the new bitmap, so later strokes
                // land in the rescaled layer.
                _Canvas.SetBitmap(_Bitmap);
            }
        }

        protected override void OnDraw(Android.Graphics.Canvas canvas)
        {
			base.OnDraw (canvas);
			
            // The ink layer is transparent apart from the strokes, so the white fill has to come
            // first to give a solid background.
            canvas.DrawColor(Color.White);
            canvas.DrawBitmap(_Bitmap, 0, 0, _BitmapPaint);
			
			foreach (Path p in paths)
            {
                canvas.DrawPath(p, _paint);
            }
        
            canvas.DrawPath(_Path, _paint);
        }


       
        private void TouchStart(float x, float y)
        {
            _Path.Reset();
            _Path.MoveTo(x, y);
            _mX = x;
            _mY = y;
        }

        private void TouchMove(float x, float y)
        {
            var dx = Math.Abs(x - _mX);
            var dy = Math.Abs(y - _mY);

            if (dx >= TouchTolerance || dy >= TouchTolerance)
            {
                // The curve uses the previous point as control and the midpoint as end, which
                // smooths the line. Example: previous (10,10), new (20,14): dx 10 ≥ 4, so the
                // curve ends at (15,12) and (20,14) becomes the previous point.
                _Path.QuadTo(_mX, _mY, (x + _mX) / 2, (y + _mY) / 2);
                _mX = x;
                _mY = y;
            }
        
        }

        private void TouchUp()
        {
            //Draw single point if user touches without moving
            if (this._Path.IsEmpty)
            {
                // After a tap, or a drag that never passed the tolerance, the path holds only its
                // MoveTo, so a single dot is drawn at the start point.
                this._Canvas.DrawPoint(this._mX, this._mY, this._paint);
            }
            else  //Otherwise draw the line they have drawn
            {
                // Ends the stroke at the last accepted point before drawing it into the bitmap,
                // which keeps it after the path is reset.
                this._Path.LineTo(this._mX, this._mY);
                this._Canvas.DrawPath(this._Path, this._paint);
            }
            paths.Add(_Path);
            paints.Add(_paint);
            IsEmpty = false;
            _Path.Reset();
        }

        public override bool OnTouchEvent(MotionEvent e)
        {
            base.OnTouchEvent(e);

            var mx = e.GetX();
            var my = e.GetY();

            // Asks the third ancestor not to intercept, so drags draw instead of being taken by an
            // enclosing view. The view must be nested at least three levels deep.
            Parent.Parent.Parent.RequestDisallowInterceptTouchEvent(true);

            switch (e.Action)
            {
                case MotionEventActions.Down:
                    TouchStart(mx, my);
                    Invalidate();
                    break;
                case MotionEventActions.Move:
                    TouchMove(mx, my);
                    Invalidate();
                    break;
                case MotionEventActions.Up:
                    TouchUp();
                    Invalidate();
                    break;
            }
            // Returning true consumes the gesture, so the following Move and Up events reach this
            // view.
            return true;
        }

        public void ClearCanvas()
        {
            IsEmpty = true; 
			paths.Clear();
            // Paints the cached ink layer white, which wipes every stroke stored in the bitmap.
            _Canvas.DrawColor(Color.White);
            Invalidate();
        }

        public byte[] getBytes(){
            byte[] data;
            using (var stream = new System.IO.MemoryStream()){
                getBitmap().Compress(Bitmap.CompressFormat.Png, 100, stream);                                     
                data = stream.ToArray(); 
            }
            return data;
        }

        public bool IsCanvasEmpty()
        {
            return IsEmpty;
        }

        public Android.Graphics.Bitmap getBitmap(){
            View layout = (View)Parent;
            // Renders the parent, so the result includes whatever the parent draws around this
            // view. The parent must have a non-zero size.
            var b = Bitmap.CreateBitmap(layout.Width, layout.Height, Bitmap.Config.Argb8888);
            Canvas canvas = new Canvas(b);
            // Lays the parent out again at its current bounds before drawing it.
            layout.Layout(layout.Left, layout.Top, layout.Right, layout.Bottom);
            layout.Draw(canvas);
            // Scaling to 300×200 ignores the parent's aspect ratio, so the signature may come out
            // stretched.
            return Bitmap.CreateScaledBitmap(b, WIDTH, HEIGHT, true);
        }
		 
		
        public void SaveSignature(string fileName)
        {
            Bitmap bitmap = getBitmap();
            if (bitmap != null)
            {
                using (var stream = new System.IO.MemoryStream())
                {
                    bitmap.Compress(Android.Graphics.Bitmap.CompressFormat.Png, 85, stream);
                    if (stream != null && stream.Length > 0)
                    {
                        using (var file = new Java.IO.File(fileName))
                        {
                            try
                            {
                                // Any failure while creating or writing the file is only logged.
                                // The caller is not told that the save failed.
                                file.CreateNewFile();
                                using (Java.IO.OutputStream os = new Java.IO.FileOutputStream(file))
                                    os.Write(stream.ToArray());
                            }
                            catch (Exception ex)
                            {
                                Debug.WriteLine("ERROR: {0}", ex);
                            }
                        }
                    }
                }
            }
        }

    }
}
