/*
 * Lets the user mark damage on a vehicle picture. The picture is the Bitmap resolved from the
 * global cache, or a drawable resource when none is registered. setCanvasDimensions sets the
 * view's layout size from the screen size and the picture's aspect ratio; it runs on every size
 * and configuration change. Strokes are built from touch events as in the signature view and
 * stored in a transparent ink bitmap. OnDraw and getBitmap both draw white, then the stretched
 * picture, then the ink and paths. getBytes encodes a fresh composite as PNG.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Content.Res;
using Debug = System.Diagnostics.Debug;

namespace FenviRio.Helpers
{
    //View for taking vehicle damaged report 
    internal class CaptureVehicleView: View
    {
        private  Bitmap _Bitmap;
        private  Canvas _Canvas;
        private  Path _Path;
        private  Paint _BitmapPaint;
        private  Paint _paint;
        private float _mX, _mY;
        private float TouchTolerance = 4, LineThickness = 8;
        private bool IsEmpty = true;
		 
		public List<Path> paths = new List<Path> ();
        public List<Paint> paints = new List<Paint> ();

        /// <summary>
        /// Background picture, drawn separately from the ink layer so ClearCanvas leaves it in
        /// place.
        /// </summary>
        public Bitmap vehicleImage;

        public CaptureVehicleView(Context context) : base(context)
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

            if (ObviLio.Cache.GlobalCache.Resolve<Bitmap>() != null){
                vehicleImage = ObviLio.Cache.GlobalCache.Resolve<Bitmap>();
            }
            else{
                // Fallback picture, used when the global cache returns no Bitmap.
                vehicleImage = BitmapFactory.DecodeResource(Resources, FenviRio.Resource.Drawable.rigidtruck);
            }

        }

        protected override void OnSizeChanged(int w, int h, int oldw, int oldh)
        {
            base.OnSizeChanged(w, h, oldw, oldh);
            // Resizes the layout parameters before rebuilding the ink bitmap at the new size.
            setCanvasDimensions();

            int myHeight = ((View) Parent).Height; //Get available height from parent view
            if (myHeight <= 0)
                myHeight = 20;

            Bitmap oldBitmap = _Bitmap;
            if (_Bitmap == null)
            {
                _Bitmap = Bitmap.CreateBitmap(w, h > 0 ? h : myHeight, Bitmap.Config.Argb8888);
            }
            else
            {
                _Bitmap = Bitmap.CreateScaledBitmap(_Bitmap, w, h > 0 ? h : myHeight, true);
            }
            
            if (_Canvas == null)
            {
                _Canvas = new Canvas(_Bitmap);
            }
            else
            {
                _Canvas.SetBitmap(_Bitmap);
            }
            // The scaled copy replaces the old ink layer, whose pixels are released.
            if (oldBitmap != null && oldBitmap != _Bitmap)
                oldBitmap.Recycle();
        }

        protected override void OnConfigurationChanged(Configuration newConfig)
        {
            base.OnConfigurationChanged(newConfig);
            // A new configuration, such as a rotation, changes the screen size, so the layout size
            // is worked out again.
            setCanvasDimensions();
        }


        protected override void OnDraw(Android.Graphics.Canvas canvas)
        {
			base.OnDraw (canvas);
            canvas.DrawColor(Color.White);
            // The matrix fits the picture to the view on each axis separately, so its aspect ratio
            // may change.
            canvas.DrawBitmap(vehicleImage, getVehicleMatrix(vehicleImage),null);          
            canvas.DrawBitmap(_Bitmap, 0, 0, _BitmapPaint);
			foreach (Path p in paths)
			{
				canvas.DrawPath (p, _paint);
			}
			canvas.DrawPath (_Path, _paint);
		
        }

        private Matrix getVehicleMatrix(Bitmap vehicle){               
            // Example: a 800×400 view with a 1600×1000 picture gives xScale 0.5 and yScale 0.4.
            float xScale = (float)this.Width / (float)vehicle.Width;                       
            float yScale = (float)this.Height / (float)vehicle.Height;               
           Matrix matrix = new Matrix();
           matrix.PostScale(xScale,yScale);
           return matrix;            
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
                _Path.QuadTo(_mX, _mY, (x + _mX) / 2, (y + _mY) / 2);
                _mX = x;
                _mY = y;
            }
        
        }

        private void TouchUp()
        {
            if (this._Path.IsEmpty)
            {
                // After a tap, or a drag under the tolerance, only a dot is drawn at the start
                // point.
                this._Canvas.DrawPoint(this._mX, this._mY, this._paint);
            }
            else
            {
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
            // Stops the third ancestor from intercepting drags; the view must be nested at least
            // three levels deep.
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
            return true;
        }

        public void ClearCanvas()
        {
            IsEmpty = true; 
			paths.Clear();
            // Erases the ink layer to transparent rather than white, so the vehicle picture
            // beneath stays visible.
            _Canvas.DrawColor(Color.Transparent, PorterDuff.Mode.Clear);
            Invalidate();
        }

        public byte[] getBytes(){
            byte[] data;
            using (var stream = new System.IO.MemoryStream()){
                var bitmap = getBitmap();
                bitmap.Compress(Bitmap.CompressFormat.Png, 100, stream);                                     
                // The composite is recycled straight after encoding; it was only needed to produce
                // the bytes.
                bitmap.Recycle();
                data = stream.ToArray(); 
            }


            return data;
        }

        public bool IsCanvasEmpty()
        {
            return IsEmpty;
        }


                
        public Android.Graphics.Bitmap getBitmap(){
             // Uses this view's own size, so the view must be laid out with a non-zero width and
             // height.
             var b = Bitmap.CreateBitmap(this.Width, this.Height, Bitmap.Config.Argb8888);
            Canvas canvas = new Canvas(b);
            canvas.DrawColor(Color.White);
            canvas.DrawBitmap(vehicleImage, getVehicleMatrix(vehicleImage),null);          
            canvas.DrawBitmap(_Bitmap, 0, 0, _BitmapPaint);
            foreach (Path p in paths)
            {
                canvas.DrawPath (p, _paint);
            }
            canvas.DrawPath (_Path, _paint);
            return b;
        }

        /// <summary>
        /// The width is the screen width minus 50 and the height follows the picture's ratio,
        /// capped at 70% of the screen height, with the width shrunk to keep the ratio. Example:
        /// screen 1080×1920, picture 500×1000: fraction 2, height 2060 &gt; 1344, so height 1344
        /// and width 672.
        /// </summary>
        public void setCanvasDimensions()
        {
			decimal imageWidth = vehicleImage.Width;
			decimal imageHeight = vehicleImage.Height;

			int _width = 0;
			int _height = 0;

			try
			{               
                //Use device screen size
				Point point = new Point();
				point.X = 0;
				point.Y = 0;
				
				// If this call is missing on the device, NoSuchMethodError sends control to the
				// visible window frame instead.
				Display.GetSize(point);
				_width = point.X - 50;
                _height = point.Y;;
			}
			catch (Java.Lang.NoSuchMethodError error) {
				//Use screen window size
				Rect rectangle = new Android.Graphics.Rect();
				rectangle.Bottom = 0;
				rectangle.Top = 0;
				rectangle.Left = 0;
				rectangle.Right = 0;
				
				GetWindowVisibleDisplayFrame (rectangle);
				_width = rectangle.Right - rectangle.Left - 50;
                if (_width <0)
                    _width = _width * -1;;


				// Top minus Bottom is negative for a normal frame, so the sign is flipped below.
				_height = rectangle.Top - rectangle.Bottom;
                 if (_height <0)
                    _height = _height * -1;
			}			
		
			// Assumes the view already has layout parameters, which it gets once it is added to a
			// parent.
			ViewGroup.LayoutParams layoutParams = this.LayoutParameters;			   
			
            decimal fraction = imageHeight / imageWidth;	
            // Example: width 1030 with a 1000×500 picture gives fraction 0.5 and height 515.
            int newHeight = Convert.ToInt32 ((decimal)_width * fraction);
                    
            if(_height * 0.7 < newHeight){
                newHeight = Convert.ToInt32(_height * 0.7);
                _width = Convert.ToInt32((decimal)newHeight * (1M/fraction));                
            }
             
            layoutParams.Height = newHeight;          
            layoutParams.Width = _width;
			this.LayoutParameters = layoutParams;
            // Views narrower than 600 get a 5-pixel stroke. The thickness is not raised again if
            // the view later grows wider.
            if (_width < 600)
				_paint.StrokeWidth = this.LineThickness = 5;


		}
    }
}
