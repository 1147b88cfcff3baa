// Engine stand-in (plain): Cinemachine camera, ChocDino.UIFX glow and the SimpleAnimation component;
// they store what is set and draw nothing.
using System.Collections.Generic;
using UnityEngine;

namespace Unity.Cinemachine
{
    public class CinemachineCamera : Behaviour
    {
        public Transform Follow { get; set; }

        public void ForceCameraPosition(Vector3 pos, Quaternion rot)
        {
            transform.position = pos;
            transform.rotation = rot;
        }
    }
}

namespace ChocDino.UIFX
{
    public class GlowFilter : Behaviour
    {
        public float Strength { get; set; } = 1f;
    }
}

public class SimpleAnimation : Behaviour
{
    private readonly Dictionary<string, AnimationClip> _clips = new();

    /// <summary>The state played last (stand-in only).</summary>
    public string CurrentState { get; private set; }

    public void AddClip(AnimationClip clip, string newName) => _clips[newName] = clip;
    public bool Play(string stateName)
    {
        CurrentState = stateName;
        return true;
    }

    public void Rewind(string stateName)
    {
    }
}
