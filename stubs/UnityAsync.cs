// Stand-in for UnityAsync: await instructions that the engine stand-in's frame loop checks and resumes.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading;
using UnityEngine;

namespace UnityAsync
{
    public interface IAwaitInstruction
    {
        bool IsCompleted();
    }

    public static class Await
    {
        private class WaitForSeconds : IAwaitInstruction
        {
            private readonly float end;

            public WaitForSeconds(float seconds)
            {
                end = Time.time + seconds;
            }

            public bool IsCompleted() => Time.time >= end;
        }

        public static IAwaitInstruction Seconds(float seconds) => new WaitForSeconds(seconds);

        public static ConfiguredAwait ConfigureAwait(this IAwaitInstruction instruction, UnityEngine.Object owner) =>
            new ConfiguredAwait(instruction, owner, CancellationToken.None);

        public static ConfiguredAwait ConfigureAwait(this IAwaitInstruction instruction, CancellationToken cancellationToken) =>
            new ConfiguredAwait(instruction, null, cancellationToken);
    }

    public class ConfiguredAwait : INotifyCompletion
    {
        internal static readonly List<ConfiguredAwait> waiting = new List<ConfiguredAwait>();

        private readonly IAwaitInstruction instruction;
        private readonly UnityEngine.Object owner;
        private readonly CancellationToken cancellationToken;
        private Action continuation;

        public ConfiguredAwait(IAwaitInstruction instruction, UnityEngine.Object owner, CancellationToken cancellationToken)
        {
            this.instruction = instruction;
            this.owner = owner;
            this.cancellationToken = cancellationToken;
        }

        public ConfiguredAwait GetAwaiter() => this;
        public bool IsCompleted => false;
        public void GetResult() => cancellationToken.ThrowIfCancellationRequested();

        public void OnCompleted(Action continuation)
        {
            this.continuation = continuation;
            waiting.Add(this);
        }

        internal static void Step()
        {
            foreach (var wait in waiting.ToArray())
            {
                if (wait.owner != null && wait.owner.destroyed)
                {
                    waiting.Remove(wait);
                }
                else if (wait.cancellationToken.IsCancellationRequested || wait.instruction.IsCompleted())
                {
                    waiting.Remove(wait);
                    wait.continuation();
                }
            }
        }
    }
}
