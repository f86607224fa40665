/*
 * Marks an operation that exposes a read-only Guid Id.
 */
using System;

namespace Melreza.Core.Models
{
    public interface ISearchableOperation
    {
        Guid Id { get; }
    }
}
