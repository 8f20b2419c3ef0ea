// The host's ears: which clips the live audio sources are playing now (`call Speakers.Playing`).
using System.Linq;
using UnityEngine;

public static class Speakers
{
	public static string Playing()
	{
		return string.Join(", ", Object.FindObjectsOfType<AudioSource>().Where(a => a.isPlaying).Select(a => a.clip.name));
	}
}
