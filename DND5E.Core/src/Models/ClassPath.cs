/*
 * Pairs a class path name with its features; Features starts null.
 */
using System.Collections.Generic;

namespace DND5E.Core.Models
{
    public class ClassPath
    {
        public string Name;
        public List<Feature> Features;
    }
}
