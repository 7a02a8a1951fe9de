using com.belterel.mobilesync.artifacts.Models;
using System;
using System.Collections.Concurrent;
using CardDav;

namespace com.belterel.mobilesync.davconnector
{
    /// <summary>
    /// Many Clients for Many Users
    /// </summary>
    public static class ClientManager
    {
        private static ConcurrentDictionary<SyncUser, Client> _clients = new ConcurrentDictionary<SyncUser, Client>();
        /// <summary>
        /// BaikalUrl used by all Clients
        /// </summary>
        public static string BaikalUrl { get; set; }

        /// <summary>
        /// Gets the client for the give user. If not exists a new client will be created
        /// </summary>
        /// <param name="syncUser">The SyncUser</param>
        /// <returns></returns>
        public static Client GetByUser(SyncUser syncUser)
        {
            Client currentClient;
            if(_clients.TryGetValue(syncUser,out currentClient))
            {
                return currentClient;
            }
            else
            {
                currentClient = new Client(syncUser.BaikalAccount, syncUser.Password);
                currentClient.SetServer(GetServerUrl());
                return _clients.AddOrUpdate(syncUser, currentClient, (user, client) => client);
            }
        }
        /// <summary>
        /// Removes the client from internal dictionary
        /// </summary>
        /// <param name="user">The SyncUser</param>
        public static void RemoveByUser(SyncUser user)
        {
            Client outClient;
            if(_clients.TryRemove(user,out outClient))
            {
                outClient = null;
            }
        }
        /// <summary>
        /// Returns the BaikalUrl (Api)
        /// </summary>
        /// <returns></returns>
        public static string GetServerUrl()
        {
            if (string.IsNullOrEmpty(BaikalUrl))
            {
                throw new Exception("BaikalUrl was empty");
            }
            return BaikalUrl;
        }
        
        public static void ClearAll()
        {
            _clients.Clear();
        }
    }
}
