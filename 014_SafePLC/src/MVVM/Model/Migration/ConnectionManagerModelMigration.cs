using System.Collections.Generic;
using System.Linq;
using SafePLC.Core;
using SafePLC.MVVM.Model.Document;

namespace SafePLC.MVVM.Model.Migration
{
    /// <summary>
    /// Defines extension methods for <see cref="ConnectionManagerM"/>
    /// which relate to model migrations from outdated versions into the newest.
    /// </summary>
    internal static class ConnectionManagerModelMigration
    {
        /// <summary>
        /// Invokes all migration routines on the given model.
        /// </summary>
        /// <param name="connectionManager">The connection manager to migrate.</param>
        /// <returns>The migrated connection manager instance t be returned for convenience</returns>
        public static ConnectionManagerM Migrate(this ConnectionManagerM connectionManager)
        {
            return MigrateConnections(connectionManager);
        }

        /// <summary>
        /// Removes duplicate connections, i.e. connections which share the same pin locations.
        /// </summary>
        /// <param name="connectionManager">The connection manager to migrate.</param>
        /// <returns>The migrated connection manager instance t be returned for convenience</returns>
        private static ConnectionManagerM MigrateConnections(ConnectionManagerM connectionManager)
        {
            // A null manager or a null connection list is returned unchanged, so callers can chain
            // this on partially loaded models.
            if (connectionManager?.Connections == null)
            {
                return connectionManager;
            }

            // The cast assumes the list is a SuspendableObservableCollection; any other collection
            // type throws InvalidCastException here.
            var connectionArray = (SuspendableObservableCollection<ConnectionM>)connectionManager.Connections;

            var connectionLookup = new Dictionary<string, ConnectionM>();
            var duplicateConnections = new List<ConnectionM>();

            // The first connection seen for a key is kept; every later one with the same pin
            // positions is treated as a duplicate.
            foreach (var connection in connectionArray)
            {
                string key = GetConnectionUniqueKey(connection);
                if (connectionLookup.ContainsKey(key))
                {
                    duplicateConnections.Add(connection); // mark duplicates for removal
                }
                else
                {
                    connectionLookup.Add(key, connection);
                }
            }

            if (duplicateConnections.Any())
            {
                // Removal happens after the scan so the collection is not modified while it is
                // being enumerated.
                connectionArray.RemoveRange(duplicateConnections);
            }

            return connectionManager;
        }

        /// <summary>
        /// Creates a special key string which is based on connection's pin locations (this ignores routing points).
        /// </summary>
        /// <param name="connection"></param>
        /// <returns></returns>
        private static string GetConnectionUniqueKey(ConnectionM connection)
        {
            var pins = connection.ConPoints;
            // Positions are formatted to three decimals and joined in pin order, so reversed
            // endpoints give different keys. X and Y have no separator between them.
            return string.Join(";", pins.Select(x => $"{x.Pos.X:F3}{x.Pos.Y:F3}"));
        }
    }
}
