/*
 * A ScriptableObject asset that holds a beast's display name.
 */
using UnityEngine;

namespace BeastBreaker.Data
{
    public class BeastIdentity : ScriptableObject
    {
        public string displayName;
    }
}
