/*
 * List adapter that shows the title of each PreUseCheckTemplateForm in a list row. Rows are
 * recycled, and the title TextView is looked up once per row and kept in a wrapper in the row's
 * Tag.
 */
using Android.App;
using Android.Views;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Widget;
using Android.Webkit;
using Android.Net;
using Android.Graphics;
using ObviLio.Localization;
using FenviRio.Activities;
using FenviRio.Classes;
using FenviRio.Helpers;
using ObviLio.Data;
using ObviLio.Utilities;
using System;
using ObviLio.ViewModels;
using Android.Util;
using Java.IO;

namespace FenviRio.Adapters
{
	class PreUseCheckTemplateAdapter : BaseAdapter<PreUseCheckTemplateForm>
	{
		readonly Activity m_Context;
		List<PreUseCheckTemplateForm> Templates;

		public PreUseCheckTemplateAdapter(Activity context, List<PreUseCheckTemplateForm> _Templates)
		{
			m_Context = context;
			Templates = _Templates;
		}

		public override View GetView(int position, View convertView, ViewGroup parent)
		{
			View row = convertView ?? m_Context.LayoutInflater.Inflate(Resource.Layout.listview_item_preusechecktemplateform, parent, false);
			if (row is null)
			{
				return null;
			}

			// A recycled row already holds its wrapper, so FindViewById runs only for newly
			// inflated rows.
			if (!(row.Tag is PreUseCheckTemplateAdapterWrapper wrapper))
			{
				wrapper = new PreUseCheckTemplateAdapterWrapper
				{
					Title = row.FindViewById<TextView>(Resource.Id.listview_item_preusecheckformtemplate_title)
				};
				row.Tag = wrapper;
			}


			// When the position is out of range or the item is null, the row keeps whatever title
			// it showed before.
			if (Templates != null && Templates.Any() && Templates.Count > position)
			{
				var _item = Templates.ElementAt(position);
				if (_item != null)
				{
					wrapper.Title.Text = _item.Title;
				}
			}

			return row;
		}

		public override int Count => Templates.Count();

		public override PreUseCheckTemplateForm this[int position] => Templates.ElementAt(position);

		/// <summary>
		/// Item ids are the list positions themselves.
		/// </summary>
		public override long GetItemId(int position) => position;
		public override bool HasStableIds => true;
	}
}
