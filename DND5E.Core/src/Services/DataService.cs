/*
 * Reads D&D reference data (monsters, races, subraces, spells, items, conditions) and rolls random
 * treasure from tables in a SQLite database. Connect opens the database through the injected
 * factory and creates the tables, so it has to run before any query method. Most queries run
 * inside a lock on the shared _locker so that only one of them uses the single connection at a
 * time. The two treasure methods pick table rows by comparing dice rolls to inclusive
 * MinRoll..MaxRoll ranges. They then turn coin expressions of the form "dice x multiplier" into
 * rolled amounts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DND5E.Core.Models;
using DND5E.Core.Data;
using MvvmCross.Plugins.Sqlite;
using SQLite;

namespace DND5E.Core.Services
{
	public class DataService : IDataService
	{
		/// <summary>
		/// Stays null until Connect runs; every query method dereferences it.
		/// </summary>
		private SQLiteConnection _connection;
		/// <summary>
		/// Supplied through the constructor and used only by Connect to open the connection.
		/// </summary>
		private readonly IMvxSqliteConnectionFactory _factory;

		/// <summary>
		/// Opens the database at path and creates the listed model tables in order. CreateTable
		/// leaves tables that already exist in place, so calling Connect on an existing database
		/// keeps its rows.
		/// </summary>
		public void Connect(string path)
		{
			_connection = _factory.GetConnection(path, true);
			_connection.CreateTable<Monster>();
			_connection.CreateTable<Race>();
			_connection.CreateTable<Subrace>();
			_connection.CreateTable<MonsterClass>();
			_connection.CreateTable<MonsterAction>();
			_connection.CreateTable<Item>();
			_connection.CreateTable<Spell>();
			_connection.CreateTable<SpellAction>();
			_connection.CreateTable<MonsterTrait>();
			_connection.CreateTable<MonsterTraits>();
			_connection.CreateTable<TreasureSingle>();
			_connection.CreateTable<TreasureHoard>();
			_connection.CreateTable<TreasureCoin>();
			_connection.CreateTable<Condition>();
		}

		/// <summary>
		/// Shared by the locked methods so that their queries on _connection do not overlap.
		/// </summary>
		object _locker = new Object();

		public DataService(IMvxSqliteConnectionFactory factory)
		{
            _factory = factory;
        }

        public List<Class> GetClasses()
		{
			return _connection.Table<Class>().ToList();
		}

		public List<Spell> GetSpells()
		{
			lock (_locker)
			{
				return _connection.Table<Spell>().ToList();
			}
		}

		/// <summary>
		/// Returns the first SpellAction whose SpellId matches, or null when there is none.
		/// </summary>
		public SpellAction GetActionForSpell(int spellId)
		{
			lock (_locker)
			{
				return _connection.Table<SpellAction>().FirstOrDefault(x => x.SpellId == spellId);
			}
		}

		public List<Monster> GetMonsters()
		{
			lock (_locker)
			{
				return _connection.Table<Monster>().ToList();
			}
		}

		/// <summary>
		/// ElementAt(0) throws when no monster has the given Id.
		/// </summary>
		public Monster GetMonster(int monsterId)
		{
			lock(_locker)
			{
				return _connection.Table<Monster>().Where(x => x.Id == monsterId).ElementAt(0);
			}
		}

		/// <summary>
		/// Loads the MonsterAction rows for the monster and converts each one with ConvertToAction;
		/// an unknown monster gives an empty list.
		/// </summary>
		public List<Models.Action> GetActionsForMonster(int monsterId)
		{
			lock (_locker)
			{
				var monsterActions = _connection.Table<MonsterAction>().Where(x => x.MonsterId == monsterId).ToList();

				return monsterActions.Select(x => x.ConvertToAction()).ToList();
			}
		}

		/// <summary>
		/// Resolves traits through the MonsterTraits link rows. Each link's TraitId is looked up in
		/// MonsterTrait and converted to BasicInformation, in link order. A monster without links
		/// gets an empty list.
		/// </summary>
		public List<BasicInformation> GetTraitsForMonster(int monsterId)
		{
			lock (_locker)
			{
				var monsterTraits = _connection.Table<MonsterTraits>().Where(x => x.MonsterId == monsterId);

				if (monsterTraits.Any())
				{
					List<BasicInformation> results = new List<BasicInformation>();
					foreach (MonsterTraits t in monsterTraits)
					{
						var trait = _connection.Table<MonsterTrait>().FirstOrDefault(x => x.Id == t.TraitId).ToBasicInformation();
						results.Add(trait);
					}
					return results;
				}

				return new List<BasicInformation>();
			}
		}

		public List<Race> GetRaces()
		{
			try
			{
				return _connection.Table<Race>().OrderBy(x => x.Name).ToList();
			}
			catch(Exception ex)
			{
				throw ex;
			}
		}

		public Race GetRace(int id)
		{
			lock (_locker)
			{
                _connection.Query(_connection.GetMapping(typeof(Race)), "select * from Race");
                return _connection.Table<Race>().Where(x => x.Id == id).ElementAt(0);
			}
		}

		/// <summary>
		/// First throws when no race has that exact name. Otherwise it returns the race's subrace
		/// names sorted by Name, or an empty list.
		/// </summary>
		public List<string> GetSubracesForRace(string raceName)
		{
			lock(_locker)
			{
				List<string> names = new List<string>();

				int raceId = _connection.Table<Race>().First(x => x.Name == raceName).Id;

				var subraces = _connection.Table<Subrace>().Where(x => x.RaceId == raceId).OrderBy(x => x.Name);

				foreach(Subrace sr in subraces)
				{
					names.Add(sr.Name);
				}

				return names;
			}
		}

		public List<Subrace> GetSubraces()
		{
			lock (_locker)
			{
				return _connection.Table<Subrace>().ToList();
			}
		}

		/// <summary>
		/// Matches Subrace.Name against the argument and throws through ElementAt(0) when nothing
		/// matches.
		/// </summary>
		public Subrace GetSubrace(string raceName)
		{
			lock (_locker)
			{
				return _connection.Table<Subrace>().Where(x => x.Name == raceName).ElementAt(0);
			}
		}

		public List<string> GetMonsterTypes()
		{
			try
			{
				lock(_locker)
				{
					List<string> names = new List<string>();

					var monsterClasses = _connection.Table<MonsterClass>().OrderBy(x => x.Name);

					foreach (MonsterClass cl in monsterClasses)
					{
						names.Add(cl.Name);
					}
					return names;
				}
			}
			catch(Exception ex)
			{
				throw ex;
			}
		}

		public List<Item> GetWeapons()
		{
			lock(_locker)
			{
				// Filters on the exact Type string "Weapon", so the comparison is case-sensitive.
				return _connection.Table<Item>().Where(x => x.Type == "Weapon").ToList();
			}
		}

		public List<Condition> GetConditions()
		{
			lock(_locker)
			{
				return _connection.Table<Condition>().ToList();
			}
		}

		/// <summary>
		/// Inserts a fixed Race row with Id 999 and Name "Test"; calling it again tries to insert
		/// the same Id a second time.
		/// </summary>
		public void AddRace()
		{
			Race race = new Race
			{
				Id = 999,
				Name = "Test",
				Size = "Medium",
				Speed = 30,
				StrengthBonus = 0,
				DexterityBonus = 0,
				ConstitutionBonus = 0,
				IntelligenceBonus = 0,
				WisdomBonus = 0,
				AnyBonus = 0,
				ImageUrl = "",
				Description = ""
			};

			_connection.Insert(race);
		}

		/// <summary>
		/// One roll of Dice.Roll(100, 1) picks the TreasureSingle row for the challenge whose
		/// MinRoll..MaxRoll range holds it. For example, a roll of 42 matches a row with range
		/// 31..60. The roll is stored on the row, then each coin column that is not "0" is rolled
		/// and written to the matching Rolled property.
		/// </summary>
		public TreasureSingle GetSingleTreasure(int challengeLevel, string cr)
		{
			int roll = Dice.Roll(100, 1).Roll;

			TreasureSingle result;

			lock(_locker)
			{
				result = _connection.Table<TreasureSingle>().FirstOrDefault(x => x.Challenge == challengeLevel && x.MinRoll <= roll && x.MaxRoll >= roll);
				result.Roll = roll;
			}

			List<TreasureCoinRoll> coinRolls = new List<TreasureCoinRoll>();

			if (result.CP != "0")
				coinRolls.Add(new TreasureCoinRoll { CoinType = "CP", Expression = result.CP });
			if (result.SP != "0")
				coinRolls.Add(new TreasureCoinRoll { CoinType = "SP", Expression = result.SP });
			if (result.EP != "0")
				coinRolls.Add(new TreasureCoinRoll { CoinType = "EP", Expression = result.EP });
			if (result.GP != "0")
				coinRolls.Add(new TreasureCoinRoll { CoinType = "GP", Expression = result.GP });
			if (result.PP != "0")
				coinRolls.Add(new TreasureCoinRoll { CoinType = "PP", Expression = result.PP });

			foreach(TreasureCoinRoll coin in coinRolls)
			{
				string coinType = coin.CoinType;
				// For an expression like "Ax10" the part before 'x' is rolled and multiplied by
				// 10. If A totals 7, the value is 70. With no 'x' the multiplier stays 1.
				string[] chunks = coin.Expression.Split('x');
				
				int multiplier = 1;
				
				if (chunks.Length == 2)
					multiplier = int.Parse(chunks[1]);

				int amount = Dice.RollDiceExpression(chunks[0]).Total;

				int value = amount * multiplier;

				switch (coinType)
				{
					case "CP":
						result.RolledCP = value;
						break;
					case "SP":
						result.RolledSP = value;
						break;
					case "EP":
						result.RolledEP = value;
						break;
					case "GP":
						result.RolledGP = value;
						break;
					case "PP":
						result.RolledPP = value;
						break;
				}
			}

			return result;
		}

		/// <summary>
		/// Two independent rolls are made. The first picks the TreasureCoin row and drives the coin
		/// amounts through CalculateCoins. The second picks the TreasureHoard row whose Gems, Art
		/// and Items strings decide the extra loot. Only the second roll is stored in hoard.Roll.
		/// </summary>
		public TreasureHoard GetTreasureHoard(int challengeLevel, string cr)
		{
			TreasureHoard hoard = new TreasureHoard();

			var roll = Dice.Roll(100, 1).Roll;

			TreasureCoin coinage;

			lock(_locker)
			{
				coinage = _connection.Table<TreasureCoin>().FirstOrDefault(x => x.Challenge == challengeLevel && x.MinRoll <= roll && x.MaxRoll >= roll);
			}

			List<TreasureCoinRoll> coinRolls = new List<TreasureCoinRoll>();

			if (coinage.CP != "0")
				coinRolls.Add(new TreasureCoinRoll { CoinType = "CP", Expression = coinage.CP });
			if (coinage.SP != "0")
				coinRolls.Add(new TreasureCoinRoll { CoinType = "SP", Expression = coinage.SP });
			if (coinage.EP != "0")
				coinRolls.Add(new TreasureCoinRoll { CoinType = "EP", Expression = coinage.EP });
			if (coinage.GP != "0")
				coinRolls.Add(new TreasureCoinRoll { CoinType = "GP", Expression = coinage.GP });
			if (coinage.PP != "0")
				coinRolls.Add(new TreasureCoinRoll { CoinType = "PP", Expression = coinage.PP });

			foreach (TreasureCoinRoll coin in coinRolls)
			{
				if (coin.CoinType == "CP")
					hoard.RolledCP = CalculateCoins(coin.Expression);
				if (coin.CoinType == "SP")
					hoard.RolledSP = CalculateCoins(coin.Expression);
				if (coin.CoinType == "EP")
					hoard.RolledEP = CalculateCoins(coin.Expression);
				if (coin.CoinType == "GP")
					hoard.RolledGP = CalculateCoins(coin.Expression);
				if (coin.CoinType == "PP")
					hoard.RolledPP = CalculateCoins(coin.Expression);
			}


            var seedRoll = Dice.Roll(100, 1).Roll;

			hoard.Roll = seedRoll;

			TreasureHoard seed;

			lock(_locker)
			{
                seed = _connection.Table<TreasureHoard>().FirstOrDefault(x => x.Challenge == challengeLevel && x.MinRoll <= seedRoll && x.MaxRoll >= seedRoll);
			}

			if(!string.IsNullOrEmpty(seed.Gems))
			{
				// Gems holds "count,worth,die": count is a dice expression for how many gems,
				// worth filters TreasureGemstones, and die is the size each gem is rolled on.
				var gems = seed.Gems.Split(',');
				var gemNumber = gems[0];
				var gemValue = int.Parse(gems[1]);
				var gemRollSize = int.Parse(gems[2]);

				TableQuery<TreasureGemstones> gemList;

				lock(_locker)
				{
					gemList = _connection.Table<TreasureGemstones>().Where(x => x.Worth == gemValue);
				}

				int numberToRoll = Dice.RollDiceExpression(gemNumber).Total;

				for (int i = 0; i < numberToRoll; i++)
				{
					var gemRoll = Dice.Roll(gemRollSize, 1).Roll;

					// Single throws unless exactly one gemstone of that worth has this Roll.
					hoard.RolledGemstones.Add(gemList.Single(x => x.Roll == gemRoll));
				}

			}

			if(!string.IsNullOrEmpty(seed.Art))
			{
				// Art uses the same "count,worth,die" layout as Gems, applied to TreasureArt.
				var art = seed.Art.Split(',');
				var artNumber = art[0];
				var artValue = int.Parse(art[1]);
				var artRollSize = int.Parse(art[2]);

				TableQuery<TreasureArt> artList;

				lock(_locker)
				{
					artList = _connection.Table<TreasureArt>().Where(x => x.Worth == artValue);
				}

				int numberToRoll = Dice.RollDiceExpression(artNumber).Total;

				for (int i = 0; i < numberToRoll; i++)
				{
					var artRoll = Dice.Roll(artRollSize, 1).Roll;

					hoard.RolledArt.Add(artList.Single(x => x.Roll == artRoll));
				}
			}

			if (!string.IsNullOrEmpty(seed.Items))
			{
				// Items holds "count,table": count is a dice expression, and table selects which
				// TreasureItem chart the rows come from.
				var items = seed.Items.Split(',');
				var itemNumber = items[0];
				var itemChart = items[1];

				TableQuery<TreasureItem> itemList;

				lock(_locker)
				{
					itemList = _connection.Table<TreasureItem>().Where(x => x.Table == itemChart);
				}

				int numberToRoll = Dice.RollDiceExpression(itemNumber).Total;

				for (int i = 0; i < numberToRoll; i++)
				{
					var itemRoll = Dice.Roll(100, 1).Roll;

					// Each item gets its own Dice.Roll(100, 1). Single requires that exactly one
					// row's MinRoll..MaxRoll range in that chart holds the roll.
					hoard.RolledItems.Add(itemList.Single(x => x.MinRoll <= itemRoll && x.MaxRoll >= itemRoll));
				}
			}
			return hoard;
		}

		/// <summary>
		/// Returns 0 for null. Otherwise it rolls the part before 'x' and multiplies the total by
		/// the number after it, so "Ax5" with A totalling 4 gives 20. int.Parse throws if the text
		/// after 'x' is not a number.
		/// </summary>
		private int CalculateCoins(string coinage)
		{
			if (coinage == null)
				return 0;
			string[] chunks = coinage.Split('x');

			int multiplier = 1;

			if (chunks.Length == 2)
				multiplier = int.Parse(chunks[1]);

			int amount = Dice.RollDiceExpression(chunks[0]).Total;

			return amount * multiplier;
		}
	}
}
