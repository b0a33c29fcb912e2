/*
 * Looks up and plays named animations through an Animancer component. Start copies the serialized
 * clip list into a name-keyed dictionary and plays the first entry. GotoAnimtion then records the
 * requested name, plays that clip with a fade and hands an optional end callback to ExitEvent for
 * the returned state. A missing name makes the dictionary lookup throw.
 */
using System.Collections.Generic;
using UnityEngine;
using Animancer;
using UnityEngine.Events;

public class AnimationCollictiones : MonoBehaviour
{
    public NamedAnimancerComponent MyAnimancer;
    public List<MyClipTransition> GetClips;
    /// <summary>
    /// Filled only in Start, so name lookups before Start throw. Duplicate names keep the first
    /// entry in the list.
    /// </summary>
    private Dictionary<string,ClipTransition> AllClips;
    void Start()
    {
       AllClips = new Dictionary<string, ClipTransition>();
        foreach(var T in GetClips)
        {
            if(!AllClips.ContainsKey(T.Name))
            { AllClips.Add(T.Name, T.Clip); }
        }
        //播放初始动画
        if (GetClips.Count > 0)
            MyAnimancer.Play(GetAniamtionClip(0));
    }
    public ClipTransition GetAniamtionClip(int index)
    {
        return GetClips[index].Clip;
    }
    public ClipTransition GetAniamtionClip(string clipName)
    {
        return AllClips[clipName];
    }
    private string NowAnimationName = "NONE";
    public string GetAnimationName()
    {
        return NowAnimationName;
    }
    public string GetClipName()
    {
        return GetAniamtionClip(NowAnimationName).Name;
    }

    public void ACTION_GotoAnimtion(string Name)
    {
        GotoAnimtion(Name, 0.15f, FadeMode.FromStart, null);
    }
    public AnimancerState GotoAnimtion(string Name,float Fade=0.15f, FadeMode fadeMode = FadeMode.FromStart, UnityAction End = null)
    {
        NowAnimationName = Name;
        AnimancerState a= MyAnimancer.Play(GetAniamtionClip(NowAnimationName),Fade,fadeMode);
        ExitEvent.Register(a, () => {
            End?.Invoke();
        });
        return a;
    }
}
