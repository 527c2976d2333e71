using System.Collections.Generic;
using Social.Models;

namespace Social.Persistence
{
    /// <summary>
    /// Reads the favourite events kept in the "conference" table.
    /// </summary>
    public class ConferenceFavoriteRepository
    {
        public List<ConferenceFavorite> GetItems()
        {
            // создаем таблицу, если она не создана
            App.database.CreateTable<ConferenceFavorite>();
            return App.database.Table<ConferenceFavorite>().ToList();
        }
    }
}
