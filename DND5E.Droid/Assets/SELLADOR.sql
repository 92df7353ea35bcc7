-- Starter database of the app. MainView copies the built SELLADOR.db into the personal folder and
-- DataService opens it with sqlite-net. Build (from the repository root):
--   rm -f DND5E.Droid/Assets/SELLADOR.db
--   sqlite3 DND5E.Droid/Assets/SELLADOR.db < DND5E.Droid/Assets/SELLADOR.sql
--
-- Table and column names are the class and property names that sqlite-net maps (string ->
-- varchar, int/bool/enum -> integer, [PrimaryKey, AutoIncrement] -> integer primary key
-- autoincrement). Text formats are the ones the code parses:
--   * dice: "2d6+3"; several damage rolls: "1d6+2,1d4" with types "slashing,fire" (no spaces).
--   * lists (languages, resistances, immunities, properties): comma separated, no spaces,
--     damage types in lower case as Action.DamageTypes has them.
--   * Monster.Challenge: "1/2", "1", "2"... (above "3" the free edition will not add it).
--   * MonsterAction kind follows from the numbers: ToHit > 0 and SaveDc 0 = attack;
--     ToHit 0 and SaveDc > 0 = save; both > 0 = attack, then a save on a hit.
--     SaveFail is "<dice> <type>" for damage, or a single word for a condition-only effect;
--     Script "condition:<Name>" names a row of Condition.
--   * SpellAction.HitType: attack, save, always, buff; a healing spell has DamageType "healing"
--     and Script "heal:<dice>+MOD".
--   * Regeneration trait: SpecialValue "<hit points>|<damage types that stop it>".
--   * Treasure bands: Challenge 0 = CR 0-4, 5 = CR 5-10, 11 = CR 11-16, 17 = CR 17 and up.
--     Coin cells: "<dice>" or "<dice>x<multiplier>", "0" = none (never NULL).
--     TreasureHoard.Gems / Art: "<count dice>,<worth>,<die size>"; Items: "<count dice>,<table>";
--     NULL = none. Every worth has exactly one row per face of its die, and every item table
--     covers 1-100 exactly once.

PRAGMA foreign_keys = OFF;
BEGIN TRANSACTION;

-- ---------------------------------------------------------------------------------------------
-- Monsters
-- ---------------------------------------------------------------------------------------------
CREATE TABLE "Monster" (
  "Id" integer primary key autoincrement not null,
  "Name" varchar, "Size" varchar, "Class" varchar, "Challenge" varchar,
  "Ac" integer, "HitDie" varchar, "Speed" integer, "Senses" varchar,
  "Strength" integer, "Dexterity" integer, "Constitution" integer,
  "Intelligence" integer, "Wisdom" integer, "Charisma" integer,
  "Alignment" varchar, "Languages" varchar, "Xp" integer,
  "SpellDc" integer, "SpellAttribute" varchar, "Skills" varchar, "ImageUrl" varchar,
  "DamageResistance" varchar, "DamageImmunities" varchar,
  "ConditionImmunities" varchar, "DamageVulnerabilities" varchar,
  "Type" integer   -- Combatant.CombatantType: 0 Player, 1 Monster
);

INSERT INTO "Monster" ("Id","Name","Size","Class","Challenge","Ac","HitDie","Speed","Senses",
  "Strength","Dexterity","Constitution","Intelligence","Wisdom","Charisma","Alignment","Languages",
  "Xp","SpellDc","SpellAttribute","Skills","ImageUrl","DamageResistance","DamageImmunities",
  "ConditionImmunities","DamageVulnerabilities","Type") VALUES
(1,'Orc','Medium','Humanoid','1/2',13,'2d8+6',30,'darkvision 60 ft., passive Perception 10',
  16,12,16,7,11,10,'chaotic evil','Common,Orc',100,0,'None','Intimidation +2','',NULL,NULL,NULL,NULL,1),
(2,'Dire Wolf','Large','Beast','1',14,'5d10+10',50,'passive Perception 13',
  17,15,15,3,12,7,'unaligned','',200,0,'None','Perception +3,Stealth +4','',NULL,NULL,NULL,NULL,1),
(3,'Gargoyle','Medium','Elemental','2',15,'7d8+21',30,'darkvision 60 ft., passive Perception 10',
  15,11,16,6,11,7,'chaotic evil','Terran',450,0,'None','','','bludgeoning,piercing,slashing','poison',
  'Petrified,Poison',NULL,1),
