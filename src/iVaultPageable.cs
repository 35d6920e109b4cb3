using System.Collections.Generic;
using System.Collections;

namespace Obvifen.PRIVAVEX.Vault.Toolkit
{
    /// <summary>
    /// Paging contract for collections. TotalPages has only a getter, so implementers derive it
    /// rather than callers setting it. The GetPage overloads let callers request pages directly
    /// instead of first setting CurrentPage.
    /// </summary>
    public interface iVaultPageable
    {
        /// <summary>
        /// The current page of the collection
        /// </summary>
        int CurrentPage { get; set; }
        /// <summary>
        /// The number of items per page
        /// </summary>
        int ItemsPerPage { get; set; }
        /// <summary>
        /// The total number of pages in the collection
        /// </summary>
        int TotalPages { get; }
        /// <summary>
        /// Gets the current page
        /// </summary>
        IEnumerable GetCurrentPage();
        /// <summary>
        /// Gets the requested page
        /// </summary>
        /// <param name="pageNumber">The page to retrieve</param>
        IEnumerable GetPage(int pageNumber);
        /// <summary>
        /// Gets the requested page with the requested number of items per page
        /// </summary>
        /// <param name="pageNumber">The page to retrieve</param>
        /// <param name="itemsPerPage">The number of items to return per page</param>
        IEnumerable GetPage(int pageNumber, int itemsPerPage);
    }
}
