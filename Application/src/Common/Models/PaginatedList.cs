/*
 * Holds one page of query results along with the numbers needed for page navigation. CreateAsync
 * fills it by counting the full query and then fetching one slice.
 */
using Microsoft.EntityFrameworkCore;

namespace Briravan.ELedger.Desktop.Application.Common.Models;

public class PaginatedList<T>
{
    public IReadOnlyCollection<T> Items { get; }
    
    public int PageNumber { get; }
    public int TotalPages { get; }
    public int TotalCount { get; }

    public PaginatedList(IReadOnlyCollection<T> items, int count, int pageNumber, int pageSize)
    {
        PageNumber = pageNumber;
        // Rounds up: 45 rows at page size 20 give 3 pages, and zero rows give 0 pages.
        TotalPages = (int)Math.Ceiling(count / (double)pageSize);
        TotalCount = count;
        Items = items;
    }

    public bool HasPreviousPage => PageNumber > 1;

    /// <summary>
    /// When TotalPages is 0, even page 1 reports no next page.
    /// </summary>
    public bool HasNextPage => PageNumber < TotalPages;

    public static async Task<PaginatedList<T>> CreateAsync(IQueryable<T> source, int pageNumber, int pageSize)
    {
        var count = await source.CountAsync();
        // Page numbers start at 1: page 3 of size 20 skips 40 rows and takes up to 20.
        var items = await source.Skip((pageNumber - 1) * pageSize).Take(pageSize).ToListAsync();
        return new PaginatedList<T>(items, count, pageNumber, pageSize);
    }
   
}
