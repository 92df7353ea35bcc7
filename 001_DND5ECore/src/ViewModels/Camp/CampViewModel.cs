namespace DND5E.Core.ViewModels.Camp
{
    public class CampViewModel : ViewModelBase
    {
    }
}
