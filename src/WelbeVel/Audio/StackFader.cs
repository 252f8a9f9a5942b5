/*
 * Crossfades looping music between two AudioSources, driven by a stack of clips. The top clip is
 * the one heard. PushClip and PopClip each change the stack and call Fade, which stops any running
 * fades, fades the current channel up with the top clip, fades the other channel down, and then
 * swaps which channel is current. When the stack empties, only the fade-down runs, which leads to
 * silence. Ini must create the channels first; before that, Fade returns without doing anything.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using WelbeVel.Easing;

namespace WelbeVel.Audio
{
    public class StackFader : Singleton<StackFader>
    {

        private AudioSource[] channels;
        private uint currentChannel;
        private Stack<AudioClip> clips = new Stack<AudioClip>();
        private Coroutine routineA;
        private Coroutine routineB;
        public bool FadeOut = true;

        protected override bool _dontDestroyOnLoad
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Both channels loop and send to the first mixer group in the master mixer whose name
        /// matches "FX"; indexing [0] throws if no group matches.
        /// </summary>
        protected override void Ini()
        {
            // setup cross fader channels
            if (channels == null)
            {
                channels = new AudioSource[2];
            }

            for (int i = 0; i < channels.Length; i++)
            {
                channels[i] = gameObject.AddComponent<AudioSource>();
                channels[i].outputAudioMixerGroup = AudioManager.Instance.MasterMixer.FindMatchingGroups("FX")[0];
                channels[i].loop = true;
            }

            // currentChannel starts at 0, so after this call the first pushed clip goes to channel
            // 1.
            CycleNextChannel();
        }

        public void PushClip(AudioClip clip)
        {
            clips.Push(clip);
            Fade();
        }

        public void PopClip()
        {
            if (clips.Count == 0)
            {
                return;
            }

            clips.Pop();
            Fade();
        }

        private void CycleNextChannel()
        {
            currentChannel = PeekNext();
        }

        private uint PeekNext()
        {
            // With two channels this is simply the other index: 0 gives 1, and 1 gives 0.
            return (currentChannel + 1) % 2;
        }

        private void Fade()
        {
            if (channels == null)
            {
                return;
            }

            // stop fading
            if (routineA != null)
            {
                StopCoroutine(routineA);
            }
            if (routineB != null)
            {
                StopCoroutine(routineB);
            }

            // fade in from 0
            if (clips.Count > 0 /* don't fade in if we're no clip to play. */)
            {
                // Trace: after Ini current is 1. Push A: channel 1 fades up A, channel 0 fades
                // down, and current becomes 0. Push B: channel 0 fades up B, channel 1 fades down.
                // Pop: channel 1 gets A again and restarts it from the beginning.
                channels[currentChannel].clip = clips.Peek();
                routineA = StartCoroutine(SpinFade(FadeDirection.FadeUp, channels[currentChannel]));
            }
            // always fade out to 0
            routineB = StartCoroutine(SpinFade(FadeDirection.FadeDown, channels[PeekNext()]));

            CycleNextChannel();
        }

        /// <summary>
        /// Runs for about one second of accumulated Time.deltaTime, setting volume from the
        /// quadratic ease-in curve, inverted for FadeDown. Because it uses scaled time, a time
        /// scale of 0 stalls the fade. FadeUp calls Play first, which restarts the clip.
        /// </summary>
        private IEnumerator SpinFade(FadeDirection dir, AudioSource channel)
        {
            if (dir == FadeDirection.FadeUp)
            {
                channel.Play();
            }

            float t = 0;
            while (t < 1.0d)
            {
                double value = Quad.EaseIn(t, 0, 1, 1);
                value = dir == FadeDirection.FadeDown ? 1d - value : value;
                channel.volume = (float)value;
                t += Time.deltaTime;
                yield return null;
            }
        }

    }
}