(4,'Winter Wolf','Large','Monstrosity','3',13,'10d10+20',50,'passive Perception 15',
  18,13,14,7,12,8,'neutral evil','Common,Giant,Winter Wolf',700,0,'None','Perception +5,Stealth +3','',
  NULL,'cold',NULL,NULL,1),
(5,'Troll','Large','Giant','5',15,'8d10+40',30,'darkvision 60 ft., passive Perception 12',
  18,13,20,7,9,7,'chaotic evil','Giant',1800,0,'None','Perception +2','',NULL,NULL,NULL,NULL,1);

CREATE TABLE "MonsterAction" (
  "Id" integer primary key autoincrement not null,
  "MonsterId" integer, "Title" varchar, "SubTitle" varchar, "Recharge" integer, "ToHit" integer,
  "Range" varchar, "Target" varchar, "Damage" varchar, "DamageType" varchar,
  "FullDescription" varchar, "SaveDc" integer, "SaveAttribute" varchar, "SaveSuccess" varchar,
  "SaveFail" varchar, "Script" varchar
);

INSERT INTO "MonsterAction" ("Id","MonsterId","Title","SubTitle","Recharge","ToHit","Range","Target",
  "Damage","DamageType","FullDescription","SaveDc","SaveAttribute","SaveSuccess","SaveFail","Script") VALUES
(1,1,'Greataxe','Melee Weapon Attack',0,5,'5','one target','1d12+3','slashing',
  '+5 to hit, reach 5 ft., one target. Hit: 1d12+3 slashing damage.',0,'None','','',''),
(2,1,'Javelin','Ranged Weapon Attack',0,5,'30/120','one target','1d6+3','piercing',
  '+5 to hit, range 30/120 ft., one target. Hit: 1d6+3 piercing damage.',0,'None','','',''),
(3,2,'Bite','Melee Weapon Attack',0,5,'5','one target','2d6+3','piercing',
  '+5 to hit, reach 5 ft., one target. Hit: 2d6+3 piercing damage, and the target must pass a DC 13 Strength save or fall prone.',
  13,'Strength','none','Prone','condition:Prone'),
(4,3,'Bite','Melee Weapon Attack',0,4,'5','one target','1d6+2','piercing',
  '+4 to hit, reach 5 ft., one target. Hit: 1d6+2 piercing damage.',0,'None','','',''),
(5,3,'Claws','Melee Weapon Attack',0,4,'5','one target','1d6+2','slashing',
  '+4 to hit, reach 5 ft., one target. Hit: 1d6+2 slashing damage.',0,'None','','',''),
(6,4,'Bite','Melee Weapon Attack',0,6,'5','one target','2d6+4','piercing',
  '+6 to hit, reach 5 ft., one target. Hit: 2d6+4 piercing damage.',0,'None','','',''),
(7,4,'Cold Breath','Recharge 5-6',5,0,'15-foot cone','each creature in the cone','4d8','cold',
  'Each creature in a 15-foot cone makes a DC 12 Dexterity save: 4d8 cold damage on a failure, half on a success.',
  12,'Dexterity','half','4d8 cold',''),
(8,5,'Bite','Melee Weapon Attack',0,7,'5','one target','1d6+4','piercing',
  '+7 to hit, reach 5 ft., one target. Hit: 1d6+4 piercing damage.',0,'None','','',''),
(9,5,'Claw','Melee Weapon Attack',0,7,'5','one target','2d6+4','slashing',
  '+7 to hit, reach 5 ft., one target. Hit: 2d6+4 slashing damage.',0,'None','','','');

CREATE TABLE "MonsterTrait" (
  "Id" integer primary key autoincrement not null,
  "Name" varchar, "Description" varchar, "SpecialValue" varchar
);

INSERT INTO "MonsterTrait" ("Id","Name","Description","SpecialValue") VALUES
(1,'Aggressive','As a bonus action it may move up to its speed toward a hostile creature it can see.',''),
(2,'Pack Tactics','It has advantage on attacks against a creature that has one of its able allies within 5 feet.',''),
(3,'False Appearance','While it keeps still it looks exactly like a carved stone statue.',''),
(4,'Snow Camouflage','It has advantage on Stealth checks made to hide in snowy terrain.',''),
(5,'Regeneration','At the start of its turn it regains 10 hit points, unless it took acid or fire damage since its last turn.','10|acid,fire');

