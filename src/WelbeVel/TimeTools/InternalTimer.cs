/*
 * Counts seconds, minutes and hours inside a coroutine driven by a fixed delta. It raises a
 * callback at each unit rollover and corrects drift between the counters and the raw elapsed
 * total.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace WelbeVel.TimeTools {

    [Serializable]
    public class InternalTimer {

        private const int SecondsInMinute = 60;
        private const int MinutesInHour = 60;
        private const float TimeCorrectionThreshold = 1.5f;

        private float _timeElapsed;
        private bool _isEnabled;
        private TimeSpan _timeSpan;
        private float _elapsed;
        private int _seconds;
        private int _minutes;
        private int _hours;

        public float TimeElapsedInSeconds {
            get {
                return _timeElapsed;
            }
        }

        public TimeSpan TimeElapsed {
            get {
                return _timeSpan;
            }
        }

        public Action<int> OnSecondsPassed;
        public Action<int> OnMinutesPassed;
        public Action<int> OnHourPassed;

        /// <summary>
        /// Must be set true before UpdateTimer starts, or the loop ends at once; setting it false
        /// stops the enumerator at its next step.
        /// </summary>
        public void SetEnabled( bool isEnabled ) {
            _isEnabled = isEnabled;
        }

        /// <summary>
        /// The same delta is added on every step, so the caller must advance the enumerator at that
        /// interval, for example 0.5 once per half second.
        /// </summary>
        public IEnumerator UpdateTimer( float delta ) {
            while ( _isEnabled ) {

                _timeElapsed += delta;
                _elapsed += delta;
                _timeSpan = new TimeSpan( 0, 0, (int) _timeElapsed );

                AutoCorrectTime();

                if ( _elapsed >= 1f ) {
                    // The fraction above one second is dropped here; AutoCorrectTime adds the lost
                    // time back once it exceeds 1.5 seconds.
                    _elapsed = 0f;
                    _seconds++;
                    if ( OnSecondsPassed != null ) {
                        OnSecondsPassed( _seconds );
                    }
                }

                if ( _seconds >= SecondsInMinute ) {
                    _seconds = 0;
                    _minutes++;
                    if ( OnMinutesPassed != null ) {
                        OnMinutesPassed( _minutes );
                    }
                }

                if ( _minutes >= MinutesInHour ) {
                    _minutes = 0;
                    _hours++;
                    if ( OnHourPassed != null ) {
                        OnHourPassed( _hours );
                    }
                }

                yield return _timeElapsed;
            }
        }

        private void AutoCorrectTime() {

            // Compares elapsed time with the counted total h*3600 + m*60 + s. For example, 10.3
            // elapsed against 8 counted gives a diff of 2.3, which adds 2 seconds and keeps 0.3 in
            // _elapsed.
            float diff = _timeElapsed - ( ( _hours * MinutesInHour * SecondsInMinute ) + ( _minutes == 0 ? _seconds : (
                    ( _minutes * SecondsInMinute ) + _seconds ) ) );

            if ( diff > TimeCorrectionThreshold ) {
                _seconds += (int) diff;
                _elapsed = diff - (int) diff;
            }
        }
    }
}
