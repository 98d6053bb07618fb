/*
 * Serializable settings for one audio clip: base volume, rolloff, pitch, distance range, doppler
 * level and a limit value.
 */
using System;
using UnityEngine;

[Serializable]
public class AudioElement
{
	public string name;
	public AudioClip clip;
	public bool expand;
	public float baseVolume = 1f;
	public float baseRolloff = .1f;
	public float basePitch = 1f;
	public float minDistance = 6;
	public float maxDistance = 15f;
	public float dopplerLevel = 1f;
	public int limit = -1;
}
