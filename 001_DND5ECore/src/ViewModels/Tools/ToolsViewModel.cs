namespace DND5E.Core.ViewModels.Tools
{
    public class ToolsViewModel : ViewModelBase
    {
    }
}