-- One row per trait of a monster.
CREATE TABLE "MonsterTraits" (
  "MonsterId" integer,
  "TraitId" integer
);

INSERT INTO "MonsterTraits" ("MonsterId","TraitId") VALUES (1,1),(2,2),(3,3),(4,4),(4,2),(5,5);

CREATE TABLE "MonsterClass" (
  "Id" integer primary key autoincrement not null,
  "Name" varchar
);

INSERT INTO "MonsterClass" ("Name") VALUES
('Aberration'),('Beast'),('Celestial'),('Construct'),('Dragon'),('Elemental'),('Fey'),
('Fiend'),('Giant'),('Humanoid'),('Monstrosity'),('Ooze'),('Plant'),('Undead');

-- ---------------------------------------------------------------------------------------------
-- Conditions (names exactly as StringToIntValueConverter spells them; "Dead" is made in code)
-- ---------------------------------------------------------------------------------------------
CREATE TABLE "Condition" (
  "Id" integer primary key autoincrement not null,
  "Name" varchar, "Description" varchar, "Value" integer, "Special" varchar,
  "LastsUntil" varchar,
  "DurationInRounds" integer,   -- -1 = until removed
  "TriggerSave" integer, "CanApply" integer
);

INSERT INTO "Condition" ("Name","Description","Value","Special","LastsUntil","DurationInRounds","TriggerSave","CanApply") VALUES
('Blinded','Cannot see. Attacks against it have advantage; its own attacks have disadvantage.',0,'','Removed',-1,0,1),
('Charmed','Cannot attack the charmer, who has advantage on social checks against it.',0,'','Removed',-1,0,1),
('Deafened','Cannot hear and fails any check that relies on hearing.',0,'','Removed',-1,0,1),
('Frightened','Disadvantage on checks and attacks while the source of fear is in sight; cannot move closer to it.',0,'','Removed',-1,0,1),
('Grappled','Speed is 0 until the grapple ends.',0,'','Removed',-1,0,1),
('Incapacitated','Can take no actions or reactions.',0,'','Removed',-1,0,1),
('Invisible','Cannot be seen without magic. Its attacks have advantage; attacks against it have disadvantage.',0,'','Removed',-1,0,1),
('Paralyzed','Incapacitated and cannot move or speak. Fails Strength and Dexterity saves; hits from within 5 feet are critical.',0,'','Removed',-1,0,1),
('Petrified','Turned to stone: incapacitated, resistant to all damage, immune to poison and disease.',0,'','Removed',-1,0,1),
('Poison','Disadvantage on attack rolls and ability checks.',0,'','Removed',-1,0,1),
('Prone','Can only crawl. Its attacks have disadvantage; melee attacks against it have advantage, ranged ones disadvantage.',0,'','Removed',-1,0,1),
('Restrained','Speed is 0. Its attacks and Dexterity saves have disadvantage; attacks against it have advantage.',0,'','Removed',-1,0,1),
('Slowed','Speed is halved, -2 to AC and Dexterity saves, no reactions, and only an action or a bonus action each turn.',0,'','Removed',-1,0,1),
('Stunned','Incapacitated, barely able to speak. Fails Strength and Dexterity saves; attacks against it have advantage.',0,'','Removed',-1,0,1),
('Unconscious','Incapacitated, unaware and prone; drops what it holds. Hits from within 5 feet are critical.',0,'','Removed',-1,0,1);

-- ---------------------------------------------------------------------------------------------
-- Weapons (Item.Type 'Weapon'). Properties: comma separated, no spaces; "Finesse" and "Thrown"
-- are what Item.buildAttackFromItem tests. AttackBonus must be an integer string.
-- ---------------------------------------------------------------------------------------------
CREATE TABLE "Item" (
  "Id" integer primary key autoincrement not null,
  "Name" varchar, "Type" varchar, "AttackType" varchar, "AttackBonus" varchar, "Cost" varchar,
  "Damage" varchar, "DamageType" varchar, "Properties" varchar, "Weight" varchar,
  "Proficiencies" varchar, "Quantity" integer, "ArmorClass" integer, "BonusArmorClass" integer,
  "MaxDex" integer, "Equiped" integer, "Range" varchar
);

