// Stand-in for InAudio (audio plug-in): no sound; keeps what plays, what is muted and each folder's volume.
using System.Collections.Generic;
using UnityEngine;

namespace InAudioLeanTween
{
    public enum LeanTweenType
    {
        easeInOutQuad
    }
}

public class InAudioNode : MonoBehaviour
{
    public List<InAudioNode> _getChildren = new List<InAudioNode>();
    public float volume = 1f;
}

public class InMusicNode : MonoBehaviour
{
    public bool playing;
    public bool muted;
    public float volume = 1f;
}

public class InMusicGroup : InMusicNode
{
}

public static class InAudio
{
    // No sound plays here.
    public static void Play(GameObject gameObject, InAudioNode audioNode)
    {
    }

    public static void SetVolumeForAudioFolder(InAudioNode folder, float volume)
    {
        if (folder != null)
        {
            folder.volume = volume;
        }
    }

    public static class Music
    {
        public static void Play(InMusicGroup group)
        {
            if (group != null)
            {
                group.playing = true;
            }
        }

        public static void PlayWithFadeIn(InMusicGroup group, float duration, InAudioLeanTween.LeanTweenType tweenType)
        {
            Play(group);
        }

        /// <summary>
        /// Sets the target volume at once, where InAudio fades to it over the duration.
        /// </summary>
        public static void PlayWithFadeIn(InMusicGroup group, float targetVolume, float duration, InAudioLeanTween.LeanTweenType tweenType)
        {
            Play(group);
            if (group != null)
            {
                group.volume = targetVolume;
            }
        }

        public static void Stop(InMusicGroup group)
        {
            if (group != null)
            {
                group.playing = false;
            }
        }

        /// <summary>
        /// Stops at once, and both forms ignore the duration and target volume, where InAudio fades
        /// out first.
        /// </summary>
        public static void FadeAndStop(InMusicNode node, float duration, InAudioLeanTween.LeanTweenType tweenType)
        {
            if (node != null)
            {
                node.playing = false;
            }
        }

        public static void FadeAndStop(InMusicNode node, float targetVolume, float duration, InAudioLeanTween.LeanTweenType tweenType)
        {
            FadeAndStop(node, duration, tweenType);
        }

        public static void Mute(InMusicGroup group, bool mute)
        {
            if (group != null)
            {
                group.muted = mute;
            }
        }

        public static bool IsMuted(InMusicGroup group)
        {
            return group != null && group.muted;
        }

        public static bool IsPlaying(InMusicGroup group)
        {
            return group != null && group.playing;
        }
    }
}
