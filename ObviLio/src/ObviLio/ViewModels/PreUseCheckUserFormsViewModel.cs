using System;
using System.Collections.Generic;
using ObviLio.Data;
using ObviLio.Services;
using ObviLio.Utilities;

namespace ObviLio.ViewModels
{
    /// <summary>
    /// The stored checks of a user, loaded in the background.
    /// </summary>
    public class PreUseCheckUserFormsViewModel
    {
        public List<PreUseCheckUserForm> UserForms { get; private set; } = new List<PreUseCheckUserForm>();

        /// <summary>
        /// Raised, possibly off the UI thread, once UserForms is loaded.
        /// </summary>
        public event EventHandler UserFormsChanged;

        public async void Init(int userID)
        {
            IR2CLocalService service = ServiceContainer.Resolve<IR2CLocalService>();
            if (service == null)
            {
                return;
            }
            try
            {
                UserForms = await service.GetPreUseCheckUserFormsAsync(userID) ?? new List<PreUseCheckUserForm>();
                UserFormsChanged?.Invoke(this, EventArgs.Empty);
            }
            catch (Exception ex)
            {
                ConsoleWriter.WriteException(ex);
            }
        }
    }
}
