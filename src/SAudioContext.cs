/*
 * Carries what one playback needs: the player, the event asset, a placement (transform, world
 * position, offset), a delay and named parameter values.
 */
using System;
using FMOD;
using FMOD.Studio;
using FMODUnity;
using UnityEngine;
using Debug = UnityEngine.Debug;
using EventInstance = FMOD.Studio.EventInstance;
using Object = System.Object;

namespace SelvoRo.Audio {
    public struct SAudioContext {
	    public IAudioEventPlayer eventPlayer;
        public AudioEvent      audioEvent;
        public Transform       transform;
        public Vector3         worldPosition;
        public Vector3         offset;
        public float           delay;
        public PoolableDictionary<string, float> parameters;

        /// <summary>
        /// True only when the asset, its FMOD handle and that handle's reference all exist;
        /// otherwise eventRef is left default.
        /// </summary>
        public bool IsValid(out EventReference eventRef) {
	        if (audioEvent.IsNotNull() && audioEvent.Event != null) {
		        eventRef = audioEvent.Event.Event;
		        return !eventRef.IsNull;
	        }
	        eventRef = default;
	        return false;
        }
    }
}
