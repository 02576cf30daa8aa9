/*
 * An integer amount with an optional upper limit that reports each change. Every SetAmount raises
 * onChange, and a rise also raises onGain with the size of the rise.
 */
using System;

namespace BeastBreaker.Resources
{
    public readonly struct ResourceChangeRecord
    {
        public readonly int change;

        public ResourceChangeRecord(int change)
        {
            this.change = change;
        }
    }

    public class Resource
    {
        public event Action<ResourceChangeRecord> onGain;
        public event Action onChange;

        public int amount { get; private set; }
        public int max { get; }
        /// <summary>
        /// A max of -1 means there is no limit, so isAtMax stays false.
        /// </summary>
        public bool isAtMax => max != -1 && amount >= max;
        public float percent => (float)amount / max;

        private readonly bool canPassMax;

        public Resource(int amount, int max, bool canPassMax)
        {
            this.max = max;
            this.canPassMax = canPassMax;
            SetAmount(amount);
        }

        public void Gain(int value) => SetAmount(amount + value);

        public void Lose(int value) => SetAmount(amount - value);

        /// <summary>
        /// Only the upper limit is applied, and only when max is set and canPassMax is false. For
        /// example, with max 100 and amount 90, Gain(20) stores 100 and onGain receives 10. Nothing
        /// clamps from below, so Lose can make the amount negative.
        /// </summary>
        public void SetAmount(int value)
        {
            if (max != -1 && !canPassMax)
                value = Math.Min(value, max);

            var change = value - amount;
            amount = value;
            onChange?.Invoke();
            if (change > 0)
                onGain?.Invoke(new ResourceChangeRecord(change));
        }

        public static explicit operator int(Resource resource) => resource.amount;
    }
}
