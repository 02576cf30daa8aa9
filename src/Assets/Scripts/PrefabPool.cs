/*
 * Reuses instances of one template. Spawn takes the most recently despawned instance or clones the
 * template under the pool, activates it and returns its T component. Despawn deactivates an
 * instance and stacks it for reuse.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BeastBreaker
{
    public class PrefabPool : MonoBehaviour
    {
        [SerializeField] private GameObject template = default;

        private readonly Stack<GameObject> despawned = new Stack<GameObject>();

        public T Spawn<T>()
        {
            var instance = despawned.Count > 0 ? despawned.Pop() : Instantiate(template, transform);
            instance.SetActive(true);
            return instance.GetComponent<T>();
        }

        public void Despawn(GameObject instance)
        {
            instance.SetActive(false);
            despawned.Push(instance);
        }
    }
}
