/*
 * Contract that takes an adventure file path and returns a string.
 */
namespace DND5E.Core.Services
{
    public interface IFileFixerService
    {
        string FixAdventureFile(string path);
    }
}
