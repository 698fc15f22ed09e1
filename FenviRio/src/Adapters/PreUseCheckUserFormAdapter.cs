/*
 * Adapter for a user's pre-use check forms, fed by a PreUseCheckUserFormsViewModel that is
 * resolved from ServiceContainer and initialised with the user id. The list starts empty, so Count
 * is zero until the view model raises UserFormsChanged. The handler then swaps in the view model's
 * list on the UI thread and calls NotifyDataSetChanged to redraw. GetView shows each form's title
 * in a recycled row.
 */
using Android.App;
using Android.Views;
using System.Collections.Generic;
using System.Linq;
using Android.Widget;
using ObviLio.Utilities;
using System;
using ObviLio.Data;
using ObviLio.ViewModels;

namespace FenviRio.Adapters
{
	/// <summary>
	/// View holder kept in each row's Tag, so the child views are found only when a row is first
	/// inflated.
	/// </summary>
	class PreUseCheckUserFormAdapterWrapper : Java.Lang.Object
	{
		public TextView Title { get; set; }
		public ImageView Art { get; set; }
	}

	class PreUseCheckUserFormAdapter : BaseAdapter<PreUseCheckUserForm>
	{
		readonly Activity m_Context;

		int m_UserID { get; set; }

		ObviLio.ViewModels.PreUseCheckUserFormsViewModel preUseCheckUserFormsViewModel;

		public List<PreUseCheckUserForm> m_PreUseCheckUserForms;

		public override View GetView(int position, View convertView, ViewGroup parent)
		{
			View row = convertView ?? m_Context.LayoutInflater.Inflate(Resource.Layout.listview_item_preusecheckform, parent, false);
			if (row is null)
			{
				return null;
			}

			if (!(row.Tag is PreUseCheckUserFormAdapterWrapper wrapper))
			{
				wrapper = new PreUseCheckUserFormAdapterWrapper
				{
					Title = row.FindViewById<TextView>(Resource.Id.listview_item_regform_registration_title),
					Art = row.FindViewById<ImageView>(Resource.Id.listview_item_regform_vehicleart)
				};
				row.Tag = wrapper;
			}

			if (m_PreUseCheckUserForms != null && m_PreUseCheckUserForms.Any() && m_PreUseCheckUserForms.Count > position)
			{
				var _item = m_PreUseCheckUserForms.ElementAt(position);
				if (_item != null)
				{
					wrapper.Title.Text = _item.Title;
				}
			}

			return row;
		}

		public override int Count => m_PreUseCheckUserForms.Count();

		public override PreUseCheckUserForm this[int position] => m_PreUseCheckUserForms.ElementAt(position);

		public override long GetItemId(int position) => position;

		/// <summary>
		/// Replacing the list through this setter does not redraw the list; NotifyDataSetChanged is
		/// called only from the view model event.
		/// </summary>
		public List<PreUseCheckUserForm> UserForms
		{
			get { return m_PreUseCheckUserForms; }
			set { m_PreUseCheckUserForms = value; }
		}

		public override bool HasStableIds => true;


		public PreUseCheckUserFormAdapter(Activity context, int userID)
		{
			m_Context = context;
			m_UserID = userID;

			m_PreUseCheckUserForms = new List<PreUseCheckUserForm>();

			preUseCheckUserFormsViewModel = ObviLio.Utilities.ServiceContainer.Resolve<PreUseCheckUserFormsViewModel>();
			preUseCheckUserFormsViewModel.Init(userID);
			preUseCheckUserFormsViewModel.UserFormsChanged += (sender, e) =>
			{
				// Posting to the UI thread keeps the list swap and the redraw on the same thread
				// that reads the list in Count and GetView.
				m_Context.RunOnUiThread(() =>
				{
					m_PreUseCheckUserForms = preUseCheckUserFormsViewModel.UserForms;
					NotifyDataSetChanged();
				});
			};
		}
	}
}
