namespace DND5E.Core.ViewModels.Players
{
    public class PlayerMaintenanceViewModel : ViewModelBase
    {
    }
}
