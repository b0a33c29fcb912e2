// Stand-in for the Animancer plug-in (NamedAnimancerComponent, ClipTransition, AnimancerState,
// FadeMode, ExitEvent): playing a transition makes its state the one playing; a state left for
// another calls back what ExitEvent registered on it, once. Fades are not blended.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Animancer
{
    public enum FadeMode { FromStart }

    [Serializable]
    public class ClipTransition
    {
        public string Name;
    }

    public class AnimancerState
    {
        internal readonly List<Action> exits = new List<Action>();
    }

    public class NamedAnimancerComponent : Behaviour
    {
        readonly Dictionary<ClipTransition, AnimancerState> states = new Dictionary<ClipTransition, AnimancerState>();
        AnimancerState playing;

        public AnimancerState Play(ClipTransition transition) => Play(transition, 0, FadeMode.FromStart);

        public AnimancerState Play(ClipTransition transition, float fadeDuration, FadeMode mode)
        {
            if (!states.TryGetValue(transition, out var state)) states[transition] = state = new AnimancerState();
            var left = playing;
            playing = state;
            if (left != null && left != state)
            {
                var exits = left.exits.ToArray();
                left.exits.Clear();
                foreach (var exit in exits) exit();
            }
            return state;
        }
    }

    public static class ExitEvent
    {
        public static void Register(AnimancerState state, Action callback) => state.exits.Add(callback);
    }
}
