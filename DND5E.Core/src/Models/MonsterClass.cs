/*
 * SQLite table row pairing an auto-incremented integer key with a name.
 */
using SQLite;

namespace DND5E.Core.Models
{
    public class MonsterClass
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public string Name { get; set; }
    }
}
