/*
 * Stores a named monster trait as a SQLite row with an auto-increment key. ToBasicInformation
 * copies its Id, Name, Description and SpecialValue into a new BasicInformation.
 */
using DND5E.Core.Models;

namespace DND5E.Core.Data
{
    public class MonsterTrait
    {
        [SQLite.AutoIncrement]
        [SQLite.PrimaryKey]
        public int Id { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        public string SpecialValue { get; set; }

        public BasicInformation ToBasicInformation()
        {
            return new BasicInformation(false)  
                {
                    Id = this.Id, 
                    Name = this.Name, 
                    Description = this.Description, 
                    SpecialValue = this.SpecialValue
                };
        }
    }
}
