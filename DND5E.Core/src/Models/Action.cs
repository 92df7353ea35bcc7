/*
 * Models one action a player or monster can take, and runs it from the list it sits in. Its
 * commands edit the owning character's Actions list, which they find through the current player,
 * or the current monster when no player is current. Rolling works only while the current
 * adventure's battle is running: it sets the attacking combatant and the current action on the
 * controllers, then opens a resolution view chosen from HitType, DamageType, ToHit and SaveDc.
 * SpellAction and MonsterAction are flat SQLite rows, and MonsterAction converts itself into an
 * Action.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DND5E.Core.Controllers;
using DND5E.Core.ViewModels;
using DND5E.Core.ViewModels.Actions;
using DND5E.Core.ViewModels.Combat;
using MvvmCross.Core.ViewModels;

namespace DND5E.Core.Models
{
    public class Action : ViewModelBase
    {
        #region Statics

        //ACTIONS
        public static List<string> DamageTypes;

        /// <summary>
        /// Fills the shared damage type list once per type. The "healing" entry matches the
        /// case-insensitive healing check in getActionResolutionType.
        /// </summary>
        static Action()
        {
            #region DamageTypes

            List<string> damageTypes = new List<string>();
            damageTypes.Add("slashing");
            damageTypes.Add("piercing");
            damageTypes.Add("bludgeoning");
            damageTypes.Add("acid");
            damageTypes.Add("poison");
            damageTypes.Add("lightning");
            damageTypes.Add("fire");
            damageTypes.Add("cold");
            damageTypes.Add("thunder");
            damageTypes.Add("necrotic");
            damageTypes.Add("radiant");
            damageTypes.Add("force");
            damageTypes.Add("healing");
            damageTypes.Add("other");

            DamageTypes = damageTypes;
            #endregion

        }
        #endregion


        #region Backing Fields
        private Guid _combatantId;
        private String _title;
        private String _subTitle;

        private IMvxCommand _deleteActionCommand;
        private IMvxCommand _moveUpCommand;
        private IMvxCommand _moveDownCommand;
        private IMvxCommand _rollAction;
        #endregion
        /// <summary>
        /// Makes a new command on each get, unlike the cached commands below. It sends UniqueId to
        /// the maintenance view so that view can find this action.
        /// </summary>
        public IMvxCommand EditActionCommand
        {
            get
            {
                return new MvxCommand(() => ShowViewModel<ActionMaintenanceViewModel>(new
                {
                    id = UniqueId
                }));
            }
        }

        public IMvxCommand RequestDeleteActionCommand
        {
            // The command is created on first use and cached, so every binding sees the same
            // instance.
            get { return _deleteActionCommand = _deleteActionCommand ?? new MvxCommand(requestDeleteAction); }
        }

        private void requestDeleteAction()
        {
            // A current player takes precedence; the monster is used only when CurrentPlayer is
            // null.
            var currentChar = PlayerController.GetInstance().CurrentPlayer ?? MonsterController.GetInstance().CurrentMonster;
            currentChar.Actions.Remove(this);
        }

        public IMvxCommand MoveUpCommand
        {
            get { return _moveUpCommand = _moveUpCommand ?? new MvxCommand(moveUpCommand); }
        }

        private void moveUpCommand()
        {
            var currentChar = PlayerController.GetInstance().CurrentPlayer ?? MonsterController.GetInstance().CurrentMonster;

            var currentPos = currentChar.Actions.IndexOf(this);
            // The first action cannot move up, so the command does nothing for it.
            if (currentPos == 0)
                return;

            var newPos = currentPos - 1;
            currentChar.Actions.Move(currentPos, newPos);
        }

        public IMvxCommand MoveDownCommand
        {
            get { return _moveDownCommand = _moveDownCommand ?? new MvxCommand(moveDownCommand); }
        }

        private void moveDownCommand()
        {
            var currentChar = PlayerController.GetInstance().CurrentPlayer ?? MonsterController.GetInstance().CurrentMonster;

            var actions = currentChar.Actions;
            var currentPos = actions.IndexOf(this);

            // The last action cannot move down, so the command does nothing for it.
            if (currentPos == actions.Count - 1)
                return;

            var newPos = currentPos + 1;
            actions.Move(currentPos, newPos);
        }

        public IMvxCommand RollActionCommand
        {
            get { return _rollAction = _rollAction ?? new MvxCommand(rollAction); }
        }

        /// <summary>
        /// Exits at once when no battle is running, so the steps below can rely on ActiveBattle and
        /// touch nothing outside a battle.
        /// </summary>
        private void rollAction()
        {
            if (!AdventureController.GetInstance().CurrentAdventure.BattleRunning)
                return;

            // The resolution type is stored before the charge check, so a charging action still
            // has its type updated.
            ActionResolutionType = getActionResolutionType();

            // First throws unless a combatant in the active battle has this action's CombatantId.
            var combatant = AdventureController.GetInstance().CurrentAdventure.ActiveBattle.Combatants.First(x => x.Id == _combatantId);

            // The attacker is set before the charge check, so it changes even when the action then
            // refuses to fire.
            AdventureController.GetInstance().CurrentAdventure.ActiveBattle.AttackingCombatant = combatant;

            //A special check for a monster action that is charging
            if (Recharge > 0 && !Charged)
            {
                AlertService.ShowToast("Action is charging...");
                return;
            }

            // The resolution views are opened after this line, so CurrentAction is set before
            // them.
            BattleController.GetInstance().CurrentAction = this;

            // On WPF the action is only recorded on the controllers, and no view is shown.
            if (App.IsWpf)
                return;

            switch (ActionResolutionType)
            {
                case "NORMAL":
                    ShowViewModel<ActionResolutionViewModel>();
                    break;
                case "HEAL":
                    ShowViewModel<ActionResolutionSimpleViewModel>();
                    break;
                case "BUFF":
                    ShowViewModel<ActionResolutionSimpleViewModel>();
                    break;
                case "ALWAYSHITS":
                    ShowViewModel<ActionResolutionAutoHitViewModel>();
                    break;
                case "SAVE":
                    ShowViewModel<ActionResolutionSaveViewModel>();
                    break;
                case "BOTH_NORMAL":
                    ShowViewModel<ActionResolutionViewModel>();
                    break;
                // Any other value, including the empty string from getActionResolutionType,
                // reaches this case.
                default:
                    AlertService.ShowToast("Action has no rollable element.");
                    break;
            }
        }

        /// <summary>
        /// HitType is checked first with exact, case-sensitive matches. Then a DamageType of
        /// "healing" in any letter case gives HEAL. Only after that do ToHit and SaveDc decide.
        /// Example: with HitType null, ToHit 5 and SaveDc 13, the result is BOTH_NORMAL, while
        /// ToHit 5 with SaveDc 0 gives NORMAL.
        /// </summary>
        private string getActionResolutionType()
        {
            string type = "";

            if (HitType == "buff")
            {
                type = "BUFF";
            }
            else if (HitType == "always")
            {
                type = "ALWAYSHITS";
            }
            else if (HitType == "save")
            {
                type = "SAVE";
            }
            else if (HitType == "attack")
            {
                type = "NORMAL";
            }
            else if (DamageType != null && DamageType.ToLowerInvariant() == "healing")
            {
                type = "HEAL";
            }
            else
            {
                // With neither an attack bonus nor a save DC there is nothing to roll, so the
                // empty type is returned.
                if (ToHit == 0 && SaveDc == 0)
                    return type;

                // Any other mix not listed, such as a negative ToHit, leaves the type empty.
                if (ToHit >= 0 && SaveDc == 0)
                {
                    type = "NORMAL";
                }
                else if (ToHit == 0 && SaveDc > 0)
                {
                    type = "SAVE";
                }
                else if (ToHit > 0 && SaveDc > 0)
                {
                    type = "BOTH_NORMAL";
                }
            }
            return type;
        }





        /// <summary>
        /// Each instance gets its own UniqueId for view lookups. combatantId ties the action to the
        /// combatant that rollAction looks for in the active battle.
        /// </summary>
        public Action(Guid combatantId)
        {
            UniqueId = Guid.NewGuid();
            _combatantId = combatantId;
        }

        public Guid UniqueId { get; private set; }
        public int Id { get; set; }
        public Guid CombatantId
        {
            get { return _combatantId; }
            set { _combatantId = value; }
        }
        public String Title
        {
            get { return _title; }
            set { this._title = value; this.RaisePropertyChanged(() => Title); }
        }
        public String SubTitle
        {
            get { return _subTitle; }
            set { this._subTitle = value; this.RaisePropertyChanged(() => SubTitle); }
        }
        public int Recharge { get; set; }
        public bool Charged { get; set; }
        public int ToHit { get; set; }
        public string Range { get; set; }
        public string Target { get; set; }
        public string Damage { get; set; }
        public string DamageType { get; set; }
        public string FullDescription { get; set; }
        public int SaveDc { get; set; }
        public string SaveAttribute { get; set; }
        public string SaveSuccess { get; set; }
        public string SaveFail { get; set; }
        public string Script { get; set; }
        public bool IsHealing { get; set; }
        public Boolean IsSpell { get; set; }
        public string HitType { get; set; }
        public bool IsMagic { get; set; }
        public string ActionResolutionType { get; set; }
        /// <summary>
        /// Joins Title and SubTitle with " - ", for example "Bite" and "Claw" give "Bite - Claw". A
        /// null or empty SubTitle returns Title alone.
        /// </summary>
        public string Name
        {
            get
            {
                if (string.IsNullOrEmpty(SubTitle))
                    return Title;

                return Title + " - " + SubTitle;
            }
        }

        

        /// <summary>
        /// Both null and the literal text "null" count as no script. Otherwise Script must contain
        /// a ':'. The part after the first ':' is cut at its first '+', so "x:2d8+3" returns "2d8".
        /// </summary>
        public string GetHealingFromScript()
        {
            if (Script != "null" && Script != null)
            {
                string[] scriptParts = Script.Split(':');
                string[] healingTerms = scriptParts[1].Split('+');
                return healingTerms[0];
            }
            return "";
        }

    }

    /// <summary>
    /// A SQLite row for a spell's action; Id is assigned by the database.
    /// </summary>
    public class SpellAction {
        [SQLite.PrimaryKey, SQLite.AutoIncrement]
    	public int Id { get; set; }
    	public int SpellId { get; set; }
    	public string Title { get; set; }
    	public string SubTitle { get; set; }
    	public string Range { get; set; }
    	public string Target { get; set; }
    	public string Damage { get; set; }
    	public string DamageType { get; set; }
    	public string SaveAttribute { get; set; }
    	public string SaveSuccess { get; set; }
    	public string SaveFail { get; set; }
    	public string HitType { get; set; }
    	public Boolean IsHealing { get; set; }
    	public string Script { get; set; }
    	public Boolean IsSpell { get; set; }
    	public Boolean IsMagic { get; set; }
    }

    /// <summary>
    /// A SQLite row for a monster's action, with Id assigned by the database and MonsterId pointing
    /// to its owner.
    /// </summary>
    public class MonsterAction
	{
	    [SQLite.PrimaryKey, SQLite.AutoIncrement]
		public int Id { get; set; }
		public int MonsterId { get; set; }
		public string Title { get; set; }
		public string SubTitle { get; set; }
		public int Recharge { get; set; }
		public int ToHit { get; set; }
		public string Range { get; set; }
		public string Target { get; set; }
		public string Damage { get; set; }
		public string DamageType { get; set; }
		public string FullDescription { get; set; }
		public int SaveDc { get; set; }
		public string SaveAttribute { get; set; }
		public string SaveSuccess { get; set; }
		public string SaveFail { get; set; }
		public string Script { get; set; }

        /// <summary>
        /// The new Action gets a fresh Guid as its combatant id, so rollAction can only find its
        /// combatant after CombatantId is reassigned. HitType is not copied, so resolution falls
        /// back to ToHit and SaveDc. Charged starts true, so a recharge action is ready at once.
        /// </summary>
        public Action ConvertToAction()
        {
            return new Action(Guid.NewGuid())
            {
                Id = Id,
                IsSpell = true,
                Title = Title,
                SubTitle = SubTitle,
                FullDescription = FullDescription,
                Recharge = Recharge,
                ToHit = ToHit,
                Range = Range,
                Target = Target,
                Damage = Damage,
                DamageType = DamageType,
                SaveDc = SaveDc,
                SaveAttribute = SaveAttribute,
                SaveSuccess = SaveSuccess,
                SaveFail = SaveFail,
                Script = Script,
                IsMagic = true,
                Charged = true
            };
        }
	}
}
