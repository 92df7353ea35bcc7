/*
 * Defines error reporting with stack text, alerts, toasts and an awaitable message dialog.
 */
using System.Threading.Tasks;

namespace DND5E.Core.Services
{
    public interface IAlertService
    {
        void ReportError(string error, string stack);

        void Alert(string title, string message, string cancelButtonTitle);

        /// <summary>
        /// Extra button titles may follow the cancel title.
        /// </summary>
        Task<bool> ShowMessageAsync(string title, string message, string cancelButtonTitle, params string[] otherButtons);

        void ShowToast(string text);
    }
}
