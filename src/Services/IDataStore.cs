/*
 * Generic async store of T: add, update, delete and fetch by string id, each returning a Task.
 * GetItemsAsync takes forceRefresh, which defaults to false.
 */
namespace SOLDETRO.Services;

using System.Collections.Generic;
using System.Threading.Tasks;

public interface IDataStore<T>
{
    Task<bool> AddItemAsync(T item);
    Task<bool> UpdateItemAsync(T item);
    Task<bool> DeleteItemAsync(string id);
    Task<T> GetItemAsync(string id);
    Task<IEnumerable<T>> GetItemsAsync(bool forceRefresh = false);
}
