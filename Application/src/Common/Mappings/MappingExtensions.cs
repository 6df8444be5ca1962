/*
 * Adds two query helpers that run an EF Core query without change tracking: one pages it into a
 * PaginatedList, the other projects it through AutoMapper into a list.
 */
using AutoMapper;
using AutoMapper.QueryableExtensions;
using Microsoft.EntityFrameworkCore;
using Briravan.ELedger.Desktop.Application.Common.Models;

namespace Briravan.ELedger.Desktop.Application.Common.Mappings;

public static class MappingExtensions
{
    /// <summary>
    /// Counting and paging both run against the same untracked query, so the returned rows are
    /// detached from the context.
    /// </summary>
    public static Task<PaginatedList<TDestination>> PaginatedListAsync<TDestination>(this IQueryable<TDestination> queryable, int pageNumber, int pageSize) where TDestination : class
        => PaginatedList<TDestination>.CreateAsync(queryable.AsNoTracking(), pageNumber, pageSize);

    /// <summary>
    /// ProjectTo builds the mapping into the query itself, so only the destination's members are
    /// selected.
    /// </summary>
    public static Task<List<TDestination>> ProjectToListAsync<TDestination>(this IQueryable queryable, IConfigurationProvider configuration) where TDestination : class
        => queryable.ProjectTo<TDestination>(configuration).AsNoTracking().ToListAsync();
}
