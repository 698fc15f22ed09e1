namespace ObviLio.ViewModels
{
    /// <summary>
    /// Registered at start-up; the item screens keep their items on the form itself.
    /// </summary>
    public class PreUseCheckUserFormItemsViewModel
    {
    }
}
