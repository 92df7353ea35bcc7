/*
 * Holds shared battle state (the battle view model, the current action and whether it hit) in one
 * lazily created instance, and forwards messages from combat action events to the active battle's
 * log.
 */
using System;
using DND5E.Core.Models;
using DND5E.Core.Services;
using DND5E.Core.ViewModels;
using DND5E.Core.ViewModels.Combat;
using MvvmCross.Platform;

namespace DND5E.Core.Controllers
{
    public class BattleController
    {
        private static BattleController _instance;
        public BattleViewModel BattleViewModel { get; set; }

        public bool LastActionHit { get; set; }

        public Models.Action CurrentAction;

        public CombatAction CombatAction;

        public bool SendNewMonsterToProjector { get; set; }

        public BattleController()
        {
            CombatAction = new CombatAction();
        }

        public static BattleController GetInstance()
        {
            return _instance ?? (_instance = new BattleController());
        }

        /// <summary>
        /// Event handler for combat actions: the message is logged only while the current adventure
        /// reports a running battle, and is dropped otherwise.
        /// </summary>
        public void OnCombatAction(object source, CombatActionEventArgs args)
        {
            if (AdventureController.GetInstance().CurrentAdventure.BattleRunning)
            {
                AdventureController.GetInstance().CurrentAdventure.ActiveBattle.
                    LogMessage(args.Message);
            }
        }
    }
}
