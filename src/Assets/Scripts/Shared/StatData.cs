/*
 * A tracked stat: amount times renownPerUnit is its share of the reward, and CalculateRenown
 * floors that share of baseReward. For example, 3 × 0.0625 = 0.1875 of 10000 gives 1875.
 */
using UnityEngine;

namespace BeastBreaker.Shared.StatTracking
{
    public class StatData
    {
        public readonly int id;
        public readonly string name;
        public readonly bool showInList;
        public int amount;

        private readonly float renownPerUnit;

        public StatData(int id, string name, float renownPerUnit, bool showInList, object tracker)
        {
            this.id = id;
            this.name = name;
            this.renownPerUnit = renownPerUnit;
            this.showInList = showInList;
        }

        public float CalculatePercentage() => amount * renownPerUnit;

        public int CalculateRenown(int baseReward) => Mathf.FloorToInt(CalculatePercentage() * baseReward);
    }
}
