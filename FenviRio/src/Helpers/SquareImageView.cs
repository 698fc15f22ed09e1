/*
 * An ImageView that, once it has a drawable, sets its measured height to its measured width,
 * making it square.
 */
using Android.App;
using Android.Widget;
using Android.Util;
using Android.Content;

namespace FenviRio.Helpers
{ 
    public class SquareImageView : ImageView {  
        public SquareImageView (Context context) : base(context) { }

        public SquareImageView (Context context, IAttributeSet attrs) : base(context, attrs) { }

        public SquareImageView (Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { }

        protected override void OnMeasure (int widthMeasureSpec, int heightMeasureSpec)
        {
            base.OnMeasure (widthMeasureSpec, heightMeasureSpec);
            // With no drawable, the base measurement stands unchanged.
            if(this.Drawable != null){
                SetMeasuredDimension (MeasuredWidth, MeasuredWidth); // Make the height the same as the width
            }
        }
    }
}
