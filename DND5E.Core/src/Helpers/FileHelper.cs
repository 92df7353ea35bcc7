/*
 * Stateless class whose only member is an empty constructor.
 */
namespace DND5E.Core.Helpers
{
    public class FileHelper
    {
        public FileHelper()
        {
        }
    }
}