INSERT INTO "Item" ("Name","Type","AttackType","AttackBonus","Cost","Damage","DamageType","Properties",
  "Weight","Proficiencies","Quantity","ArmorClass","BonusArmorClass","MaxDex","Equiped","Range") VALUES
('Club','Weapon','Melee','0','1 sp','1d4','bludgeoning','Light','2 lb.','Simple',1,0,0,0,0,'5'),
('Dagger','Weapon','Melee,Ranged','0','2 gp','1d4','piercing','Finesse,Light,Thrown','1 lb.','Simple',1,0,0,0,0,'20/60'),
('Rapier','Weapon','Melee','0','25 gp','1d8','piercing','Finesse','2 lb.','Martial',1,0,0,0,0,'5'),
('Longsword','Weapon','Melee','0','15 gp','1d8','slashing','Versatile|1d10','3 lb.','Martial',1,0,0,0,0,'5'),
('Greataxe','Weapon','Melee','0','30 gp','1d12','slashing','Heavy,Two-Handed','7 lb.','Martial',1,0,0,0,0,'5'),
('Shortbow','Weapon','Ranged','0','25 gp','1d6','piercing','Ammunition,Two-Handed','2 lb.','Simple',1,0,0,0,0,'80/320'),
('Light Crossbow','Weapon','Ranged','0','25 gp','1d8','piercing','Ammunition,Loading,Two-Handed','5 lb.','Simple',1,0,0,0,0,'80/320');

-- ---------------------------------------------------------------------------------------------
-- Spells and their actions (Spell.ActionId = SpellAction.Id, SpellAction.SpellId = Spell.Id)
-- ---------------------------------------------------------------------------------------------
CREATE TABLE "Spell" (
  "Id" integer primary key autoincrement not null,
  "Name" varchar, "Level" integer, "School" varchar, "CastTime" varchar, "Range" varchar,
  "Components" varchar, "Duration" varchar, "Description" varchar, "Description2" varchar,
  "ActionId" integer
);

INSERT INTO "Spell" ("Id","Name","Level","School","CastTime","Range","Components","Duration","Description","Description2","ActionId") VALUES
(1,'Fire Bolt',0,'Evocation','1 action','120 feet','V, S','Instantaneous',
  'A ranged spell attack that hurls a mote of fire for 1d10 fire damage.','The damage grows by 1d10 at character levels 5, 11 and 17.',1),
(2,'Magic Missile',1,'Evocation','1 action','120 feet','V, S','Instantaneous',
  'Three darts of force that never miss, each dealing 1d4+1 force damage.','One more dart for each slot level above 1st.',2),
(3,'Cure Wounds',1,'Evocation','1 action','Touch','V, S','Instantaneous',
  'A touched creature regains 1d8 plus the caster''s spellcasting modifier in hit points.','1d8 more for each slot level above 1st.',3),
(4,'Burning Hands',1,'Evocation','1 action','Self (15-foot cone)','V, S','Instantaneous',
  'Creatures in a 15-foot cone make a Dexterity save: 3d6 fire damage, half on a success.','1d6 more for each slot level above 1st.',4),
(5,'Hold Person',2,'Enchantment','1 action','60 feet','V, S, M','Concentration, up to 1 minute',
  'A humanoid makes a Wisdom save or is paralyzed; it saves again at the end of each of its turns.','One more target for each slot level above 2nd.',5);

CREATE TABLE "SpellAction" (
  "Id" integer primary key autoincrement not null,
  "SpellId" integer, "Title" varchar, "SubTitle" varchar, "Range" varchar, "Target" varchar,
  "Damage" varchar, "DamageType" varchar, "SaveAttribute" varchar, "SaveSuccess" varchar,
  "SaveFail" varchar, "HitType" varchar, "IsHealing" integer, "Script" varchar,
  "IsSpell" integer, "IsMagic" integer
);

INSERT INTO "SpellAction" ("Id","SpellId","Title","SubTitle","Range","Target","Damage","DamageType",
  "SaveAttribute","SaveSuccess","SaveFail","HitType","IsHealing","Script","IsSpell","IsMagic") VALUES
