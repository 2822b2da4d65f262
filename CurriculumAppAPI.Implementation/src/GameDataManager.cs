/*
 * Keeps per-child game data of type TGameData for one game, caching objects by the current child
 * id and syncing them with the native "GameData" table. Construction checks that the type is
 * serializable, registers a BSON class map that ignores unknown fields, then loads: the native
 * layer updates from the server using the static Merge to reconcile local and remote BSON, and the
 * row is then read into the cache. Every read of GameData re-reads the row and merges it into the
 * cached object. Saving writes the cached object as BSON, or an empty array when it is null, then
 * pushes tables to the server.
 */
using System;
using System.Collections.Generic;
using CurriculumAppAPI.Interfaces;
using MongoDB.Bson;
using MongoDB.Bson.Serialization;
using UnityEngine;


namespace CurriculumAppAPI.Implementation
{

    public class GameDataManager<TGameData> : IGameDataManager<TGameData>, IGameDataManagerBase where TGameData : IGameData<TGameData>, new()
    {
        /// <summary>
        /// Keyed by ChildIdForCloudServer, so changing the child changes which entry every member
        /// reads and writes.
        /// </summary>
        private IDictionary<string, TGameData> m_gameData = new Dictionary<string, TGameData>();

        private readonly string m_gameID;
        public GameDataManager(string gameID)
        {
            // Accepts types marked [Serializable] or implementing ISerializable; any other type
            // throws before any state is set.
            if (!typeof(TGameData).IsSerializable && !typeof(System.Runtime.Serialization.ISerializable).IsAssignableFrom(typeof(TGameData)))
            {
                throw new InvalidOperationException("TGameData must be marked as serializable.");
            }

            m_gameID = gameID;
            // TryRegister leaves an existing map for TGameData in place, so a second manager for
            // the same type does not throw here.
            BsonClassMap.TryRegisterClassMap<TGameData>(cm => {
                cm.AutoMap();
                cm.SetIgnoreExtraElements(true);
            });

            ((IGameDataManagerBase)this).EnsureDataIsLoaded();
        }

        TGameData IGameDataManager<TGameData>.GameData
        {
            get
            {
                UpdateGameDataObject();
                // UpdateGameDataObject has just filled this key, so the lookup finds it.
                return m_gameData[APIManager.Instance.ChildIdForCloudServer];
            }
            set
            {
                // Only the cache changes: the next get merges the stored row into this value, and
                // EnsureDataIsSaved writes it to the table.
                m_gameData[APIManager.Instance.ChildIdForCloudServer] = value;
            }
        }

        void IGameDataManagerBase.EnsureDataIsSaved()
        {
            // The dictionary indexer throws KeyNotFoundException if the current child has no entry
            // yet.
            if (m_gameData[APIManager.Instance.ChildIdForCloudServer] != null)
            {
                APIManager.NativeBridge.CloudServices.SetRow("GameData", APIManager.Instance.ParentIdForCloudServer, APIManager.Instance.ParentAccessTokenForCloudServer,
                                                                         APIManager.Instance.ChildIdForCloudServer, m_gameID, "GameData", m_gameData[APIManager.Instance.ChildIdForCloudServer].ToBson());
            }
            else
            {
                APIManager.NativeBridge.CloudServices.SetRow("GameData", APIManager.Instance.ParentIdForCloudServer, APIManager.Instance.ParentAccessTokenForCloudServer,
                                                                         APIManager.Instance.ChildIdForCloudServer, m_gameID, "GameData", new byte[]{ });
            }

            // Pushed after SetRow so the row just written is part of the upload.
            APIManager.NativeBridge.CloudServices.PushTablesToServer(APIManager.Instance.ParentIdForCloudServer, APIManager.Instance.ParentAccessTokenForCloudServer);
        }

        private void UpdateGameDataObject()
        {
            var bsonData = APIManager.NativeBridge.CloudServices.GetRow("GameData", APIManager.Instance.ParentIdForCloudServer, APIManager.Instance.ParentAccessTokenForCloudServer,
                                                                        APIManager.Instance.ChildIdForCloudServer, m_gameID, "GameData");

            // Only merge if there is already something there
            if (m_gameData.ContainsKey(APIManager.Instance.ChildIdForCloudServer))
            {
                // The cached object's MergeWith decides how the stored row combines with it, and
                // the result replaces the entry.
                m_gameData[APIManager.Instance.ChildIdForCloudServer] = m_gameData[APIManager.Instance.ChildIdForCloudServer].MergeWith(BsonSerializer.Deserialize<TGameData>(bsonData));
            }
            else
            {
                m_gameData[APIManager.Instance.ChildIdForCloudServer] = BsonSerializer.Deserialize<TGameData>(bsonData);
            }
        }

        void IGameDataManagerBase.EnsureDataIsLoaded()
        {
            if (Debug.isDebugBuild) Debug.Log("EnsureDataIsLoaded() called.");
            // Static per closed generic type, so each load passes the same delegate object to
            // GameDataCloudServices.
            if (s_GameDataMergeCallback == null)
            {
                s_GameDataMergeCallback = Merge;
            }
            var gameDataCloudServices = new GameDataCloudServices(s_GameDataMergeCallback);
            // Order matters: the server update with Merge as reconciler is requested first, then
            // the row is read into the cache.
            gameDataCloudServices.UpdateGameDataFromServer(m_gameID);
            UpdateGameDataObject();
        }

        private static GameDataCloudServices.GameDataMergeCallback s_GameDataMergeCallback;

        static byte[] Merge(byte[] localBson, byte[] remoteBson)
        {
            var localData = BsonSerializer.Deserialize<TGameData>(localBson);
            var remoteData = BsonSerializer.Deserialize<TGameData>(remoteBson);

            if (Debug.isDebugBuild) Debug.Log("About to merge game-data:");
            // Local data receives MergeWith and remote is the argument, the same roles
            // UpdateGameDataObject gives the cached object and the stored row.
            byte[] returnVal = localData.MergeWith(remoteData).ToBson();
            if (Debug.isDebugBuild) Debug.Log("Merge function returned:");
            return returnVal;
        }

        void IGameDataManager<TGameData>.MergeDefaultUserSaveData()
        {
            if (Debug.isDebugBuild) Debug.Log("MergeDefaultUserSaveData() called.");
            // Reads the row with empty parent, token and child ids and merges it into the current
            // child's entry as UpdateGameDataObject does; nothing is written back until
            // EnsureDataIsSaved.
            var bsonData = APIManager.NativeBridge.CloudServices.GetRow("GameData", string.Empty, string.Empty,
                                                                        string.Empty, m_gameID, "GameData");

            // Only merge if there is already something there
            if (m_gameData.ContainsKey(APIManager.Instance.ChildIdForCloudServer))
            {
                m_gameData[APIManager.Instance.ChildIdForCloudServer] = m_gameData[APIManager.Instance.ChildIdForCloudServer].MergeWith(BsonSerializer.Deserialize<TGameData>(bsonData));
            }
            else
            {
                m_gameData[APIManager.Instance.ChildIdForCloudServer] = BsonSerializer.Deserialize<TGameData>(bsonData);
            }
        }
    }
}
