/*
 * Supplies lists for pickers: the whole numbers 1 through 40 for attribute values, and the
 * ability-name list taken from AbilityScore. Each property get builds a new list.
 */
using System.Collections.Generic;
using DND5E.Core.Models;
using MvvmCross.Plugins.File;
using System.Xml.Serialization;

namespace DND5E.Core.Helpers
{
    class ListHelper
    {
        public static List<int> AttributeValues
        {
            get {
                List<int> values = new List<int>();
                for(int i = 1; i < 41; i++)
                {
                    values.Add(i);
                }
                return values;
            }
        }

        public static List<string> Attributes
        {
            get {return AbilityScore.Abilities;}
        }
    }
}
