/*
 * Plain data record for a feature gained at a level; the constructor starts GivesFeatures as an
 * empty string rather than null.
 */
using System;

namespace DND5E.Core.Models
{
    public class Feature
    {
        public int Id;
        public string Name;
        public String Desc;
        public int Level;
        public bool IsSelected;
        public string Script;
        public string GivesFeatures;

        public Feature(string name, string desc, int level, int id)
        {
            Name = name;
            Desc = desc;
            Level = level;
            GivesFeatures = "";
            Id = id;
        }
    }
}
