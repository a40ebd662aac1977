/*
 * Helpers to sort an ObservableCollection in place and to check whether the process runs as a
 * Windows administrator.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Security.Principal;

namespace NovusLauncher.Core
{
    public static class BasicHelper
    {
        /// <summary>
        /// Sorts a copy, then moves each item to its sorted index, so bound views get move
        /// notifications rather than a reset.
        /// </summary>
        public static void Sort<T>(ObservableCollection<T> collection, System.Comparison<T> comparison)
        {
            List<T> sortedList = new List<T>(collection);
            sortedList.Sort(comparison);

            for (int i = 0; i < sortedList.Count; i++)
            {
                collection.Move(collection.IndexOf(sortedList[i]), i);
            }
        }

        public static bool IsElevated()
        {
            using var identity = WindowsIdentity.GetCurrent();
            var principal = new WindowsPrincipal(identity);
            return principal.IsInRole(WindowsBuiltInRole.Administrator);
        }
    }
}
