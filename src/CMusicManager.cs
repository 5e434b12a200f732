/*
 * Plays one looping music clip at a time from the Musics resource folder on a child AudioSource,
 * with optional timed volume fades. Play and Stop with a duration start a fade by setting the
 * timer, its duration and the direction flag. ExplicitUpdate, called each frame, moves the volume
 * by timer progress and, when the timer is over, ends the fade or stops the clip. Nothing plays
 * until Enable(1) is called.
 */
using UnityEngine;
using System;
using System.Diagnostics;

public class CMusicManager : TManagerSingleton<CMusicManager>
{
	private const string DEBUG_PRINT_SCOPE = "MU";
	private AudioSource m_source;
	private CTimer m_fader = new CTimer();
	private float m_faderDuration;
	private bool m_fadingOut;
	/// <summary>
	/// Volume the current fade works against: the Play volume, or the volume captured when a
	/// fade-out starts.
	/// </summary>
	private float m_volume = 0.6f;
	private bool m_enabled;

	protected override void Awake()
	{
		DontDestroyOnLoad(transform.gameObject);
		base.Awake();
		GameObject source = new GameObject("Source");
		DontDestroyOnLoad(source);
		source.transform.parent = transform;
		m_source = source.AddComponent<AudioSource>();
		m_source.clip = null;
		m_source.playOnAwake = false;
		m_source.loop = true;
	}

	public bool EnabledIs()
	{
		return m_enabled;
	}
	
	public void Enable(int a_enabled)
	{
		// Only 1 enables; any other value stops the music and disables it.
		if (a_enabled == 1)
		{
			if (EnabledIs())
				return;
			m_enabled = true;
		}
		else
		{
			if (!EnabledIs())
				return;
			Stop();
			m_enabled = false;
		}
	}

	public void Play(string a_path, float a_volume, float a_fadingDuration)
	{
		if (!EnabledIs())
			return;
		if (m_source != null)
		{
			// Stopping first unloads the previous clip before the new one loads; with a fade the
			// volume starts at 0.
			Stop();
			m_volume = a_volume;
			m_source.clip = Resources.Load<AudioClip>("Musics/" + a_path);
			m_source.volume = (a_fadingDuration > 0.0f) ? 0.0f : a_volume;
			m_source.Play();
			m_fader.Start(a_fadingDuration);
			m_faderDuration = a_fadingDuration;
			m_fadingOut = false;
		}
	}

	public void Stop(float a_fadingDuration)
	{
		if (m_source == null || m_source.clip == null || !m_source.isPlaying)
			return;
		if (a_fadingDuration <= 0.0f)
		{
			Stop();
			return;
		}
		// Fades out from the current volume, which may be partway through a fade-in.
		m_volume = m_source.volume;
		m_fader.Start(a_fadingDuration);
		m_faderDuration = a_fadingDuration;
		m_fadingOut = true;
	}

	public void Stop()
	{
		m_fader.Clear();
		m_faderDuration = 0.0f;
		m_fadingOut = false;
		if (m_source == null || m_source.clip == null)
			return;
		m_source.Stop();
		if (m_source.clip != null)
			Resources.UnloadAsset(m_source.clip);
		m_source.clip = null;
	}

	public bool PlayingIs()
	{
		if (m_source == null || m_source.clip == null || !m_source.isPlaying)
			return false;
		// A clip that is fading out counts as no longer playing.
		if (m_fadingOut && m_faderDuration > 0.0f)
			return false;
		return true;
	}

	public override void ExplicitUpdate()
	{
		if (!EnabledIs())
			return;
		if (m_source != null && m_faderDuration > 0.0f && !m_fader.OverIs())
		{
			m_fader.Update();
			float progress = m_fader.Get() / m_faderDuration;
			// At the end of a fade-out the clip is stopped and unloaded; a finished fade-in only
			// clears the fader and keeps playing.
			if (m_fadingOut)
			{
				m_source.volume = Mathf.Lerp(0.0f, m_volume, progress);
				if (m_fader.OverIs())
					Stop();
			}
			else
			{
				m_source.volume = Mathf.Lerp(m_volume, 0.0f, progress);
				if (m_fader.OverIs())
				{
					m_fader.Clear();
					m_faderDuration = 0.0f;
					m_fadingOut = false;
				}
			}
		}
	}
	
	[Conditional("DEBUG_CONSOLE")]
	private void DebugPrint(String a_message)
	{
	}
}