(1,1,'Fire Bolt','Ranged Spell Attack','120','one creature or object','1d10','fire','None','','','attack',0,'',1,1),
(2,2,'Magic Missile','Always Hits','120','up to three creatures','1d4+1,1d4+1,1d4+1','force','None','','','always',0,'',1,1),
(3,3,'Cure Wounds','Healing','Touch','one creature','1d8','healing','None','','','',1,'heal:1d8+MOD',1,1),
(4,4,'Burning Hands','Dexterity Save','15-foot cone','each creature in the cone','3d6','fire','Dexterity','half','3d6 fire','save',0,'',1,1),
(5,5,'Hold Person','Wisdom Save','60','one humanoid','','','Wisdom','none','Paralyzed','save',0,'condition:Paralyzed',1,1);

-- ---------------------------------------------------------------------------------------------
-- Races, subraces, classes. Race names match the Race constants; subrace names match the
-- Subrace constants. Subrace.SpeedBonus is a field, not a column.
-- ---------------------------------------------------------------------------------------------
CREATE TABLE "Race" (
  "Id" integer primary key autoincrement not null,
  "Name" varchar, "Size" varchar, "Speed" integer,
  "StrengthBonus" integer, "DexterityBonus" integer, "ConstitutionBonus" integer,
  "IntelligenceBonus" integer, "WisdomBonus" integer, "CharismaBonus" integer,
  "AnyBonus" integer, "ImageUrl" varchar, "Description" varchar
);

INSERT INTO "Race" ("Id","Name","Size","Speed","StrengthBonus","DexterityBonus","ConstitutionBonus",
  "IntelligenceBonus","WisdomBonus","CharismaBonus","AnyBonus","ImageUrl","Description") VALUES
(1,'Dwarf','Medium',25,0,0,2,0,0,0,0,'','Stout folk of mountain halls; darkvision, resistant to poison.'),
(2,'Elf','Medium',30,0,2,0,0,0,0,0,'','Graceful long-lived folk; darkvision, keen senses, trance instead of sleep.'),
(3,'Gnome','Small',25,0,0,0,2,0,0,0,'','Small, curious tinkerers; darkvision, cunning against magic.'),
(4,'Half-Elf','Medium',30,0,0,0,0,0,2,2,'','Of two peoples; +1 to two other scores of choice, darkvision.'),
(5,'Human','Medium',30,1,1,1,1,1,1,0,'','Adaptable and widespread; +1 to every score.');

CREATE TABLE "Subrace" (
  "Id" integer primary key autoincrement not null,
  "RaceId" integer, "Name" varchar,
  "StrengthBonus" integer, "DexterityBonus" integer, "ConstitutionBonus" integer,
  "IntelligenceBonus" integer, "WisdomBonus" integer, "CharismaBonus" integer,
  "HitPointBonus" integer, "BonusLanugages" varchar, "Description" varchar
);

INSERT INTO "Subrace" ("RaceId","Name","StrengthBonus","DexterityBonus","ConstitutionBonus",
  "IntelligenceBonus","WisdomBonus","CharismaBonus","HitPointBonus","BonusLanugages","Description") VALUES
(1,'Hill Dwarf',0,0,0,0,1,0,1,'','Hardy; one extra hit point per level.'),
(1,'Mountain Dwarf',2,0,0,0,0,0,0,'','Strong; trained in light and medium armor.'),
(2,'High Elf',0,0,0,1,0,0,0,'1','Knows one wizard cantrip and one extra language.'),
(2,'Wood Elf',0,0,0,0,1,0,0,'','Swift (speed 35) and able to hide in light natural cover.'),
(2,'Drow',0,0,0,0,0,1,0,'','Superior darkvision, innate magic, sensitive to sunlight.'),
(3,'Forest Gnome',0,1,0,0,0,0,0,'','Knows minor illusion and can speak with small beasts.'),
(3,'Rock Gnome',0,0,1,0,0,0,0,'','Knows a lot about crafted items and builds small clockwork toys.');

CREATE TABLE "Class" (
  "Id" integer primary key autoincrement not null,
  "Name" varchar, "HitDie" varchar, "NumberOfSkills" varchar, "ArmorProficiencies" varchar,
  "WeaponProficiencies" varchar, "ToolProficiencies" varchar, "ImageUrl" varchar,
  "Spell_Attribute" varchar, "Description" varchar
);

INSERT INTO "Class" ("Name","HitDie","NumberOfSkills","ArmorProficiencies","WeaponProficiencies",
  "ToolProficiencies","ImageUrl","Spell_Attribute","Description") VALUES
