/*
 * Plain data record for a feat; the constructor sets only Name, Desc and Id.
 */
namespace DND5E.Core.Models
{
    public class Feat
    {
        public int Id;
        public string Name;
        public string Desc;
        public bool IsSelected;
        public string Script;
        public string Prereq;

        public Feat(string name, string desc, int id)
        {
            Name = name;
            Desc = desc;
            Id = id;
        }
    }
}
