namespace DND5E.Core.ViewModels.Players.Commands
{
    public class SavePlayerCommand
    {
    }
}