('Cleric','1d8','2','Light armor,Medium armor,Shields','Simple weapons','','','Wisdom','Divine caster who heals and protects.'),
('Fighter','1d10','2','All armor,Shields','Simple weapons,Martial weapons','','','None','Trained warrior at home with any weapon or armor.'),
('Rogue','1d8','4','Light armor','Simple weapons,Hand crossbows,Longswords,Rapiers,Shortswords','Thieves'' tools','','None','Skilled and stealthy; deals sneak attack damage.'),
('Wizard','1d6','2','','Daggers,Darts,Slings,Quarterstaffs,Light crossbows','','','Intelligence','Scholar of arcane magic who casts from a spellbook.');

-- ---------------------------------------------------------------------------------------------
-- Individual treasure: one row per d100 range per band; coin cells "0" = none.
-- ---------------------------------------------------------------------------------------------
CREATE TABLE "TreasureSingle" (
  "Id" integer primary key autoincrement not null,
  "Challenge" integer, "MinRoll" integer, "MaxRoll" integer,
  "CP" varchar, "SP" varchar, "EP" varchar, "GP" varchar, "PP" varchar
);

INSERT INTO "TreasureSingle" ("Challenge","MinRoll","MaxRoll","CP","SP","EP","GP","PP") VALUES
(0,1,30,'5d6','0','0','0','0'),
(0,31,60,'0','4d6','0','0','0'),
(0,61,70,'0','0','3d6','0','0'),
(0,71,95,'0','0','0','3d6','0'),
(0,96,100,'0','0','0','0','1d6'),
(5,1,30,'4d6x100','0','1d6x10','0','0'),
(5,31,60,'0','6d6x10','0','2d6x10','0'),
(5,61,70,'0','0','3d6x10','2d6x10','0'),
(5,71,95,'0','0','0','4d6x10','0'),
(5,96,100,'0','0','0','2d6x10','3d6'),
(11,1,20,'0','4d6x100','0','1d6x100','0'),
(11,21,35,'0','0','1d6x100','1d6x100','0'),
(11,36,75,'0','0','0','2d6x100','1d6x10'),
(11,76,100,'0','0','0','2d6x100','2d6x10'),
(17,1,15,'0','0','2d6x1000','8d6x100','0'),
(17,16,55,'0','0','0','1d6x1000','1d6x100'),
(17,56,100,'0','0','0','1d6x1000','2d6x100');

-- ---------------------------------------------------------------------------------------------
-- Treasure hoard: coins (own d100 roll), then gems / art / items (second d100 roll).
-- ---------------------------------------------------------------------------------------------
CREATE TABLE "TreasureCoin" (
  "Id" integer primary key autoincrement not null,
  "Challenge" integer, "MinRoll" integer, "MaxRoll" integer,
  "CP" varchar, "SP" varchar, "EP" varchar, "GP" varchar, "PP" varchar
);

INSERT INTO "TreasureCoin" ("Challenge","MinRoll","MaxRoll","CP","SP","EP","GP","PP") VALUES
(0,1,50,'6d6x100','3d6x100','0','2d6x10','0'),
(0,51,100,'2d6x100','4d6x100','0','3d6x10','0'),
(5,1,50,'2d6x100','2d6x1000','0','6d6x100','3d6x10'),
(5,51,100,'0','2d6x1000','1d6x100','8d6x100','2d6x10'),
(11,1,100,'0','0','0','4d6x1000','5d6x100'),
(17,1,100,'0','0','0','12d6x1000','8d6x1000');

CREATE TABLE "TreasureHoard" (
  "Id" integer primary key autoincrement not null,
  "Challenge" integer, "MinRoll" integer, "MaxRoll" integer,
  "Gems" varchar, "Art" varchar, "Items" varchar
);

