/*
 * Plays sound effects and looping music through one sound source and one music source, and can
 * mute other audio. Clips are picked by enum or integer id. Mute builds its list of sources once
 * and reuses it on later calls.
 */
using System.Collections.Generic;
using System.Linq;
using DigitalRuby.SoundManagerNamespace;
using UnityEngine;

public class SoundMng : Singleton<SoundMng>
{
  public enum MusicType
  {
    Menu,
    Arena0,
    Arena1
  }

  public enum SoundType
  {
    Click,
    Buy,
    Boom,
    EndRace
  }

  public AudioSource                   soundAudioSource;
  public AudioSource                   musicAudioSource;
  /// <summary>
  /// Built on the first Mute call and never rebuilt, so sources created after that are not muted or
  /// unmuted.
  /// </summary>
  private List<AudioSource>            muteAudioSource;

  [Header("Sounds")]
  [SerializeField]
  private AudioClip                    soundClick;
  [SerializeField]
  private AudioClip                    soundBuy;
  [SerializeField]
  private AudioClip                    soundBoom;
  [SerializeField]
  private AudioClip                    soundEndRace;
  [Header("Music")]
  [SerializeField]
  private List<AudioClip>              musicTheme;

  //----------------------------------------------------------------------------------------------------
  public void Mute()
  {
    // The effects source is left out, so click and buy sounds still play while everything else is
    // muted.
    if (muteAudioSource == null) muteAudioSource = FindObjectsOfType<AudioSource>().Where(x => x != soundAudioSource).ToList();
    foreach (var audioSource in muteAudioSource) audioSource.mute = true;
  }

  public void UnMute()
  {
    foreach (var audioSource in muteAudioSource) audioSource.mute = false;
  }

  public void PlayMusic(int type)
  {
    if (!musicAudioSource) return;
    // Indexed directly by the integer, so it must be within musicTheme's range.
    musicAudioSource.clip = musicTheme[type];
    SoundManager.PlayLoopingMusic(musicAudioSource, 0.25f, 1f, false);
  }

  public void PlaySound(SoundType type)
  {
    // Each case below also skips silently when its clip is not assigned.
    if (!soundAudioSource) return;

    switch (type)
    {
      case SoundType.Click:
        if (soundClick) SoundManager.PlayOneShotMusic(soundAudioSource, soundClick);
        break;
      case SoundType.Buy:
        if (soundBuy) SoundManager.PlayOneShotMusic(soundAudioSource, soundBuy);
        break;
      case SoundType.Boom:
        // Only the boom sound passes the extra argument 5.
        if (soundBoom) SoundManager.PlayOneShotMusic(soundAudioSource, soundBoom, 5);
        break;
      case SoundType.EndRace:
        if (soundEndRace) SoundManager.PlayOneShotMusic(soundAudioSource, soundEndRace);
        break;
    }
  }

  /// <summary>
  /// Maps integers 0 to 3 onto the SoundType order, for callers that can only pass an int. Any
  /// other id plays nothing.
  /// </summary>
  public void PlaySoundById(int id)
  {
    switch (id)
    {
      case 0:
        PlaySound(SoundType.Click);
        break;
      case 1:
        PlaySound(SoundType.Buy);
        break;
      case 2:
        PlaySound(SoundType.Boom);
        break;
      case 3:
        PlaySound(SoundType.EndRace);
        break;
    }
  }
}
