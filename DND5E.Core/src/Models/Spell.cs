/*
 * Stores a spell row read through SQLite and offers a command that adds the spell as an action to
 * the combatant being edited. The command asks PlayerController for its current player first and
 * falls back to MonsterController's current monster. It then fetches the spell's stored action by
 * Id and appends the built action to that combatant's Actions.
 */
using SQLite;
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;
using DND5E.Core.Services;
using DND5E.Core.Controllers;

namespace DND5E.Core.Models
{
    public class Spell
    {
        private IMvxCommand _addActionCommand;
        public IMvxCommand AddActionCommand
        {
            get
            {
                // Built once on first read and reused.
                _addActionCommand = _addActionCommand ?? new MvxCommand(addActionCommand);
                return _addActionCommand;
            }
        }

        private void addActionCommand()
        {
            // The player wins when both are set; with neither set, the command returns without any
            // message.
            var combatant = PlayerController.GetInstance().CurrentPlayer ?? MonsterController.GetInstance().CurrentMonster;
            if (combatant == null)
                return;

            var ds = Mvx.Resolve<IDataService>();

            //need to get the SpellAction, which stores information about
            //the damge/healing the spell does etc
            var spellAction = ds.GetActionForSpell(Id);

            combatant.Actions.Add(combatant.BuildActionForSpell(this, spellAction));

            var alertService = Mvx.Resolve<IAlertService>();
            alertService.ShowToast(string.Format("Spell {0} added to {1}!", this.Name, combatant.Name));
        }

        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public string Name { get; set; }
        public int Level { get; set; }
        public string School { get; set; }
        public string CastTime { get; set; }
        public string Range { get; set; }
        public string Components { get; set; }
        public string Duration { get; set; }
        public string Description { get; set; }
        public string Description2 { get; set; }
        public int ActionId { get; set; }
        /// <summary>
        /// Public fields, so SQLite does not store them; each Spell read from the database starts
        /// with both false.
        /// </summary>
        public bool Prepared;
        public bool AlwaysPrepared;
    }
}