INSERT INTO "TreasureHoard" ("Challenge","MinRoll","MaxRoll","Gems","Art","Items") VALUES
(0,1,6,NULL,NULL,NULL),
(0,7,16,'2d6,10,8',NULL,NULL),
(0,17,26,NULL,'2d4,25,6',NULL),
(0,27,36,'2d6,50,8',NULL,NULL),
(0,37,44,'2d6,10,8',NULL,'1d6,A'),
(0,45,52,NULL,'2d4,25,6','1d6,A'),
(0,53,60,'2d6,50,8',NULL,'1d6,A'),
(0,61,70,'2d6,10,8',NULL,'1d4,B'),
(0,71,80,NULL,'2d4,25,6','1d4,B'),
(0,81,90,'2d6,50,8',NULL,'1d4,B'),
(0,91,97,NULL,'2d4,25,6','1d4,C'),
(0,98,100,'2d6,50,8',NULL,'1,C'),
(5,1,4,NULL,NULL,NULL),
(5,5,14,NULL,'2d4,25,6',NULL),
(5,15,26,'3d6,50,8',NULL,NULL),
(5,27,38,'3d6,100,8',NULL,NULL),
(5,39,48,NULL,'2d4,250,6',NULL),
(5,49,58,'3d6,50,8',NULL,'1d6,A'),
(5,59,66,'3d6,100,8',NULL,'1d6,A'),
(5,67,74,NULL,'2d4,25,6','1d4,B'),
(5,75,82,NULL,'2d4,250,6','1d4,B'),
(5,83,90,'3d6,100,8',NULL,'1d4,C'),
(5,91,97,NULL,'2d4,250,6','1d4,C'),
(5,98,100,'3d6,100,8',NULL,'1,D'),
(11,1,3,NULL,NULL,NULL),
(11,4,15,NULL,'2d4,250,6',NULL),
(11,16,28,NULL,'2d4,750,6',NULL),
(11,29,40,'3d6,500,6',NULL,NULL),
(11,41,52,'3d6,1000,6',NULL,NULL),
(11,53,64,NULL,'2d4,250,6','1d4,C'),
(11,65,76,'3d6,500,6',NULL,'1d4,C'),
(11,77,86,NULL,'2d4,750,6','1d4,D'),
(11,87,95,'3d6,1000,6',NULL,'1d4,D'),
(11,96,100,'3d6,1000,6',NULL,'1,E'),
(17,1,2,NULL,NULL,NULL),
(17,3,20,'3d6,1000,6',NULL,NULL),
(17,21,35,NULL,'1d10,2500,6',NULL),
(17,36,50,NULL,'1d4,7500,4',NULL),
(17,51,62,'1d8,5000,4',NULL,NULL),
(17,63,75,'3d6,1000,6',NULL,'1d6,D'),
(17,76,85,NULL,'1d10,2500,6','1d4,D'),
(17,86,93,NULL,'1d4,7500,4','1d4,E'),
(17,94,100,'1d8,5000,4',NULL,'1d4,E');

-- Gemstones: worth 10, 50 and 100 use a d8; 500 and 1000 a d6; 5000 a d4.
CREATE TABLE "TreasureGemstones" (
  "Id" integer primary key autoincrement not null,
  "Worth" integer, "Roll" integer, "Description" varchar
);

INSERT INTO "TreasureGemstones" ("Worth","Roll","Description") VALUES
(10,1,'Azurite, deep blue and opaque'),
(10,2,'Banded agate, striped brown and white'),
(10,3,'Blue quartz, pale and clear'),
(10,4,'Hematite, grey-black and shiny'),
(10,5,'Lapis lazuli, blue with pale flecks'),
(10,6,'Malachite, banded light and dark green'),
(10,7,'Obsidian, black volcanic glass'),
(10,8,'Tiger eye, brown with a golden sheen'),
(50,1,'Bloodstone, dark grey spotted with red'),
(50,2,'Carnelian, orange-red'),
(50,3,'Chalcedony, milky white'),
(50,4,'Citrine, clear pale yellow'),
(50,5,'Jasper, mottled brown'),
(50,6,'Moonstone, white with a blue shimmer'),
(50,7,'Onyx, black and white bands'),
(50,8,'Zircon, clear blue-green'),
(100,1,'Amber, clear gold'),
(100,2,'Amethyst, clear deep purple'),
(100,3,'Chrysoberyl, clear yellow-green'),
(100,4,'Coral, crimson'),
(100,5,'Garnet, clear dark red'),
(100,6,'Jade, translucent green'),
(100,7,'Pearl, lustrous white'),
(100,8,'Tourmaline, clear pink'),
(500,1,'Alexandrite, dark green'),
(500,2,'Aquamarine, pale blue-green'),
(500,3,'Black pearl'),
(500,4,'Spinel, deep blue'),
(500,5,'Peridot, olive green'),
(500,6,'Topaz, golden yellow'),
(1000,1,'Black opal'),
(1000,2,'Blue sapphire'),
(1000,3,'Emerald'),
(1000,4,'Fire opal'),
(1000,5,'Star ruby'),
(1000,6,'Yellow sapphire'),
(5000,1,'Black sapphire'),
(5000,2,'Diamond'),
(5000,3,'Jacinth'),
(5000,4,'Ruby');

