using DND5E.Core.Services;
using MvvmCross.Platform;

namespace DND5E.Core.ViewModels.Tools
{
    /// <summary>
    /// The individual treasure screen, rolling on the hoard tables.
    /// </summary>
    public class HoardTreasureViewModel : IndividualTreasureViewModel
    {
        public override string Title => "Treasure Hoard";

        protected override string rollTreasure(int challengeLevel, string cr)
        {
            return Mvx.Resolve<IDataService>().GetTreasureHoard(challengeLevel, cr).ToString();
        }
    }
}
