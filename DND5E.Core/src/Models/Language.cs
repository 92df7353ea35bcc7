/*
 * Plain data record for a language with a selection flag.
 */
namespace DND5E.Core.Models
{
    public class Language
    {
        public int Id;
        public string Name;
        public bool IsSelected;
    }
}
