// Stand-in for Core GameKit's PoolBoss (DarkTonic.CoreGameKit): a pool of clones per prefab.
// Not the asset's code: written from the game's calls.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DarkTonic.CoreGameKit
{
    public static class PoolBoss
    {
        static readonly Dictionary<Transform, List<Transform>> despawned = new Dictionary<Transform, List<Transform>>();
        static readonly Dictionary<Transform, Transform> prefabOf = new Dictionary<Transform, Transform>();
        static readonly List<Transform> spawned = new List<Transform>();
        static GameObject holder;

        static PoolBoss()
        {
            Engine.resetHooks.Add(Clear);
        }

        static void Clear()
        {
            despawned.Clear();
            prefabOf.Clear();
            spawned.Clear();
        }

        /// <summary>The object despawned items are kept under, out of the scene's groups.</summary>
        static Transform Holder
        {
            get
            {
                if (holder == null)
                {
                    holder = new GameObject("PoolBoss");
                    holder.SetActive(false);
                }
                return holder.transform;
            }
        }

        /// <summary>Reuses a despawned clone of the prefab or makes one, places it and activates it.</summary>
        public static Transform Spawn(Transform transToSpawn, Vector3 position, Quaternion rotation, Transform parentTransform = null)
        {
            Transform pool = Holder;
            if (!despawned.TryGetValue(transToSpawn, out var free)) despawned[transToSpawn] = free = new List<Transform>();
            free.RemoveAll(t => t == null);
            Transform item;
            if (free.Count > 0)
            {
                item = free[0];
                free.RemoveAt(0);
            }
            else
            {
                item = Object.Instantiate(transToSpawn.gameObject, position, rotation, pool).transform;
                item.gameObject.SetActive(false);
                item.name = transToSpawn.name;
                prefabOf[item] = transToSpawn;
            }
            item.SetParent(parentTransform);
            item.position = position;
            item.rotation = rotation;
            spawned.Add(item);
            item.gameObject.SetActive(true);
            return item;
        }

        public static void Despawn(Transform transToDespawn) => Despawn(transToDespawn, false);

        /// <summary>Deactivates the item and moves it back under the pool.</summary>
        public static void Despawn(Transform transToDespawn, bool skipTempRestore)
        {
            if (transToDespawn == null || !prefabOf.TryGetValue(transToDespawn, out var prefab) || !spawned.Remove(transToDespawn)) return;
            transToDespawn.gameObject.SetActive(false);
            transToDespawn.SetParent(Holder);
            despawned[prefab].Add(transToDespawn);
        }

        public static void DespawnAllPrefabs()
        {
            foreach (var t in spawned.ToList()) Despawn(t);
        }
    }
}
