using System;

namespace Obvifen.PRIVAVEX.Vault.Toolkit
{
    /// <summary>
    /// Sorting contract for collections. Sort options are passed as an Enum, so each collection
    /// defines its own set of options.
    /// </summary>
    public interface iVaultSortable
    {
        /// <summary>
        /// Adds the given sortOption to the collection's sort string. The sort string will be in one of
        /// the following formats:
        ///     Display_Order
        ///     Column1, Column2 DESC
        /// </summary>
        void AddSort(Enum sortOption);
        /// <summary>
        /// Clears the sort - sets the collection back to its default sort order
        /// </summary>
        void ClearSort();
        /// <summary>
        /// Sets the sort from the elements of the collection
        /// </summary>
        void Sort();
        /// <summary>
        /// Reverses the sort
        /// </summary>
        void ReverseSort();
    }
}