-- Art objects: worth 25, 250, 750 and 2500 use a d6; 7500 a d4.
CREATE TABLE "TreasureArt" (
  "Id" integer primary key autoincrement not null,
  "Worth" integer, "Roll" integer, "Description" varchar
);

INSERT INTO "TreasureArt" ("Worth","Roll","Description") VALUES
(25,1,'Pewter tankard engraved with a hunting scene'),
(25,2,'Set of carved bone dice'),
(25,3,'Small silver hand mirror'),
(25,4,'Embroidered silk handkerchief'),
(25,5,'Copper brooch shaped like an oak leaf'),
(25,6,'Painted wooden festival mask'),
(250,1,'Gold signet ring'),
(250,2,'Ivory chess set'),
(250,3,'Silver jug engraved with vines'),
(250,4,'Small oil painting of a harbour'),
(250,5,'Bronze statuette of a rearing horse'),
(250,6,'Velvet cloak with gold clasps'),
(750,1,'Gold circlet set with pearls'),
(750,2,'Silver music box that plays a lullaby'),
(750,3,'Tapestry of a royal hunt'),
(750,4,'Jade figurine of a crouching tiger'),
(750,5,'Crystal decanter with a gold stopper'),
(750,6,'Ceremonial dagger with a jewelled hilt'),
(2500,1,'Gold crown set with garnets'),
(2500,2,'Platinum bracelet set with a sapphire'),
(2500,3,'Marble bust of a forgotten queen'),
(2500,4,'Lacquered chest inlaid with gold'),
(2500,5,'Platinum hand mirror set with jewels'),
(2500,6,'Illuminated book bound in gold'),
(7500,1,'Jewelled gold crown'),
(7500,2,'Platinum ring set with a large diamond'),
(7500,3,'Gold statuette set with rubies'),
(7500,4,'Gold sceptre topped with an emerald');

-- Item tables A-E; each covers 1-100 exactly once.
CREATE TABLE "TreasureItem" (
  "Id" integer primary key autoincrement not null,
  "Table" varchar, "MinRoll" integer, "MaxRoll" integer, "Item" varchar
);

INSERT INTO "TreasureItem" ("Table","MinRoll","MaxRoll","Item") VALUES
('A',1,50,'Potion of healing'),
('A',51,65,'Spell scroll (cantrip)'),
('A',66,75,'Potion of climbing'),
('A',76,90,'Spell scroll (1st level)'),
('A',91,95,'Spell scroll (2nd level)'),
('A',96,99,'Potion of greater healing'),
('A',100,100,'Bag of holding'),
('B',1,20,'Potion of greater healing'),
('B',21,35,'Potion of resistance'),
('B',36,45,'Ammunition +1'),
('B',46,55,'Potion of water breathing'),
('B',56,70,'Spell scroll (2nd level)'),
('B',71,80,'Spell scroll (3rd level)'),
('B',81,90,'Bag of holding'),
('B',91,100,'Goggles of night'),
('C',1,15,'Potion of superior healing'),
('C',16,25,'Spell scroll (4th level)'),
('C',26,35,'Ammunition +2'),
('C',36,45,'Potion of invisibility'),
('C',46,55,'Potion of speed'),
('C',56,65,'Spell scroll (5th level)'),
('C',66,75,'Weapon +1'),
('C',76,85,'Cloak of protection'),
('C',86,95,'Ring of protection'),
('C',96,100,'Wand of magic missiles'),
('D',1,20,'Potion of supreme healing'),
('D',21,30,'Potion of flying'),
('D',31,45,'Spell scroll (6th level)'),
('D',46,55,'Spell scroll (7th level)'),
('D',56,65,'Ammunition +3'),
('D',66,75,'Weapon +2'),
('D',76,85,'Armor +1'),
('D',86,95,'Ring of spell storing'),
('D',96,100,'Staff of fire'),
('E',1,30,'Spell scroll (8th level)'),
('E',31,55,'Potion of storm giant strength'),
('E',56,70,'Spell scroll (9th level)'),
('E',71,80,'Weapon +3'),
('E',81,90,'Armor +2'),
('E',91,98,'Ring of regeneration'),
('E',99,100,'Vorpal sword');

COMMIT;
