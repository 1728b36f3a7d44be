/*
 * Wraps one async SQLite connection per instance, opened on a single database file in the app's
 * local data folder, and offers typed insert, read, update, delete and table-reset calls for
 * entity type T. The constructor blocks until T's table exists, so later calls can rely on it.
 * Most methods hand back the connection's task directly. The drop-and-recreate and
 * delete-then-insert helpers instead await their steps in order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq.Expressions;
using System.Threading.Tasks;
using SQLite;

namespace ColetorAndroid.ColetorComercial.DB
{

    public class AcessoDados<T> where T : new()
    {
        readonly SQLiteAsyncConnection _database;

        public AcessoDados()
        {
            // The second argument true makes the library store DateTime values as ticks rather
            // than text.
            _database = new SQLiteAsyncConnection(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), @"LormetiaColetor.db3"), true);
            // Wait() holds the constructor until the table is created, so no query on this
            // instance runs against a missing table.
            _database.CreateTableAsync<T>().Wait();
        }

        public Task<List<T>> GetItemsAsync()
        {
            return _database.Table<T>().ToListAsync();
        }

        public Task<T> GetItemAsync()
        {
            return _database.Table<T>().FirstOrDefaultAsync();
        }

        /// <summary>O primeiro registro que atende ao filtro (consultado no SQLite); null quando nenhum atende.</summary>
        public Task<T> GetItemAsync(Expression<Func<T, bool>> filtro)
        {
            return _database.FindAsync(filtro);
        }


        public Task<int> SaveItemAsync(T item)
        {
            return _database.InsertAsync(item);
        }

        public Task<int> SaveAllItemAsync(List<T> items)
        {
            return _database.InsertAllAsync(items);
        }

        public Task<int> UpdateItemAsync(T item)
        {
            return _database.UpdateAsync(item);
        }

        public Task<int> DeleteItemAsync(T item)
        {
            return _database.DeleteAsync(item);
        }

        public void DropTable(bool recriarTabela)
        {
            _database.DropTableAsync<T>().Wait();
            if (recriarTabela)
            {
                _database.CreateTableAsync<T>().Wait();
            }
        }

        /// <summary>
        /// Returns the drop's result; the recreate result is discarded.
        /// </summary>
        public async Task<int> DropTableAsync(bool recriarTabela)
        {
            var retorno=  await _database.DropTableAsync<T>();
            if (recriarTabela)
            {
                await _database.CreateTableAsync<T>();
            }
            return retorno;
        }

        public Task<int> DeleteAllAsync()
        {
            return _database.DeleteAllAsync<T>();
        }

        /// <summary>
        /// Replaces a row by deleting it (matched by primary key) and inserting it again; the
        /// delete count is overwritten, so the returned value is the insert's count.
        /// </summary>
        public async Task<int> InsertOrUpdateItemAsync(T item)
        {
            int result;
            result = await DeleteItemAsync(item);
            result = await _database.InsertAsync(item);
            return result;
        }

    }
  
}
